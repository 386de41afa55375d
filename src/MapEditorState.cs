using UnityEngine;

// One editing mode of the map editor. MapEditorManager forwards its gestures to the current state and calls
// OnEnter/OnExit when it switches. In this base mode nothing is edited: a drag pans the camera over the map.
public class MapEditorState {

	Vector2 lastDrag;

	public virtual void OnEnter (MapEditorManager manager) {
	}

	public virtual void OnExit (MapEditorManager manager) {
	}

	public virtual void Update (MapEditorManager manager) {
	}

	public virtual void Refresh (MapEditorManager manager) {
	}

	public virtual void OnTap (MapEditorManager manager, TapGesture g) {
	}

	public virtual void OnDrag (MapEditorManager manager, DragGesture g) {
		Camera camera = manager.m_EditorMap.m_GameCamera;
		if (camera != null && g.Phase == ContinuousGesturePhase.Updated) {
			// The camera moves against the finger, so the point under the finger stays under it.
			camera.transform.position += camera.ScreenToWorldPoint (lastDrag) - camera.ScreenToWorldPoint (g.Position);
		}
		lastDrag = g.Position;
	}

	public virtual void OnFingerDown (MapEditorManager manager, FingerDownEvent e) {
	}

	public virtual void OnFingerUp (MapEditorManager manager, FingerUpEvent e) {
	}

	public virtual void OnFingerMove (MapEditorManager manager, FingerMotionEvent e) {
	}

	protected static Vector3 ToWorld (MapEditorManager manager, Vector2 screenPosition) {
		return manager.m_EditorMap.m_GameCamera.ScreenToWorldPoint (screenPosition);
	}
}
