/*
 * Category tab for the dressup screen: Selected switches between the selected and normal child
 * objects, and Type exposes the tab's avatar category.
 */
using UnityEngine;

/// <summary>
/// 分类页签的相关功能
/// </summary>
public class DressupBookMark : MonoBehaviour {

    public AvatarType m_AvatarType;
    public GameObject m_Selected;
    public GameObject m_Normal;

    public bool Selected
    {
        get { return m_Selected.activeSelf; }
        set
        {
            m_Selected.SetActive(value);
            m_Normal.SetActive(!value);
        }
    }

    public AvatarType Type
    {
        get { return m_AvatarType; }
    }
}
