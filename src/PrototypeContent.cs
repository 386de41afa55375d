using UnityEngine;

public class PrototypeContent : MouseDragger {

	public Content content;

	SpriteRenderer selectedSr;
	static readonly string selectedIcon = "Assets/MapEditor/Res/Textures/red.png";

	private SpriteRenderer SelectedSr {
		get {
			if (selectedSr == null) {
				var cl = GetComponentInChildren<Collider2D> ();
				selectedSr = new GameObject ("selected").AddComponent<SpriteRenderer> ();
#if UNITY_EDITOR
				selectedSr.sprite = UnityEditor.AssetDatabase.LoadAssetAtPath<Sprite> (selectedIcon);
#endif
				selectedSr.drawMode = SpriteDrawMode.Tiled;
				selectedSr.transform.SetParent (transform, false);
				if (cl != null) {
					selectedSr.size = new Vector2 (cl.bounds.size.x + 8, cl.bounds.size.y + 8);
				}
			}
			return selectedSr;
		}
	}

	public bool Selected {
		set {
			if (SelectedSr != null) {
				SelectedSr.gameObject.SetActive (value);
				int MaxOrder = 0;
				SpriteRenderer[] srs = GetComponentsInChildren<SpriteRenderer> ();
				for (int i = 0; i < srs.Length; i++) {
					if (srs [i] == SelectedSr) {
						continue;
					}
					if (srs [i].sortingOrder > MaxOrder) {
						MaxOrder = srs [i].sortingOrder;
					}
					SelectedSr.sortingOrder = MaxOrder + 1;
				}
			}
		}
	}

	protected override void Start () {
		base.Start ();
		content = GetComponent<Content> ();
	}

	public override void OnDragEnded (Vector3 world) {
		base.OnDragEnded (world);

		if (content != null) {
			var areas = LevelManager.Instance.GetMap ().GetMapAreas ();
			var mapArea = areas.Find ((AreaBase areaBase) => {
				return areaBase.CookContent == content;
			});
			if (mapArea != null) {
				var areaData = LevelManager.Instance.GetMap ().data.areas.Find ((AreaData data) => {
					return data.id == mapArea.AreaId;
				});
				if (areaData != null) {
					var newPos = transform.position;
					var srcPos = LevelManager.Instance.GetMap ().GetPostionByTile (areaData.p);
					areaData.o.x = Mathf.Floor (newPos.x - srcPos.x);
					areaData.o.y = Mathf.Floor (newPos.y - srcPos.y);
					newPos.x = srcPos.x + areaData.o.x;
					newPos.y = srcPos.y + areaData.o.y;
					transform.position = newPos;
				}
			}
		}
	}

	public void ResetPosition (Vector3 newPos) {
		if (content != null) {
			var areas = LevelManager.Instance.GetMap ().GetMapAreas ();
			var mapArea = areas.Find ((AreaBase areaBase) => {
				return areaBase.CookContent == content;
			});
			if (mapArea != null) {
				var areaData = LevelManager.Instance.GetMap ().data.areas.Find ((AreaData data) => {
					return data.id == mapArea.AreaId;
				});
				if (areaData != null) {
					var srcPos = LevelManager.Instance.GetMap ().GetPostionByTile (areaData.p);
					transform.position = newPos;
					areaData.o.x = Mathf.Floor (newPos.x - srcPos.x);
					areaData.o.y = Mathf.Floor (newPos.y - srcPos.y);
				}
			}
		}
	}
}
