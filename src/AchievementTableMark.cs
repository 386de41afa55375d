/*
 * Tab button of the achievement popup that holds which panel it opens and shows a selected look.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AchievementTableMark : MonoBehaviour
{   
    public AchievementType m_Type;
    public GameObject m_Selected;
    public GameObject m_Normal;
    public Button m_Button;

    /// <summary>
    /// Setting true also makes the button non-interactable, so the selected tab cannot be clicked.
    /// </summary>
    public bool Selected
    {
       get
        {
            return m_Selected.activeSelf;
        }

       set
        {
            m_Selected.SetActive(value);
            m_Button.interactable = (!value);
        }
    }

    public AchievementType Type
    {
        get
        {
            return m_Type;
        }
    }
}
