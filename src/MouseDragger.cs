using System.Collections.Generic;
using UnityEngine;

// An editor object that the finger can drag. Live draggers are listed so that the editor finds the one under
// the finger; while the finger moves the dragger keeps its offset from it, and OnDragEnded gets its final
// position when the finger lifts.
public class MouseDragger : MonoBehaviour {

	static readonly List<MouseDragger> draggers = new List<MouseDragger> ();

	Vector3 offset;

	protected virtual void Start () {
		draggers.Add (this);
	}

	protected virtual void OnDestroy () {
		draggers.Remove (this);
	}

	// The last listed active dragger under the world point, or null.
	public static MouseDragger Find (Vector3 world) {
		for (int i = draggers.Count - 1; i >= 0; i--) {
			if (draggers [i].gameObject.activeInHierarchy && draggers [i].IsTouched (world)) {
				return draggers [i];
			}
		}
		return null;
	}

	// With a collider the point must lie in it; without one, in the tile the dragger stands on.
	bool IsTouched (Vector3 world) {
		Collider2D cl = GetComponentInChildren<Collider2D> ();
		if (cl != null) {
			return cl.OverlapPoint (world);
		}
		return LevelManager.Instance.GetTileByPosition (world).Equals (LevelManager.Instance.GetTileByPosition (transform.position));
	}

	public void BeginDrag (Vector3 world) {
		offset = transform.position - world;
	}

	public void DragTo (Vector3 world) {
		transform.position = world + offset;
	}

	public void EndDrag (Vector3 world) {
		DragTo (world);
		OnDragEnded (transform.position);
	}

	public virtual void OnDragEnded (Vector3 world) {
	}
}
