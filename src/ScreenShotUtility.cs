/*
 * Captures the screen area covered by a UI RectTransform into a Texture2D and passes it to a
 * callback. Each static entry point creates a throwaway GameObject holding this component and sets
 * its fields before Start runs, and Start picks the coroutine by mode. The Simple mode copies
 * finished screen pixels. The Extension mode temporarily moves the rect under a private canvas and
 * camera, renders it on its own against a transparent background, then restores the rect. Both
 * coroutines destroy the helper object when done.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenShotUtility : MonoBehaviour
{
    public enum ShotType { Simple, Extension }
    /// <summary>
    /// Set by the static factories before Start runs. It receives the new texture, which this class
    /// never destroys.
    /// </summary>
    protected System.Action<Texture2D> m_Callback = null;
    protected RectTransform m_Rect = null;
    protected ShotType m_Type = ShotType.Simple;
    /// <summary>
    /// The rect is moved onto this layer during an Extension capture so that the private camera's
    /// culling mask sees only it.
    /// </summary>
    private static readonly string LAYER_NAME = "Outline";

    void Start()
    {
        if (m_Type == ShotType.Extension)
            StartCoroutine(MakeScreenShotEx());
        else
            StartCoroutine(MakeScreenShot());
    }

    /// <summary>
    /// 画面範囲内のスクリーンショットを生成する
    /// </summary>
    IEnumerator MakeScreenShot()
    {
        var cam = Camera.main;

        var corners = new Vector3[4];
        // The corners come back in the order bottom-left, top-left, top-right, bottom-right, so
        // indices 0 and 2 span the rect.
        m_Rect.GetWorldCorners(corners);

        var canvas = m_Rect.GetComponentInParent<Canvas>();
        if (canvas != null && canvas.worldCamera != null)
            cam = canvas.worldCamera;

        var lb = cam.WorldToScreenPoint(corners[0]);
        var rt = cam.WorldToScreenPoint(corners[2]);
        // For example, corners at screen (100,50) and (300,150) give a 200×100 texture.
        int width = Mathf.RoundToInt(Mathf.Abs(rt.x - lb.x));
        int height = Mathf.RoundToInt(Mathf.Abs(rt.y - lb.y));

        var snap = new Texture2D(width, height, TextureFormat.RGBA32, false);
        // ReadPixels must wait until the frame has finished drawing, or it would copy a
        // half-rendered buffer.
        yield return new WaitForEndOfFrame();

        snap.ReadPixels(new Rect(lb.x, lb.y, width, height), 0, 0);
        snap.Apply();

        if (m_Callback != null)
            m_Callback(snap);

        Destroy(gameObject);
    }

    /// <summary>
    /// 拡張スクリーンショットを生成する
    /// </summary>
    IEnumerator MakeScreenShotEx()
    {
        int width = Mathf.RoundToInt(m_Rect.rect.width);
        int height = Mathf.RoundToInt(m_Rect.rect.height);

        // カメラ設定
        var cam = gameObject.AddComponent<Camera>();
        cam.renderingPath = RenderingPath.Forward;
        // The camera is disabled so it draws only when Render is called explicitly.
        cam.enabled = false;
        // The zero-alpha clear colour leaves everything outside the UI transparent.
        cam.backgroundColor = new Color(0f, 0f, 0f, 0f);
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.cullingMask = LayerMask.GetMask(LAYER_NAME);
        cam.rect = new Rect(0, 0, 1, 1);

        var ppu = 1f;
        // 保存用にRectの位置するレイヤーを記憶しておく
        int originalLayer = m_Rect.gameObject.layer;
        var oParent = m_Rect.transform.parent;
        var oPosition = m_Rect.transform.position;
        var oScale = m_Rect.transform.localScale;

        // 元のキャンバスからPixelsPerUnitを取得する
        var oCanvas = m_Rect.GetComponentInParent<Canvas>();
        if (oCanvas != null) {
            ppu = oCanvas.referencePixelsPerUnit;
        }

        // レンダリング用Canvasをゲームオブジェクトに追加する
        var canvasObj = new GameObject("ShotCanvas");
        canvasObj.transform.SetParent(transform);
        canvasObj.layer = LayerMask.NameToLayer(LAYER_NAME);
        // Canvasを設定してレンダリング用にカメラをレンダラーとして紐付ける
        var canvas = canvasObj.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = cam;
        // CanvasSalerを設定してスクリーンショットのパラメータを設定する
        var scaler = canvasObj.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
        // Constant pixel size with the captured size as the reference keeps one UI unit per pixel
        // at the source canvas's pixels-per-unit.
        scaler.referenceResolution = new Vector2(width, height);
        scaler.referencePixelsPerUnit = ppu;

        // Rectをレンダラー用のCanvasの子オブジェクトに再設定する
        m_Rect.SetParent(canvas.transform);
        m_Rect.Reset();
        m_Rect.localScale = oScale;
        m_Rect.gameObject.layer = LayerMask.NameToLayer(LAYER_NAME);

        //更新を直ちに適用する
        Canvas.ForceUpdateCanvases();
        // Waiting one frame lets the reparented rect be laid out on the new canvas before it is
        // rendered.
        yield return null;

        // フレームバッファを取得
        cam.targetTexture = RenderTexture.GetTemporary(width, height, 16);
        yield return null;

        // レンダリング開始
        cam.Render();
        // The rect is restored right after Render, because the pixels are already in the render
        // texture.
        m_Rect.gameObject.layer = originalLayer;
        // レンダリングが終わったら保存してあったパラメーターをもとに戻す
        m_Rect.SetParent(oParent);
        m_Rect.Reset();
        m_Rect.position = oPosition;
        m_Rect.localScale = oScale;

        Canvas.ForceUpdateCanvases();

        // テクスチャに描画
        var saveActive = RenderTexture.active;
        RenderTexture.active = cam.targetTexture;
        var texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
        texture.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
        texture.Apply();
        // The previously active render texture is restored so later rendering is not redirected.
        RenderTexture.active = saveActive;
        RenderTexture.ReleaseTemporary(cam.targetTexture);

        if (m_Callback != null)
            m_Callback(texture);

        // Destroying the helper also removes the added camera and the ShotCanvas child.
        Destroy(gameObject);
    }

    /// <summary>
    /// 簡易スクリーンショットを生成する
    /// </summary>
    public static void GetScreenShot(RectTransform rect, System.Action<Texture2D> callback)
    {
        var at = new GameObject("ScreenShot");
        var si = at.AddComponent<ScreenShotUtility>();
        si.m_Rect = rect;
        si.m_Callback = callback;
        si.m_Type = ShotType.Simple;
    }

    /// <summary>
    /// レイヤー指定の拡張スクリーンショットを生成する
    /// </summary>
    public static void GetScreenShotEx(RectTransform rect, System.Action<Texture2D> callback)
    {
        var at = new GameObject("ScreenShot");
        var si = at.AddComponent<ScreenShotUtility>();
        si.m_Rect = rect;
        si.m_Callback = callback;
        si.m_Type = ShotType.Extension;
    }
}
