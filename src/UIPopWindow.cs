using System;
using UnityEngine;
using UnityEngine.UI;

// A window of UIManager's pop-up stack. Its Animator, when it has one, plays "open" on Show and
// "hide" on Close; the end of "hide" calls OnHideBack as an animation event.
public class UIPopWindow : UIBase
{
    public Button BtnClose;

    public Action m_CallBack;

    protected bool m_IsClose = false;

    private System.Object m_OpenArg;
    private bool m_IsOpened = false;

    public override void Awake()
    {
        base.Awake();
        if (BtnClose != null)
        {
            BtnClose.onClick.AddListener(OnBtnClose);
        }
    }

    // The window opens when it first shows: UIManager hides it after Open, which would stop what OnOpened starts.
    public override void Open(System.Object arg)
    {
        m_OpenArg = arg;
    }

    public override void Show()
    {
        gameObject.SetActive(true);
        if (!m_IsOpened)
        {
            m_IsOpened = true;
            OnOpened(m_OpenArg);
        }
        if (m_Animator != null)
        {
            m_Animator.ResetTrigger("hide");
            m_Animator.SetTrigger("open");
        }
        OnShow();
    }

    // Steps back behind a newer window.
    public override void Hide()
    {
        gameObject.SetActive(false);
        OnHide();
        Singleton<UIManager>.Instance.OnPopWindowHideEnded(this);
    }

    public override void Close()
    {
        if (m_IsClose)
        {
            return;
        }
        m_IsClose = true;
        OnClosed();
        if (m_Animator != null)
        {
            m_Animator.ResetTrigger("open");
            m_Animator.SetTrigger("hide");
        }
        else
        {
            OnHideBack();
        }
    }

    protected virtual void OnBtnClose()
    {
        Close();
    }

    // The window has gone: it leaves the stack, and the opener's callback runs.
    public virtual void OnHideBack()
    {
        Singleton<UIManager>.Instance.ClosePopWindow(this);
        Release();
        Action callBack = m_CallBack;
        m_CallBack = null;
        if (callBack != null)
        {
            callBack();
        }
    }
}
