/*
 * Guide-layer window that records its open argument, activates itself and runs OnOpened; Hide and
 * Show just toggle the object.
 */
using System;
using UnityEngine;

public class UIGuideWindow : UIBase
{
    protected System.Object m_OpenArg;

    protected override UIType GetUITpye()
    {
        return UIType.Guide;
    }

    public override void Open(System.Object arg = null)
    {
        m_OpenArg = arg;
        // The object is activated before OnOpened, so the hook always runs on an active object.
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }
        this.OnOpened(arg);
    }

    public override void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public override void Show()
    {
        this.gameObject.SetActive(true);
    }
}
