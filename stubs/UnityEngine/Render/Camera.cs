// Stand-in for UnityEngine.Camera: an orthographic camera whose point conversions do the real math against
// the stand-in Screen (1136 x 640) and the camera's transform; Render draws nothing.
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

    public class Camera : Behaviour
    {
        // The first enabled camera among the active objects (the stand-in has no tags, so no "MainCamera" tag test).
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled) return c;
                return null;
            }
        }

        // Set only while a camera renders, and nothing renders here.
        public static Camera current { get { return null; } }

        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }

        public void Render() { }

        float PixelWidth { get { return targetTexture != null ? targetTexture.width : rect.width * Screen.width; } }
        float PixelHeight { get { return targetTexture != null ? targetTexture.height : rect.height * Screen.height; } }
        float PixelX { get { return targetTexture != null ? 0 : rect.x * Screen.width; } }
        float PixelY { get { return targetTexture != null ? 0 : rect.y * Screen.height; } }
        float HalfWidth { get { return orthographicSize * PixelWidth / PixelHeight; } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = transform.InverseTransformPoint(position);
            return new Vector3(PixelX + (v.x / HalfWidth + 1f) * 0.5f * PixelWidth,
                               PixelY + (v.y / orthographicSize + 1f) * 0.5f * PixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var v = new Vector3(((position.x - PixelX) / PixelWidth * 2f - 1f) * HalfWidth,
                                ((position.y - PixelY) / PixelHeight * 2f - 1f) * orthographicSize, position.z);
            return transform.TransformPoint(v);
        }
    }
}
