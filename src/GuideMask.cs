/*
 * Full-screen darkening overlay with a circular hole, drawn by a material whose _Center and
 * _Silder values give the hole's local centre and radius. Each ChangeTarget overload works out a
 * world centre and a target radius, writes both to the material, starts the radius at 1.5 times
 * the target and shows the window. Update then eases the radius down with SmoothDamp, so the hole
 * shrinks onto its target. IsTouchMask tests a screen tap against the same centre and
 * targetRadius.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 遮罩控制
/// </summary>
[RequireComponent(typeof(Image))]
public class GuideMask : UIGuideWindow
{
    /// <summary>
    /// Radius the hole eases toward; IsTouchMask treats zero or less as having no hole.
    /// </summary>
    public float targetRadius { get; set; }
    /// <summary>
    /// Radius last written to _Silder, animated toward targetRadius by Update.
    /// </summary>
    public float currentRadius { get; set; }
    /// <summary>
    /// Approximate SmoothDamp time, in seconds, to close the gap between the current and target
    /// radius.
    /// </summary>
    public float smoothDuration = 0.2f;
    /// <summary>
    /// World-space hole centre, kept for the hit test in IsTouchMask.
    /// </summary>
    public Vector2 worldCenter = Vector2.zero;

    /// <summary>
    /// mask shader里面是反向区域，这个遮罩是除区域外的，点击这个区域会穿透Image
    /// </summary>
    private Vector4 center;
    private Material material;
    private Canvas _canvas;
    /// <summary>
    /// Finds the nearest parent Canvas on first use and caches it.
    /// </summary>
    private Canvas m_Canvas
    {
        get
        {
            if (_canvas == null)
            {
                _canvas = GetComponentInParent<Canvas>();
            }
            return _canvas;
        }
    }

    private Image m_Image;
    private Color originColor = Color.black;
    private Color transparent = new Color(1, 1, 1, 0);
    private bool m_IsTransparent;
    /// <summary>
    /// Setter only; switches the Image between its original colour and fully transparent, and skips
    /// the work when the value is unchanged. This lets the hole and hit test stay active without
    /// darkening the screen.
    /// </summary>
    private bool IsTransparent
    {
        set
        {
            if (m_IsTransparent == value)
            {
                return;
            }
            m_IsTransparent = value;
            if (m_IsTransparent)
            {
                m_Image.color = transparent;
            }
            else
            {
                m_Image.color = originColor;
            }
        }
    }

    /// <summary>
    /// Keeps the Image's starting colour as the opaque colour that IsTransparent restores.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        m_Image = GetComponent<Image>();
        material = m_Image.material;
        originColor = m_Image.color;
    }

    // Use this for initialization
    void Start()
    {
    }

    private void OnDestroy()
    {
        //最好清理一下，否则上个场景的center残余并不会清理
        if (material != null)
        {
            material.SetVector("_Center", Vector4.zero);
            material.SetFloat("_Silder", 0);
        }

    }

    /// <summary>
    /// Velocity state SmoothDamp carries between frames; ChangeTarget does not reset it.
    /// </summary>
    private float yVelocity = 0.0f;
    /// <summary>
    /// Unity原生平滑过渡函数,类似插值器，需要指定当前状态，目标状态，速度，和周期
    /// </summary>
    void Update()
    {
        if (!Mathf.Approximately(currentRadius, targetRadius))
        {
            // E.g. easing from 150 toward 100 with smoothDuration 0.2, each frame covers part of
            // the remaining gap and slows as it closes.
            var newT = Mathf.SmoothDamp(currentRadius, targetRadius, ref yVelocity, smoothDuration);
            //由于是unity dirty机制在update做的修改，所以必须确保newT发生改变时才刷新，否则出现缓冲过程中打断时会排斥不进行更新缓冲
            if (!Mathf.Approximately(newT, currentRadius))
            {
                currentRadius = newT;
                material.SetFloat("_Silder", currentRadius);
            }
        }
    }

    /// <summary>
    /// 改变遮罩目标
    /// </summary>
    /// <param name="image">目标UI对象，遮罩会自动适配大小</param>
    public void ChangeTarget(Image image)
    {
        IsTransparent = false;
        Vector3[] corners = new Vector3[4];
        Image t = image;
        t.rectTransform.GetWorldCorners(corners);
        // GetWorldCorners gives bottom-left, top-left, top-right, bottom-right, so 0 to 3 spans
        // the width and 0 to 1 spans the height; halving each gives the midpoint.
        float x = corners[0].x + (corners[3].x - corners[0].x) / 2.0f;
        float y = corners[0].y + (corners[1].y - corners[0].y) / 2.0f;
        worldCenter = new Vector2(x, y);

        // The shader works in this object's local space, so the world centre is converted before
        // it is written to _Center.
        Vector2 c = transform.InverseTransformPoint(worldCenter);
        center = new Vector4(c.x, c.y, 0, 0);
        material.SetVector("_Center", center);

        //半径
        t.rectTransform.GetWorldCorners(corners);
        // Half the distance between corners 0 and 2 (bottom-left and top-right) after
        // WordToCanvasPos, so the circle reaches the rect's opposite corners.
        targetRadius = Vector2.Distance(WordToCanvasPos(m_Canvas, corners[0]), WordToCanvasPos(m_Canvas, corners[2])) / 2;
        // Starting 1.5 times larger gives Update a visible shrink, e.g. target 60 starts at 90.
        currentRadius = targetRadius * 1.5f;
        material.SetFloat("_Silder", currentRadius);
        Show();
    }

    /// <summary>
    /// 应该适配不同分辨率设备，确保显示适合
    /// </summary>
    /// <param name="rectTransform"></param>
    public void ChangeTarget(RectTransform rectTransform)
    {
        IsTransparent = false;
        // Half the larger side in the rect's own units, e.g. a 200x80 rect gives 100.
        targetRadius = Mathf.Max(rectTransform.rect.width, rectTransform.rect.height) / 2;
        // rect.center is local to rectTransform, so TransformPoint lifts it into world space.
        worldCenter = rectTransform.TransformPoint(rectTransform.rect.center);

        Vector2 tmpVec = transform.InverseTransformPoint(worldCenter);
        center = new Vector4(tmpVec.x, tmpVec.y, 0, 0);
        material.SetVector("_Center", center);
        currentRadius = targetRadius * 1.5f;
        material.SetFloat("_Silder", currentRadius);
        Show();
    }

    //参数 屏幕世界坐标
    public void ChangeTarget(Vector2 worldPoint, int radius, bool isTransparent = false)
    {
        // LevelGuider calls this with Vector2.zero and 0 to reset between steps. That gives an
        // opaque overlay with a zero-radius hole, for which IsTouchMask returns false.
        IsTransparent = isTransparent;
        worldCenter = worldPoint;
        targetRadius = radius;
        currentRadius = radius * 1.5f;

        Vector3 wPoint = transform.InverseTransformPoint(worldPoint);
        center = new Vector4(wPoint.x, wPoint.y, 0, 0);
        material.SetVector("_Center", center);
        material.SetFloat("_Silder", currentRadius);
        Show();
    }

    /// <summary>
    /// Passes the point to RectTransformUtility.ScreenPointToLocalPointInRectangle with the
    /// canvas's world camera, returning a position local to the canvas rect.
    /// </summary>
    private Vector2 WordToCanvasPos(Canvas canvas, Vector3 world)
    {
        Vector2 pos = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, world, canvas.worldCamera, out pos);

        return pos;
    }

    /// <summary>
    /// True when the tapped point, converted to world space by the canvas camera, lies within
    /// targetRadius of worldCenter, e.g. radius 1 and a tap 0.5 away returns true.
    /// </summary>
    public bool IsTouchMask(Vector2 screenPoint)
    {
        if (m_Canvas == null || targetRadius <= 0)
        {
            return false;
        }
        // Only x and y are compared, so the depth of the converted point plays no part.
        Vector3 clickPoint = m_Canvas.worldCamera.ScreenToWorldPoint(screenPoint);
        float d = Vector2.Distance(new Vector2(clickPoint.x, clickPoint.y), worldCenter);
        if (d > targetRadius)
        {
            return false;
        }

        return true;
    }
}
