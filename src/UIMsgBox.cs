using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// 訊息對話框UI
public class UIMsgBox : UIPopWindow
{
    /* ============================================================== *
     *                             = 成员 =                           *
     * ============================================================== */

    #region 公開成員

    /// 標題文字標籤.
    /// 標籤內容為 arg 的 title 欄位 (UIMsgBoxArg::title),
    /// 若為 null 則不設定.
    public Text txtTitle;

    /// 顯示文字標籤, 標籤內容為 arg 的 content 欄位 (UIMsgBoxArg::content)
    public Text txtContent;

    /// 標題文字控制項, 通常標題標籤物件可獲取到此控制項
    public UIBehaviour ctlTitle;

    /// 對話按鈕清單, 若 arg 的 欄位數較對話按鈕少時,
    /// 則只會啟用清單前頭數個按鈕, 剩餘的按鈕會被關閉
    public Button[] buttons;

    /// 關閉事件委派, 在對話框關閉前會被呼叫 <param name="arg">對話框開啟時輸入的參數</param>
    public event CloseEvent OnCloseEvent;

    #endregion

    #region 公開訊息

    /// 委派 OnCloseEvent 使用的觸發事件類型
    public delegate void CloseEvent(object arg = null);

    /// <summary>
    /// 對話框開啟時輸入的參數型別
    /// </summary>
    public class UIMsgBoxArg
    {
        /// <summary>
        /// 標題文字內容 (也可已是在場景中預先編輯)
        /// </summary>
        public string title;

        /// <summary>
        /// 按鈕文字內容 (支援多個, 但數目要與場景中預先編輯的按鈕數目一致)
        /// </summary>
        public string btnText;

        /// <summary>
        /// 標準顯示文字內容
        /// </summary>
        public string content = string.Empty;

        /// <summary>
        /// 自動關閉, 點下任何按鈕後, 自已將對話框關閉 <remarks>預設為 "true" 會自動關閉</remarks>
        /// </summary>
        public bool autoClose = true;
    }

    #endregion

    #region 非公開成員

    protected UIMsgBoxArg m_arg;
    protected bool m_DontAutoDestroy = false;
    private int m_BtnIndex;
    private bool m_IsClosed = false;

    #endregion

    #region 屬性

    /// <summary>
    /// Keep the UI when it is hidden if true
    /// </summary>
    public bool DontAutoDestroy
    {
        get { return m_DontAutoDestroy; }
        set { m_DontAutoDestroy = value; }
    }

    #endregion 屬性

    /* ============================================================== *
     *                             = 方法 =                           *
     * ============================================================== */

    protected override UIType GetUITpye()
    {
        return UIType.MsgBox;
    }

    protected override void OnOpened(System.Object arg)
    {
        base.OnOpened(arg);

        // 參數存起來
        m_arg = arg as UIMsgBoxArg;
        m_IsClosed = false;

        // 設定文字內容, 標題標籤若不為 null 才設定
        txtContent.text = m_arg.content;

        if (txtTitle != null)
        {
            //標題沒有傳遞的情況下顯示預設標題
            if (string.IsNullOrEmpty(m_arg.title))
            {
                m_arg.title = JALDATIX.Slots3.L(EnumTextKey.ui_common_title_notice);
            }

            txtTitle.text = m_arg.title;
        }

        // 設定按鈕排版位置
        string[] btnText = m_arg.btnText.Split('|');
        float btnWidth = 150;
        float btnOffsetX = (1 - btnText.Length) * btnWidth / 2;

        for (int i = 0; i < buttons.Length; i++)
        {
            if (i < btnText.Length)
            {
                UIUtils.SetButtonText(buttons[i], btnText[i]);
                UIUtils.SetActive(buttons[i], true);

                Vector3 btnPos = buttons[i].transform.localPosition;
                btnPos.x = btnOffsetX + i * btnWidth;

                buttons[i].transform.localPosition = btnPos;
            }
            else
            {
                buttons[i].gameObject.SetActive(false);
            }
        }
    }

    //按鈕點下時的動作
    public void OnBtnClick(int btnIndex)
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);

        m_BtnIndex = btnIndex;
        if (m_arg.autoClose)
        {
            if (m_IsClosed) return;
            m_IsClosed = true;
            // 關閉對話框
            if (m_Animator != null)
            {
                m_Animator.ResetTrigger("open");
                m_Animator.SetTrigger("hide");
            }
            else
                OnHideBack();
            base.OnClosed();
        }
        else if (OnCloseEvent != null)
        {
            // 觸發事件
            OnCloseEvent(btnIndex);
        }
    }

    public override void OnHideBack()
    {
        if (OnCloseEvent != null)
            OnCloseEvent(m_BtnIndex);

        OnCloseEvent = null;

        Release();
    }
}
