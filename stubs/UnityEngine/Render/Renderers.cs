// Stand-in for UnityEngine.Renderer, SpriteRenderer, ParticleSystem (with its renderer) and
// UnityEngine.Rendering.SortingGroup: draw order and look are kept as state; nothing is drawn or simulated.
namespace UnityEngine
{
    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class ParticleSystemRenderer : Renderer { }

    // As in Unity, a particle system always comes with its renderer.
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        public float time { get; set; }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = restart ? t : time + t;
            if (withChildren)
                foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
                    if (ps != this) ps.Simulate(t, false, restart);
        }
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}
