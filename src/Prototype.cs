/*
 * Base class for draggable editor prototypes. Each is a sprite that can show a selection marker
 * (its first child's SpriteRenderer), can carry a label, and snaps to the map grid when a drag
 * ends. Subclasses override OnTieChanged to write the new tile back into the level data.
 */
using UnityEngine;

[RequireComponent (typeof (SpriteRenderer))]
public class Prototype : MouseDragger {

	public PrototypeText m_Text;
	SpriteRenderer _sr;
	SpriteRenderer selectedObj;

	private SpriteRenderer sr {
		get {
			_sr = GetComponent<SpriteRenderer> ();
			return _sr;
		}
	}

	private SpriteRenderer SelectedObj {
		get {
			if (selectedObj == null && transform.childCount > 0) {
				selectedObj = transform.GetChild (0).GetComponent<SpriteRenderer> ();
			}
			return selectedObj;
		}
	}

	public bool Selected {
		set {
			if (SelectedObj) {
				SelectedObj.gameObject.SetActive (value);
				// Puts the marker one sorting order below the prototype's own sprite, so it draws
				// behind it.
				SelectedObj.sortingOrder = sr.sortingOrder - 1;
			}
		}
		get {
			return SelectedObj ? SelectedObj.gameObject.activeSelf : false;
		}
	}

	protected override void Start () {
		base.Start ();
	}

	void Update () {

	}

	protected override void OnDestroy () {
		base.OnDestroy ();
		if (m_Text) {
			DestroyObject (m_Text.gameObject);
			m_Text = null;
		}
	}

	public void Refresh (Vector3 pos, string text) {
		transform.position = pos;
		if (m_Text) {
			m_Text.ProtoText.text = text;
		}
	}

	public void SetVisible (bool visible) {
		transform.gameObject.SetActive (visible);
		if (m_Text) {
			m_Text.ProtoText.gameObject.SetActive (visible);
		}
	}

	public override void OnDragEnded (Vector3 world) {
		base.OnDragEnded (world);
		var tile = LevelManager.Instance.GetTileByPosition (world);
		// Converting the world point to a tile and back snaps the drop point to that tile's
		// position before subclasses hear of the tile.
		world = LevelManager.Instance.GetPostionByTile (tile);
		transform.position = world;
		OnTieChanged (tile);
	}

	public virtual void OnTieChanged (Tile2 tile) { }
}
