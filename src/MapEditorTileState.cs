/*
 * Editor tool state for painting tile states. Entering it broadcasts the current tile state once.
 * Each finger press or move looks up the tile under the screen point. If the map data holds a
 * different state there, it updates that tile's view and raises a change event with the tile and
 * the new state.
 */
using UnityEngine;

// Paints the manager's CurrentTileState on each tile the finger presses or moves over.
public class MapEditorTileState : MapEditorState {

	public override void OnEnter (MapEditorManager manager) {
		EventManager.Instance.Trigger<TileStateInitMessage> ().Data (manager.CurrentTileState).Trigger ();
	}

	// A drag paints instead of panning.
	public override void OnDrag (MapEditorManager manager, DragGesture g) {
	}

	public override void OnFingerDown (MapEditorManager manager, FingerDownEvent e) {
		Paint (manager, e.Position);
	}

	public override void OnFingerMove (MapEditorManager manager, FingerMotionEvent e) {
		Paint (manager, e.Position);
	}

	void Paint (MapEditorManager manager, Vector2 screenPosition) {
		MapEditorTile met = manager.GetSelectedTile (screenPosition);
		if (met == null) {
			return;
		}
		Tile2 tile = met.GetTile ();
		// Tiles that already hold the chosen state are skipped, so no event is raised for them.
		if (manager.m_Map.data.GetTile (tile.x, tile.y).state != manager.CurrentTileState) {
			met.OnStateChanged (manager.CurrentTileState);
			TileStateItem item = new TileStateItem () { tile = tile, state = manager.CurrentTileState };
			EventManager.Instance.Trigger<TileStateChagnedEvent> ().Data (item).Trigger ();
		}
	}
}
