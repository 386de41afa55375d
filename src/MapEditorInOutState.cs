using System.Collections.Generic;

// Edits the customers' entrances: a tap puts the chosen end (In or Out) of entrance IndexInOut on the tapped
// tile. The two ends of that entrance show in InColor and OutColor until Clean gives the tiles their own colour.
public class MapEditorInOutState : MapEditorState {

	public override void OnEnter (MapEditorManager manager) {
		Refresh (manager);
	}

	public override void OnExit (MapEditorManager manager) {
		Clean (manager);
	}

	public override void Refresh (MapEditorManager manager) {
		InOutData inout = GetInOut (manager, false);
		if (inout != null) {
			SetColor (manager, inout.i, true, manager.InColor);
			SetColor (manager, inout.o, true, manager.OutColor);
		}
	}

	public void Clean (MapEditorManager manager) {
		InOutData inout = GetInOut (manager, false);
		if (inout != null) {
			SetColor (manager, inout.i, false, manager.InColor);
			SetColor (manager, inout.o, false, manager.OutColor);
		}
	}

	public override void OnTap (MapEditorManager manager, TapGesture g) {
		MapEditorTile met = manager.GetSelectedTile (g.Position);
		if (met == null) {
			return;
		}
		Clean (manager);
		InOutData inout = GetInOut (manager, true);
		if (manager.InOrOut == EnumInOut.In) {
			inout.i = met.GetTile ();
		} else {
			inout.o = met.GetTile ();
		}
		Refresh (manager);
	}

	// The entrance being edited; with create, entrances are added up to its index.
	InOutData GetInOut (MapEditorManager manager, bool create) {
		List<InOutData> inouts = manager.m_Map.data.inouts;
		while (create && manager.IndexInOut >= inouts.Count) {
			inouts.Add (new InOutData ());
		}
		return (manager.IndexInOut >= 0 && manager.IndexInOut < inouts.Count) ? inouts [manager.IndexInOut] : null;
	}

	void SetColor (MapEditorManager manager, Tile2 tile, bool mark, UnityEngine.Color cc) {
		MapEditorTile met = manager.m_EditorMap.GetTile (tile);
		if (met == null) {
			return;
		}
		if (mark) {
			met.SetColor (cc);
		} else {
			met.ResetColor ();
		}
	}
}
