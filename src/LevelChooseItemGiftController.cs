using UnityEngine;

public class LevelChooseItemGiftController : MonoBehaviour
{
    public Animator m_Animator;

    [HideInInspector]
    public LevelChooseItem m_ChooseItem;

    public bool m_NeedShowOpen = false;

    // Each time the item shows (its line is pooled and reused)
    private void OnEnable ()
    {
        if (m_Animator == null)
            m_Animator = GetComponent<Animator>();

        if (m_NeedShowOpen)
            ShowOpenGiftBox();
    }

    /// <summary>
    /// 显示礼物打开动画
    /// </summary>
    public void ShowOpenGiftBox()
    {
        if (m_Animator != null)
            m_Animator.SetTrigger("open");
    }

    //动画结束的回调
    public void OnOpenGiftBoxEnd()
    {
        if (m_ChooseItem != null)
            m_ChooseItem.OnOpenGiftAnimationEnd();
    }
}
