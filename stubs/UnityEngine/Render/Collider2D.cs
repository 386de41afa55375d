// Stand-in for UnityEngine.Collider2D and BoxCollider2D: no physics; a box collider answers point tests and
// reports its world bounds from its transform, size and offset.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        /// <summary>
        /// This is a zero-size box at the transform, not the shape's extent as in Unity.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        /// <summary>
        /// Unity tests the real collider shape. This base never reports a hit; only BoxCollider2D
        /// overrides it.
        /// </summary>
        public virtual bool OverlapPoint(Vector2 point) { return false; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        public override bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled) return false;
            Vector3 p = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Mathf.Abs(p.x - offset.x) <= size.x * 0.5f && Mathf.Abs(p.y - offset.y) <= size.y * 0.5f;
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0), max = new Vector3(float.MinValue, float.MinValue, 0);
                for (int i = 0; i < 4; i++)
                {
                    Vector3 c = transform.TransformPoint(new Vector3(offset.x + size.x * ((i & 1) - 0.5f), offset.y + size.y * ((i >> 1) - 0.5f), 0));
                    min = new Vector3(Mathf.Min(min.x, c.x), Mathf.Min(min.y, c.y), c.z);
                    max = new Vector3(Mathf.Max(max.x, c.x), Mathf.Max(max.y, c.y), c.z);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }
}
