using System.Collections.Generic;
using UnityEngine;

// Tries the map's walking paths: a tap picks a start tile, the next tap an end tile, and the path that waiters
// and customers would walk between them is marked; the next tap starts again.
public class MapEditorPlayState : MapEditorState {

	static readonly Color PATH_COLOR = new Color (0f, 1f, 0f, 1f);

	MapEditorTile start;
	List<Tile2> path = new List<Tile2> ();

	public override void OnEnter (MapEditorManager manager) {
		// Tiles may have been painted since the map was loaded.
		Singleton<NewAStar.SpatialAStar>.Instance.InitMap (manager.m_Map.data);
	}

	public override void OnExit (MapEditorManager manager) {
		Clean (manager);
	}

	public override void OnTap (MapEditorManager manager, TapGesture g) {
		MapEditorTile met = manager.GetSelectedTile (g.Position);
		if (met == null) {
			return;
		}
		if (start == null) {
			Clean (manager);
			start = met;
			path.Add (met.GetTile ());
		} else {
			List<Tile2> found = Singleton<NewAStar.SpatialAStar>.Instance.Search (start.GetTile (), met.GetTile ());
			if (found != null) {
				path.AddRange (found);
			} else {
				Debug.LogFormat ("play: no path from {0} to {1}", start.GetTile (), met.GetTile ());
			}
			start = null;
		}
		for (int i = 0; i < path.Count; i++) {
			manager.m_EditorMap.GetTile (path [i]).SetColor (PATH_COLOR);
		}
	}

	void Clean (MapEditorManager manager) {
		for (int i = 0; i < path.Count; i++) {
			MapEditorTile met = manager.m_EditorMap.GetTile (path [i]);
			if (met != null) {
				met.ResetColor ();
			}
		}
		path.Clear ();
		start = null;
	}
}
