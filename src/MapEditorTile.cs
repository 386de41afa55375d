/*
 * A MonoBehaviour that draws one map tile as a tinted, tiled sprite with a text label, and keeps
 * the tile's state, color and label in step. Init must run before the color and state methods,
 * because it creates the SpriteRenderer they use. The label Text is passed in from outside and is
 * destroyed along with the tile.
 */
using UnityEngine;
using UnityEngine.UI;


public class MapEditorTile : MonoBehaviour {


	TileData td;
	SpriteRenderer sr;
	Text tileText;

	void Start () {

	}

	void Update () {

	}

	void OnDestroy () {
		if (tileText) {
			DestroyObject (tileText.gameObject);
			tileText = null;
		}
	}

	public void Init (TileData td, Sprite tile, Text tileText) {
		this.td = td;
		this.tileText = tileText;
		sr = gameObject.AddComponent<SpriteRenderer> ();
		sr.sprite = tile;
		sr.drawMode = SpriteDrawMode.Tiled;
		// Drawn two units smaller than the cell on each axis, so a 32x32 cell shows a 30x30 sprite
		// and leaves a gap between neighbours.
		sr.size = new Vector2 (td.width - 2, td.height - 2);
		sr.color = TileColor.GetColor (td.state);
		transform.localPosition = new Vector3 (td.tile.x * td.width, td.tile.y * td.height, 0);

		tileText.text = string.Format ("({0},{1})\n{2}", td.tile.x, td.tile.y, (int)td.state);
	}

	public void SetSortedOrder (int order) {
		if (sr != null) {
			sr.sortingOrder = order;
		}
	}

	public void OnStateChanged (TileState state) {
		if (state == td.state) {
			return;
		}
		td.state = state;
		tileText.text = string.Format ("({0},{1})\n{2}", td.tile.x, td.tile.y, (int)state);
		sr.color = TileColor.GetColor (state);
	}

	public void SetColor (Color cc) {
		sr.color = cc;
	}


	public void SetColor (Color cc, int alpha) {
		// Alpha comes in as 0-255 and is scaled to Unity's 0-1 range, so 128 gives about 0.5.
		cc.a = alpha / 255f;
		sr.color = cc;
	}

	public void SetColorAlpha (int alpha) {
		Color cc = sr.color;
		cc.a = alpha / 255f;
		sr.color = cc;
	}

	public void ResetColor () {
		sr.color = TileColor.GetColor (td.state);
	}

	public Tile2 GetTile () {
		return td.tile;
	}

	public void FixTextPosition (Vector3 vPos) {
		tileText.transform.position = vPos;
	}

}
