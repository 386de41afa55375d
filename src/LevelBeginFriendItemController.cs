/*
 * Holds one friend row's widgets. Create only stores the index, and HideSplit hides the divider,
 * which is used on the last row.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

public class LevelBeginFriendItemController : MonoBehaviour
{
    public Image m_Icon;
    public Text m_Level;
    public Text m_NameText;
    public GameObject m_Split;

    private int m_index;

    public void Create(int index)
    {
        m_index = index;
    }

    public void HideSplit()
    {
        m_Split.SetActive(false);
    }
}
