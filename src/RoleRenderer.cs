/*
 * Shows a waiter or customer. Awake fills unassigned references from the object and its children.
 * Walk must be called on every frame the role moves: it raises a flag that LateUpdate sends to the
 * animator and then clears. One-shot actions set an animator trigger. Stand, Disappear and Eat
 * call their end callbacks at once when there is no animator, so waiting code still continues.
 * Each registered callback fires at most once, because it is cleared before it runs.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// 角色(服务员/顾客)的显示: 动画, 排序, 手上拿的食物和点击检测。
/// 动画事件(OnStandUpEnded等)由动画片段发出, 转给AnimEventListener中登记的回调。
/// </summary>
public class RoleRenderer : MonoBehaviour
{
    public class EventListener
    {
        public Action onStandUpEnded;
        public Action onDisappearEnded;
        public Action onCelebrateEnded;
        public Action onEatEnded;
    }

    public Animator m_Animator;
    public SortingGroup m_Group;
    public HandAttachment m_LeftHand;
    public HandAttachment m_RightHand;
    public Collider2D m_Collider;

    /// <summary>
    /// Created once and kept; Reset only clears its callbacks.
    /// </summary>
    EventListener m_Listener = new EventListener();
    int m_SortedOrder;
    bool m_IsWalking;

    public string AssetPath { get; set; }
    public bool Cached { get; set; }

    public EventListener AnimEventListener
    {
        get { return m_Listener; }
    }

    protected virtual void Awake()
    {
        if (m_Animator == null)
        {
            m_Animator = GetComponentInChildren<Animator>();
        }
        if (m_Group == null)
        {
            m_Group = GetComponent<SortingGroup>();
        }
        if (m_Collider == null)
        {
            m_Collider = GetComponentInChildren<Collider2D>();
        }
    }

    void LateUpdate()
    {
        if (m_Animator != null)
        {
            // Walking lasts one frame per Walk call: if no Walk came this frame, the animator gets
            // false.
            m_Animator.SetBool("walk", m_IsWalking);
        }
        m_IsWalking = false;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// 回收到对象池前清理
    public void Reset()
    {
        m_Listener.onStandUpEnded = null;
        m_Listener.onDisappearEnded = null;
        m_Listener.onCelebrateEnded = null;
        m_Listener.onEatEnded = null;
        // Passing null for both hands cleans any objects they hold.
        UpdateHands(null, null);
        // An animator that was paused earlier runs again at normal speed.
        Resume();
    }

    public void Release()
    {
        Destroy(gameObject);
    }

    public int SortedOrder
    {
        get { return m_SortedOrder; }
        set
        {
            m_SortedOrder = value;
            if (m_Group != null)
            {
                m_Group.sortingOrder = value;
            }
            if (m_LeftHand != null)
            {
                // Hand food sorts above the body by the fixed HandFood offset.
                m_LeftHand.SortedOrder = value + (int)CustomerSortOrder.HandFood;
            }
            if (m_RightHand != null)
            {
                m_RightHand.SortedOrder = value + (int)CustomerSortOrder.HandFood;
            }
        }
    }

    public void Pause()
    {
        if (m_Animator != null)
        {
            // Speed 0 freezes the clip, so its animation events wait too.
            m_Animator.speed = 0;
        }
    }

    public void Resume()
    {
        if (m_Animator != null)
        {
            m_Animator.speed = 1;
        }
    }

    public void Walk(MapDirection direction)
    {
        m_IsWalking = true;
        if (m_Animator != null)
        {
            m_Animator.SetInteger("direction", (int)direction);
        }
    }

    public void Sit()
    {
        SetTrigger("sit");
    }

    public void Stand()
    {
        if (!SetTrigger("stand"))
        {
            // Without an animator the end callback fires at once.
            OnStandUpEnded();
        }
    }

    public void Disappear()
    {
        if (!SetTrigger("disappear"))
        {
            OnDisappearEnded();
        }
    }

    public void Eat()
    {
        if (!SetTrigger("eat"))
        {
            OnEatEnded();
        }
    }

    public void Celebrate(bool victory)
    {
        // Unlike Stand, Disappear and Eat, there is no fallback here when no animator is present.
        SetTrigger(victory ? "win" : "lose");
    }

    public void JumpToState(string state, int layer)
    {
        if (m_Animator != null)
        {
            Utils.JumpToAnimation(m_Animator, state, 0f, layer);
        }
    }

    public void SetAnimatorFloat(string paramName, float value)
    {
        if (m_Animator != null)
        {
            m_Animator.SetFloat(paramName, value);
        }
    }

    bool SetTrigger(string trigger)
    {
        if (m_Animator == null)
        {
            return false;
        }
        m_Animator.SetTrigger(trigger);
        // True means the trigger was set, and callers then wait for the animation event.
        return true;
    }

    /// 手上的物体不再被使用时销毁(两只手交换物体时保留)
    public void UpdateHands(GameObject left, GameObject right)
    {
        // Each hand is given the other hand's new object, so a swap keeps both: if left holds A
        // and right holds B, UpdateHands(B, A) cleans neither.
        UpdateHand(m_LeftHand, left, right);
        UpdateHand(m_RightHand, right, left);
    }

    void UpdateHand(HandAttachment hand, GameObject attachment, GameObject other)
    {
        if (hand == null)
        {
            return;
        }
        GameObject old = hand.m_Attachment;
        // The old object is cleaned only if neither hand takes it.
        if (old != null && old != attachment && old != other)
        {
            hand.Clean();
        }
        hand.Attachment = attachment;
    }

    public virtual bool OnTouchBegan(Vector3 worldPosition)
    {
        // Needs a collider and an active object, and the point must lie inside the collider.
        return m_Collider != null && gameObject.activeSelf && m_Collider.OverlapPoint(worldPosition);
    }

    public virtual bool OnTouchEnded(Vector3 worldPosition)
    {
        return m_Collider != null && gameObject.activeSelf && m_Collider.OverlapPoint(worldPosition);
    }

    #region animation events

    void Fire(ref Action action)
    {
        // Cleared before calling, so a callback that registers a new one is not wiped and none
        // fires twice.
        Action callback = action;
        action = null;
        if (callback != null)
        {
            callback();
        }
    }

    public void OnStandUpEnded()
    {
        Fire(ref m_Listener.onStandUpEnded);
    }

    public void OnDisappearEnded()
    {
        Fire(ref m_Listener.onDisappearEnded);
    }

    public void OnCelebrateEnded()
    {
        Fire(ref m_Listener.onCelebrateEnded);
    }

    public void OnEatEnded()
    {
        Fire(ref m_Listener.onEatEnded);
    }

    #endregion
}
