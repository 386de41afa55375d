/*
 * Popup shown when a map is finished. Its button closes it. On close it asks the share node to try
 * sharing, then changes scene to the island, passing the island loader's preload callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapFinishController : UIPopWindow
{
    /// <summary>
    /// 文本框
    /// </summary>
    public Text m_Text;

    /// <summary>
    /// 分享界面
    /// </summary>
    public ShareNodeController m_ShareNode;

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
    }

    /// <summary>
    /// 按钮点击回调
    /// </summary>
    public void OnClick()
    {
        OnBtnClose();
    }

    protected override void OnClosed()
    {
        base.OnClosed();

        // Sharing is attempted before the scene change is requested.
        m_ShareNode.TryToShare();

        SingletonPersistent<SceneMan>.Instance.ChangeNextScene(SceneMan.Scene.Island, null, null, IslandLoader.PreLoad, IslandLoader.OnPreLoadFinished);
    }
}
