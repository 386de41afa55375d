using UnityEngine;
using UnityEngine.UI;

// The persistent UI tree: one node per layer, back to front. Nodes the object does not carry are made in Awake.
public class UIRoot : SingletonPersistent<UIRoot>
{
    public Transform m_Level;
    public Transform m_Top;
    public Transform m_Pop;
    public Transform m_Guide;
    public Transform m_MsgBox;
    public Transform m_Effect;
    public Transform m_Loading;
    public Transform m_Pool;
    public GameObject m_Mask;

    private int m_PopCount = 0;

    protected override void Awake()
    {
        base.Awake();
        if (GetComponent<Canvas>() == null)
        {
            gameObject.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        }
        m_Level = Node(m_Level, "Level");
        // The level's head reads its sorting order from the canvas of this node.
        if (m_Level.GetComponent<Canvas>() == null)
        {
            m_Level.gameObject.AddComponent<Canvas>();
        }
        m_Top = Node(m_Top, "Top");
        m_Pop = Node(m_Pop, "Pop");
        m_Guide = Node(m_Guide, "Guide");
        m_MsgBox = Node(m_MsgBox, "MsgBox");
        m_Effect = Node(m_Effect, "Effect");
        m_Loading = Node(m_Loading, "Loading");
        m_Pool = Node(m_Pool, "Pool");
        m_Pool.gameObject.SetActive(false);
        if (m_Mask == null)
        {
            // A graphic over the screen, which takes the clicks meant for what lies behind.
            m_Mask = new GameObject("Mask", typeof(RectTransform), typeof(Image));
            m_Mask.transform.SetParent(m_Pop, false);
            ((RectTransform)m_Mask.transform).anchorMin = Vector2.zero;
            ((RectTransform)m_Mask.transform).anchorMax = Vector2.one;
        }
        ResetMask();
    }

    private Transform Node(Transform node, string nodeName)
    {
        if (node == null)
        {
            node = new GameObject(nodeName, typeof(RectTransform)).transform;
            node.SetParent(transform, false);
        }
        return node;
    }

    // The canvases render through the camera of the scene just loaded.
    public void ResetWorldCamera()
    {
        Camera camera = Camera.main;
        foreach (Canvas canvas in GetComponentsInChildren<Canvas>(true))
        {
            canvas.worldCamera = camera;
        }
    }

    // The mask dims what lies behind the pop windows while any is open.
    public void ResetMask()
    {
        m_PopCount = 0;
        RefreshMask();
    }

    public void AddChildToPopNode(Transform child)
    {
        child.SetParent(m_Pop, false);
        m_PopCount++;
        RefreshMask();
    }

    public void AddChildToMsgNode(Transform child)
    {
        child.SetParent(m_MsgBox, false);
    }

    public void RemoveChiled(UIBase.UIType type)
    {
        if (type == UIBase.UIType.PopWindow && m_PopCount > 0)
        {
            m_PopCount--;
            RefreshMask();
        }
    }

    private void RefreshMask()
    {
        m_Mask.transform.SetAsFirstSibling();
        m_Mask.SetActive(m_PopCount > 0);
    }
}
