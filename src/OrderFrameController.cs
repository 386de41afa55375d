/*
 * Order frame above a customer. A button click is forwarded to whatever onFrameClicked is set.
 * OnFoodChanged places each food's object into the matching node. OnPatienceChanged sets the
 * slider and shows only the emotion whose index equals the stage. Close clears the callback and
 * destroys the frame, after the close animation when asked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 顾客头上的订单框: 显示点的菜, 耐心条和表情, 点击时通知顾客(让服务员上菜)。
/// </summary>
public class OrderFrameController : CanvasItemPositionFitter
{
    public Button m_FrameButton;
    public Transform[] m_FoodNodes;
    public Slider m_PatienceSlider;
    /// <summary>
    /// The order must match PatienceStage values, since the stage number picks the index.
    /// </summary>
    [Header("0Angry,1Upset,2Normal,3Happy")]
    public GameObject[] m_Emotions;
    public GameObject center;
    public float m_CloseDuration = 0.3f;

    public Action onFrameClicked;

    void Start()
    {
        if (m_FrameButton != null)
        {
            m_FrameButton.onClick.AddListener(OnFrameClicked);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Drops the callback when the frame is destroyed.
        onFrameClicked = null;
    }

    void OnFrameClicked()
    {
        if (onFrameClicked != null)
        {
            onFrameClicked();
        }
    }

    public void OnFoodChanged(List<Food> foods)
    {
        if (m_FoodNodes == null)
        {
            return;
        }
        for (int i = 0; i < m_FoodNodes.Length; i++)
        {
            Transform node = m_FoodNodes[i];
            if (node == null)
            {
                continue;
            }
            // Nodes past the food count are hidden; foods past the node count are not shown.
            bool hasFood = i < foods.Count;
            node.gameObject.SetActive(hasFood);
            if (hasFood)
            {
                GameObject obj = foods[i].GetFoodObj(true);
                // Objects already under this node are left alone, so repeated updates keep their
                // transforms.
                if (obj != null && obj.transform.parent != node)
                {
                    obj.transform.SetParent(node);
                    obj.transform.Reset();
                }
            }
        }
    }

    public void OnPatienceChanged(float percent, PatienceStage stage)
    {
        if (m_PatienceSlider != null)
        {
            m_PatienceSlider.value = percent;
        }
        if (m_Emotions != null)
        {
            for (int i = 0; i < m_Emotions.Length; i++)
            {
                if (m_Emotions[i] != null)
                {
                    m_Emotions[i].SetActive(i == (int)stage);
                }
            }
        }
    }

    public void Close(bool playAnimation)
    {
        // Cleared first, so clicks during the close animation reach no one.
        onFrameClicked = null;
        Animator animator = GetComponent<Animator>();
        if (playAnimation && animator != null)
        {
            animator.SetTrigger("close");
            // The object is destroyed m_CloseDuration seconds after the trigger, 0.3 by default.
            StartCoroutine(DelayDestroy());
        }
        else
        {
            Destroy(gameObject);
        }
    }

    System.Collections.IEnumerator DelayDestroy()
    {
        yield return new WaitForSeconds(m_CloseDuration);
        Destroy(gameObject);
    }
}
