/*
 * Controls one pre-level booster button. Refresh maps the BufferType to a props id, then shows a
 * locked state or the stored count. A click either opens the buy popup or toggles selection.
 * CheckUse spends one selected booster and sets the matching flag in the level props info.
 */
using UnityEngine;
using UnityEngine.UI;


public class LevelBeginBufferController : MonoBehaviour
{
    public GameObject m_LockNode;
    public GameObject m_CommonNode;
    public Text m_CountText;
    public GameObject m_AddNode;
    public GameObject m_ChooseNode;
    
    public enum BufferType
    {
        SupperCook,
        MagicShoes,
        Tip,
    }
    
    public BufferType m_Type = BufferType.SupperCook;
    /// <summary>
    /// Set by Refresh; it stays 0 until Refresh has run, so OnClick and CheckUse depend on that
    /// call coming first.
    /// </summary>
    private int m_Id = 0;
    private int m_Count = 0;
    
    /// <summary>
    /// Selection toggled by OnClick and read by CheckUse.
    /// </summary>
    private bool m_Choose = false;
    
    /// <summary>
    /// The booster unlocks once the limit level of its props table entry has been passed. While the
    /// booster is unselected, the count text shows when the count is above zero, and the add node
    /// shows when it is zero.
    /// </summary>
    public void Refresh()
    {
        switch (m_Type)
        {
            case BufferType.SupperCook:
                m_Id = 1;
                break;
            case BufferType.MagicShoes:
                m_Id = 2;
                break;
            case BufferType.Tip:
                m_Id = 12;
                break;
        }
        var table = TableManager.GetPropsByID(m_Id);
        if (Utils.IsPassLevel(table.limit.mapId, table.limit.levelId, false))
        {
            this.GetComponent<Button>().interactable = true;
            m_LockNode.SetActive(false);
            m_CommonNode.SetActive(true);
            
            m_Count = SingletonPersistent<StorageManager>.Instance.GetStorage().currency.GetProps(m_Id);
            m_CountText.gameObject.SetActive(!m_Choose && m_Count > 0);
            SetCountText();
            m_AddNode.SetActive(!m_Choose && m_Count == 0);
            m_ChooseNode.SetActive(m_Choose);
        }
        else
        {
            m_LockNode.SetActive(true);
            m_CommonNode.SetActive(false);
            this.GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// Zero shows "+", 1 to 98 show the number, and 99 or more shows "99+"; for example, 150
    /// becomes "99+".
    /// </summary>
    private void SetCountText()
    {
        if (m_Count == 0)
        {
            m_CountText.text = "+";
        }
        else if (m_Count < 99 && m_Count > 0)
        {
            m_CountText.text = m_Count.ToString();
        }
        else if (m_Count >= 99)
        {
            m_CountText.text = "99+";
        }
    }
    
    /// <summary>
    /// With none owned and the booster unlocked, it opens the buy popup and passes Refresh as the
    /// callback so the count updates afterwards. Otherwise it toggles the selection and hides the
    /// count while the booster is selected.
    /// </summary>
    public void OnClick()
    {
        if (m_Count == 0 && m_LockNode.activeSelf == false)
        {
            PropsStoreController.PropsStorePara para = new PropsStoreController.PropsStorePara();
            para.m_propId = m_Id;
            para.m_CallBack = Refresh;
            Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/Buy_buff", args: para);
        }
        else
        {
            m_Choose = !m_Choose;
            m_CountText.gameObject.SetActive(!m_Choose);
            m_AddNode.SetActive(!m_Choose && m_Count == 0);
            m_ChooseNode.SetActive(m_Choose);
        }
    }
    
    public void OnLockClick()
    {
        var table = TableManager.GetPropsByID(m_Id);
        if (table != null)
        {
            var tip = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.key_props_unlock_hint), table.limit.ToString());
            HintText.Create(tip, m_LockNode.transform.position);
        }
    }
    
    /// <summary>
    /// Does nothing unless the booster is selected; it then deducts one prop and marks its type as
    /// used for the coming level.
    /// </summary>
    public void CheckUse()
    {
        if (m_Choose)
        {
            SingletonPersistent<StorageManager>.Instance.GetStorage().currency.DecProps(m_Id, 1, "use_item");
            var levelPropInfo = Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo();
            switch (m_Type)
            {
                case BufferType.SupperCook:
                    levelPropInfo.UseSuperCooker = true;
                    break;
                case BufferType.MagicShoes:
                    levelPropInfo.UseMagicShoes = true;
                    break;
                case BufferType.Tip:
                    levelPropInfo.UseAddTip = true;
                    break;
            }
        }
    }
}
