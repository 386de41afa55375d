// Stand-in for UnityEngine.Canvas and RectOffset, and UnityEngine.UI's CanvasScaler, layout groups and LayoutRebuilder:
// settings holders; there is no rendering and no automatic layout.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100;

        /// <summary>
        /// Unity runs pending layout and canvas updates here; this does nothing.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    [System.Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float referencePixelsPerUnit { get; set; } = 100;
    }

    public class LayoutGroup : UIBehaviour
    {
        [SerializeField] RectOffset m_Padding = new RectOffset();

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
    }

    public class HorizontalLayoutGroup : LayoutGroup { }
    public class VerticalLayoutGroup : LayoutGroup { }

    public class LayoutRebuilder
    {
        /// <summary>
        /// The body is empty, so unlike Unity no layout rebuild is ever queued.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
