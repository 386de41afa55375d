/*
 * Base class for UI windows. Awake finds the Animator when none is assigned, and the open, show,
 * hide and close hooks do nothing by default. OnClosed unregisters the window from UIRoot under
 * the type that GetUITpye reports, and Release destroys the object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIBase : MonoBehaviour
{
    public enum UIType
    {
        PopWindow = 0,
        TopWindow = 1,
        MsgBox = 2,
        Guide = 3,
    }

    #region members

    public Animator m_Animator;

    #endregion members

    #region methods

    public virtual void Awake()
    {
        // Falls back to an Animator on the same object when none was assigned; m_Animator may
        // still be null afterwards.
        if (null == m_Animator)
        {
            m_Animator = gameObject.GetComponent<Animator>();
        }
    }

    public virtual void Open(System.Object arg)
    {
    }

    public virtual void Show()
    {
    }

    public virtual void Hide()
    {
    }

    public virtual void Close()
    {
    }

    protected virtual void OnOpened(System.Object arg)
    {
    }

    protected virtual void OnShow()
    {
    }

    protected virtual void OnHide()
    {
    }

    protected virtual void OnClosed()
    {
        // Subclasses override GetUITpye, so this removes the entry under their own type.
        UIRoot.Instance.RemoveChiled(this.GetUITpye());
    }

    protected virtual UIType GetUITpye()
    {
        // Windows that do not override this are treated as pop windows.
        return UIType.PopWindow;
    }

    #endregion methods

    public virtual void Release()
    {
        GameObject.Destroy(gameObject);
    }
}
