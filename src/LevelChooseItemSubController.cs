/*
 * Base behaviour shared by a level item's display variants: it sets the level label, toggles the
 * gift and VIP nodes, and shows or hides its own object. Animation jumps requested through
 * SetVisible are deferred. Before Start has run, the stored name and time are applied in Start;
 * after that, Update applies them on the next frame. Animation callbacks are forwarded to the
 * owning LevelChooseItem. Subclasses fill in the empty virtual hooks for stars, effect order and
 * effect hiding.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelChooseItemSubController : MonoBehaviour {

    private Animator m_Animator;

    public GameObject m_GiftNode;
    public GameObject m_VipNode;

	public Text m_LevelText;

    public string m_AnimationName; // 动画名称

    private string m_ShowAnimationName; // 显示时需要播放的动画

    [HideInInspector]
    public LevelChooseItem m_ChooseItem;

    /// <summary>
    /// Read by the completed variant to decide whether star keyframes play a sound.
    /// </summary>
    public bool PlayStarEffect { get; set; }

    private bool m_IsComplete; // 是否已经通关

    private bool m_Init = false; // 控制器是否已经初始化

    private bool m_ShowAnimation = false;
    private float m_NormalizedTime = 1.0f;

    // Use this for initialization
    void Start () {
        m_Animator = GetComponent<Animator>();

        if (!string.IsNullOrEmpty(m_ShowAnimationName))
        {
            Utils.JumpToAnimation(m_Animator, m_ShowAnimationName, m_NormalizedTime);
        }

        m_Init = true;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (m_ShowAnimation)
        {
            if (!string.IsNullOrEmpty(m_ShowAnimationName))
            {
                // Cleared before jumping so each SetVisible request is applied only once.
                m_ShowAnimation = false;
                Utils.JumpToAnimation(m_Animator, m_ShowAnimationName, m_NormalizedTime);
            }
        }
    }

    ///<summary>
    /// 设置等级显示文字
    ///</summary>
    public void SetLevelText(int level)
    {
        m_LevelText.text = Utils.GetLevelDisplay(level);
    }

    ///<summary>
    /// 设置显示和隐藏
    /// animationName = 显示时需要播放的动画名称，为空时不播
    ///</summary>
    public void SetVisible(bool visible, string animationName = "", float normalizedTime = 1.0f)
    {
        gameObject.SetActive(visible);

        m_ShowAnimationName = animationName;
        m_NormalizedTime = normalizedTime;
        // Before Start the animator has not been fetched, so the stored request is left for Start
        // to apply.
        if (m_Init)
        {
            m_ShowAnimation = true;
        }
    }

    #region Virtual Function
    /// <summary>
    /// 设置层级
    /// </summary>
    /// <param name="order"></param>
    public virtual void SetEffectSortOrder(int order)
    {

    }

    public virtual void SetStar(int stars)
    {
    }

    public virtual void HideEffect()
    {

    }
    #endregion

    public void SetGiftNodeVisible(bool visible)
    {
        if (m_GiftNode != null)
        {
            m_GiftNode.SetActive(visible);
        }
    }

    public void SetVipNodeVisible(bool visible)
    {
        if (m_VipNode != null)
        {
            m_VipNode.SetActive(visible);
        }
    }

    //动画回调 通关动画播放完成
    public void OnCompleteAnimationEnd()
    {
        // m_IsComplete stops a second report when more callbacks fire; SetIsComplete(false)
        // re-enables reporting.
        if (m_ChooseItem && !m_IsComplete)
        {
            m_ChooseItem.OnCompleteAnimationEnd();

            m_IsComplete = true;
        }
    }

    //动画回调 解锁动画播放完成
    public void OnUnlockAnimationEnd()
    {
        if (m_ChooseItem)
        {
            m_ChooseItem.OnUnlockAnimationEnd();
        }
    }

    public void SetIsComplete(bool complete)
    {
        m_IsComplete = complete;
    }
}
