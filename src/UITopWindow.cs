using UnityEngine;

// A window of the level and top layers: it stays up until it is released.
public class UITopWindow : UIBase
{
    public override void Open(System.Object arg)
    {
        OnOpened(arg);
    }

    public override void Show()
    {
        gameObject.SetActive(true);
        OnShow();
    }

    protected override UIType GetUITpye()
    {
        return UIType.TopWindow;
    }
}
