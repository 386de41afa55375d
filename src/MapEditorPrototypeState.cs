/*
 * Each instance wraps one build function that creates MapEditData, and the editor manager calls
 * its hooks. OnEnter builds when the manager holds no edit data, then places the prototypes on
 * their tiles. Update rebuilds when the number of areas or dinners changes. Finger down, move and
 * up drive one MouseDragger, and release writes tiles back through Sync. OnExit writes tiles back,
 * clears the selection, and destroys only what this instance built. m_Built tells apart edit data
 * this instance owns from edit data the manager already held on entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Edits the prototypes of the edit data: the areas with their service tiles, the prepare tile, or the dinner
// seats with their service tiles. Entered without edit data, the mode makes its own, a prototype for each of
// them in the map data, and makes it again when areas or dinners come or go. They stand on their tiles while
// the mode is on (with showAll off, only those of the current index). The finger drags a prototype or a cooker,
// except those of locked areas, and the tiles of dropped prototypes are written back to the map data. A tap
// selects the cooker under it.
public class MapEditorPrototypeState : MapEditorState {

	/// <summary>
	/// One of BuildAreas, BuildPrepare or BuildDinners, as chosen by MapEditorStateFactory.
	/// </summary>
	readonly Func<MapEditorManager, MapEditData> m_Build;
	/// <summary>
	/// Edit data created by this instance, which it must destroy on exit; null when the manager's
	/// edit data came from elsewhere.
	/// </summary>
	MapEditData m_Built;
	/// <summary>
	/// Area and dinner counts at build time, which Update compares with the map data to catch
	/// additions or removals.
	/// </summary>
	int m_BuiltAreas, m_BuiltDinners;

	public MapEditorPrototypeState (Func<MapEditorManager, MapEditData> build) {
		m_Build = build;
	}

	public override void OnEnter (MapEditorManager manager) {
		if (manager.EditData == null) {
			Build (manager);
		}
		// Runs after Build, so freshly made prototypes get positioned and shown.
		Sync (manager, true, true);
	}

	public override void OnExit (MapEditorManager manager) {
		// Writes each prototype's current tile back to the map data before anything is destroyed.
		Sync (manager, true, false);
		Select (manager.EditData, null);
		if (m_Built != null) {
			DestroyPrototypes (m_Built);
			m_Built = null;
		}
	}

	public override void Update (MapEditorManager manager) {
		MapData data = manager.m_Map.data;
		// Only edit data built here is rebuilt.
		if (m_Built != null && (data.areas.Count != m_BuiltAreas || data.dinners.Count != m_BuiltDinners)) {
			Refresh (manager);
		}
	}

	public override void Refresh (MapEditorManager manager) {
		// Clears the selection before the old prototypes go; Build then hands the manager new edit
		// data.
		if (m_Built != null) {
			Select (m_Built, null);
			DestroyPrototypes (m_Built);
			Build (manager);
		}
		// Runs even when nothing was rebuilt, putting every prototype back on its map-data tile.
		Sync (manager, true, true);
	}

	void Build (MapEditorManager manager) {
		// Sets the manager's edit data and the owned reference to the same object.
		m_Built = manager.EditData = m_Build (manager);
		m_BuiltAreas = manager.m_Map.data.areas.Count;
		m_BuiltDinners = manager.m_Map.data.dinners.Count;
	}

	public static MapEditData BuildAreas (MapEditorManager manager) {
		AreaEditData editData = new AreaEditData ();
		List<AreaData> areas = manager.m_Map.data.areas;
		for (int i = 0; i < areas.Count; i++) {
			AreaEditItem item = new AreaEditItem ();
			// Names carry the area id. E.g. area 7 with two service tiles gives area_7,
			// area_7_service_0 and area_7_service_1.
			PrototypeArea ptArea = MakePrototype<PrototypeArea> (manager, "area_" + areas [i].id);
			// The index into data.areas, which Sync uses to pair items with map entries.
			ptArea.m_Index = i;
			item.ptArea = ptArea;
			for (int j = 0; j < areas [i].ses.Count; j++) {
				item.ptServices.Add (MakePrototype<Prototype> (manager, "area_" + areas [i].id + "_service_" + j));
			}
			editData.areas.Add (item);
		}
		return editData;
	}

	public static MapEditData BuildPrepare (MapEditorManager manager) {
		return new PrepareEditData () { prototype = MakePrototype<Prototype> (manager, "prepare") };
	}

	public static MapEditData BuildDinners (MapEditorManager manager) {
		CustomerEditData editData = new CustomerEditData ();
		List<DinnerData> dinners = manager.m_Map.data.dinners;
		for (int i = 0; i < dinners.Count; i++) {
			CustomerEditItem item = new CustomerEditItem ();
			// Dinners have no id, so their names use the list index.
			PrototypeCustomerArea ptArea = MakePrototype<PrototypeCustomerArea> (manager, "dinner_" + i);
			ptArea.m_Index = i;
			item.ptArea = ptArea;
			for (int j = 0; j < dinners [i].ses.Count; j++) {
				item.ptServices.Add (MakePrototype<Prototype> (manager, "dinner_" + i + "_service_" + j));
			}
			editData.dinners.Add (item);
		}
		return editData;
	}

	// A prototype on the map, named for what it stands for, with its label on the tile canvas.
	static T MakePrototype<T> (MapEditorManager manager, string name) where T : Prototype {
		T prototype = new GameObject (name).AddComponent<T> ();
		prototype.transform.SetParent (manager.transform, false);
		// The label is a separate object holding a Text, parented to the tile canvas rather than
		// to the prototype.
		GameObject label = new GameObject (name + "_label", typeof (Text));
		label.transform.SetParent (manager.m_CanvasTile.transform, false);
		prototype.m_Text = label.AddComponent<PrototypeText> ();
		return prototype;
	}

	static void DestroyPrototypes (MapEditData editData) {
		// Collects prototypes according to the concrete edit-data type; any other type of edit
		// data collects nothing.
		List<Prototype> prototypes = new List<Prototype> ();
		AreaEditData areaEdit = editData as AreaEditData;
		for (int i = 0; areaEdit != null && i < areaEdit.areas.Count; i++) {
			prototypes.Add (areaEdit.areas [i].ptArea);
			prototypes.AddRange (areaEdit.areas [i].ptServices);
		}
		CustomerEditData customerEdit = editData as CustomerEditData;
		for (int i = 0; customerEdit != null && i < customerEdit.dinners.Count; i++) {
			prototypes.Add (customerEdit.dinners [i].ptArea);
			prototypes.AddRange (customerEdit.dinners [i].ptServices);
		}
		PrepareEditData prepareEdit = editData as PrepareEditData;
		if (prepareEdit != null) {
			prototypes.Add (prepareEdit.prototype);
		}
		for (int i = 0; i < prototypes.Count; i++) {
			Object.Destroy (prototypes [i].gameObject);
		}
	}

	public override void OnTap (MapEditorManager manager, TapGesture g) {
		// A null content clears the selection in Select.
		Select (manager.EditData, manager.m_EditorMap.GetSelectedContent (ToWorld (manager, g.Position)));
	}

	public override void OnDrag (MapEditorManager manager, DragGesture g) {
		// The camera pans only while no prototype is being dragged.
		if (manager.EditData == null || manager.EditData.dragged == null) {
			base.OnDrag (manager, g);
		}
	}

	public override void OnFingerDown (MapEditorManager manager, FingerDownEvent e) {
		MapEditData editData = manager.EditData;
		if (editData == null) {
			return;
		}
		Vector3 world = ToWorld (manager, e.Position);
		MouseDragger dragger = MouseDragger.Find (world);
		// Dragging starts only on a dragger that is not part of a locked area. The dragger is
		// stored in the edit data for the move and up events.
		if (dragger != null && !IsLocked (editData, dragger)) {
			editData.dragged = dragger;
			dragger.BeginDrag (world);
		}
	}

	public override void OnFingerMove (MapEditorManager manager, FingerMotionEvent e) {
		if (manager.EditData != null && manager.EditData.dragged != null) {
			manager.EditData.dragged.DragTo (ToWorld (manager, e.Position));
		}
	}

	public override void OnFingerUp (MapEditorManager manager, FingerUpEvent e) {
		if (manager.EditData != null && manager.EditData.dragged != null) {
			manager.EditData.dragged.EndDrag (ToWorld (manager, e.Position));
			manager.EditData.dragged = null;
			// Writes back the tiles of all prototypes, not only the dropped one.
			Sync (manager, false, true);
		}
	}

	static void Select (MapEditData editData, PrototypeContent content) {
		if (editData == null) {
			return;
		}
		if (editData.selected != null) {
			// The previous selection is unmarked before the new one is marked, so this method
			// leaves at most one content selected.
			editData.selected.Selected = false;
		}
		editData.selected = content;
		if (content != null) {
			content.Selected = true;
		}
	}

	static bool IsLocked (MapEditData editData, MouseDragger dragger) {
		AreaEditData areaEdit = editData as AreaEditData;
		if (areaEdit == null) {
			return false;
		}
		return areaEdit.areas.Exists ((AreaEditItem item) => {
			// Only area edit data can be locked. A dragger counts as locked when it is the area
			// prototype, or one of the service prototypes, of an item with isLocked set.
			return item.isLocked && (item.ptArea == dragger || item.ptServices.Contains (dragger as Prototype));
		});
	}

	// With place, each prototype is put on its tile of the map data and shown or hidden; otherwise the tile each
	// prototype stands on is written to the map data.
	void Sync (MapEditorManager manager, bool place, bool show) {
		MapData data = manager.m_Map.data;
		AreaEditData areaEdit = manager.EditData as AreaEditData;
		// The loop stops at the shorter of the edit items and the map entries, so extra entries
		// are skipped until Update rebuilds.
		for (int i = 0; areaEdit != null && i < areaEdit.areas.Count && i < data.areas.Count; i++) {
			// With showAll off only the item at areaIdx shows; e.g. areaIdx 2 shows the third area
			// and its service tiles.
			bool visible = show && (areaEdit.showAll || i == areaEdit.areaIdx);
			data.areas [i].p = Sync (manager, areaEdit.areas [i].ptArea, data.areas [i].p, "area " + data.areas [i].id, visible, place);
			Sync (manager, areaEdit.areas [i].ptServices, data.areas [i].ses, visible, place);
		}
		CustomerEditData customerEdit = manager.EditData as CustomerEditData;
		for (int i = 0; customerEdit != null && i < customerEdit.dinners.Count && i < data.dinners.Count; i++) {
			bool visible = show && (customerEdit.showAll || i == customerEdit.areaIdx);
			data.dinners [i].p = Sync (manager, customerEdit.dinners [i].ptArea, data.dinners [i].p, "dinner " + i, visible, place);
			Sync (manager, customerEdit.dinners [i].ptServices, data.dinners [i].ses, visible, place);
		}
		PrepareEditData prepareEdit = manager.EditData as PrepareEditData;
		if (prepareEdit != null) {
			// The prepare prototype has no index and shows whenever show is true.
			data.prepare = Sync (manager, prepareEdit.prototype, data.prepare, "prepare", show, place);
		}
	}

	void Sync (MapEditorManager manager, List<Prototype> prototypes, List<Tile2> tiles, bool visible, bool place) {
		for (int j = 0; j < prototypes.Count && j < tiles.Count; j++) {
			// Each entry is replaced by the returned tile; in place mode that is the same tile
			// that was passed in.
			tiles [j] = Sync (manager, prototypes [j], tiles [j], "service " + j, visible, place);
		}
	}

	Tile2 Sync (MapEditorManager manager, Prototype prototype, Tile2 tile, string text, bool visible, bool place) {
		// A missing prototype leaves the tile unchanged.
		if (prototype == null) {
			return tile;
		}
		if (!place) {
			// Write-back mode returns the tile under the prototype and neither moves it nor
			// changes its visibility.
			return manager.GetTileByPosition (prototype.transform.position);
		}
		// Place mode moves the prototype to the tile's position with its label text, e.g. "service
		// 0", then sets its visibility.
		prototype.Refresh (manager.GetPostionByTile (tile), text);
		prototype.SetVisible (visible);
		return tile;
	}
}
