/*
 * Builds the editor's view of a map from its data: one MapEditorTile per grid cell with a text
 * label on the tile canvas, cooking content for each area that has a cooker, dining areas and the
 * background. ReloadMapContents is the single rebuild path: it destroys the old tiles and cook
 * content, recreates everything from data, and finally hands the data to the path-finding
 * singleton. Labels are placed by coroutines, which map a world position through screen space onto
 * a canvas. The hit-test methods turn screen or world points into a tile, area content or a static
 * picture. The camera's orthographic size follows the screen height on every resize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EditorMap : Map, IEventHandler<ScreenResizeEvent> {
	public string m_PrototypePath = "Assets/MapEditor/Res/Prototype/";
	
	public GameObject   m_PrototypeTileText;
	
	public Sprite       m_TileSprite;
	public Transform    m_TilePanel;
	public Canvas       m_CanvasTile;
	
	/// <summary>
	/// Indexed as [x][y], with width as the outer array and height as the inner one; it is null
	/// until the first rebuild and is replaced on every reload.
	/// </summary>
	private MapEditorTile[][] metList;
	private readonly int MAX_PROTOTYPE_ORDER = 999;
	
	protected override void Start() {
		base.Start();
		
		EventManager.Instance.Subscribe<ScreenResizeEvent>(this);
		
		// The subscription only catches later resizes, so the camera size is applied once here by
		// hand; the message argument is never read.
		OnNotify(null);
	}
	
	void OnDestroy() {
		EventManager.Instance.Unsubscribe<ScreenResizeEvent>(this);
	}
	
	public override void Init() {
		// The panels are made once; the view is built by Reload, which always follows Init.
		if (!isInited) {
			base.Init();
		}
	}
	
	public void OnNotify(ScreenResizeEvent msg) {
		Camera gameCamera = Camera.main;
		if (gameCamera != null) {
			// Orthographic size is half the view height in world units, so one world unit maps to
			// one pixel; a 768-pixel-high screen gives a size of 384.
			gameCamera.orthographicSize = Screen.height * 0.5f;
		}
	}
	
	IEnumerator DelayFixTextPosition() {
		yield return null;
		// 修改文本位置是为避免UI文本的scale影响label的布局
		for (int i = 0; i < data.mapWidth; ++i) {
			for (int j = 0; j < data.mapHeight; ++j) {
				Vector3 screenPosition = m_GameCamera.WorldToScreenPoint(metList[i][j].transform.position);
				Vector3 viewPosition = Vector3.zero;
				if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_CanvasTile.transform as RectTransform, screenPosition, m_GameCamera, out viewPosition)) {
					metList[i][j].FixTextPosition(viewPosition);
				}
			}
		}
	}
	
// tile
	
	public int TileSortedOrder {
		set {
			for (int i = 0; i < metList.Length; ++i) {
				for (int j = 0; j < metList[i].Length; ++j) {
					metList[i][j].SetSortedOrder(value);
				}
			}
		}
	}
	
	public int TileAlpha {
		set {
			for (int i = 0; i < metList.Length; ++i) {
				for (int j = 0; j < metList[i].Length; ++j) {
					metList[i][j].SetColorAlpha(value);
				}
			}
		}
	}
	
	public Transform LoadPrototype(string protoName) {
		return null;
	}
	
	public PrototypeText LoadPrototypeText(string protoName) {
		return null;
	}
	
	private void InitEditorMap() {
		// Every cell gets its own GameObject named by its coordinates, for example tile_3_5 for x
		// 3, y 5.
		metList = new MapEditorTile[data.mapWidth][];
		for (int i = 0; i < data.mapWidth; ++i) {
			metList[i] = new MapEditorTile[data.mapHeight];
			for (int j = 0; j < data.mapHeight; ++j) {
				TileData tileData = data.GetTile(i, j);
				
				GameObject go = new GameObject(string.Format("tile_{0}_{1}", i, j));
				go.transform.SetParent(m_TilePanel);
				MapEditorTile met = go.AddComponent<MapEditorTile>();
				metList[i][j] = met;
				
				Text textLabel = Instantiate(m_PrototypeTileText).GetComponent<Text>();
				textLabel.transform.SetParent(m_CanvasTile.transform);
				textLabel.transform.Reset();
				// The label is positioned once, half a second later, and does not follow its tile
				// after that.
				StartCoroutine(DelayFollow(go.transform, textLabel.transform));
				
				met.Init(tileData, m_TileSprite, textLabel);
				// Reads the manager's current setting so that rebuilt tiles keep the sort order
				// already chosen.
				met.SetSortedOrder(MapEditorManager.Instance.TileSortedOrder);
			}
		}
	}
	
	public override void ReloadMapContents() {
		if (metList != null) {
			for (int i = 0; i < metList.Length; ++i) {
				for (int j = 0; j < metList[i].Length; ++j) {
					// Unity objects that were already destroyed compare as false, so they are
					// skipped but the slot is still cleared.
					if (metList[i][j]) {
						Object.DestroyObject(metList[i][j].gameObject);
					}
					metList[i][j] = null;
				}
			}
		}
		metList = null;
		
		InitEditorMap();
		
		// Cook content is destroyed before the lists are cleared; otherwise old content objects
		// would stay in the scene.
		for (int i = 0; i < mapAreaList.Count; ++i) {
			Content prototypeContent = mapAreaList[i].CookContent;
			if (prototypeContent != null) {
				Object.DestroyObject(prototypeContent.gameObject);
			}
		}
		mapAreaList.Clear();
		mapDineList.Clear();
		
		List<AreaData> areaList = data.areas;
		for (int i = 0; i < areaList.Count; ++i) {
			AreaBase area = new AreaBase(areaList[i]);
			mapAreaList.Add(area);
			
			// A negative cid marks an area without a cooker, and content is loaded only when the
			// cooker table also has that id.
			if (areaList[i].cid >= 0) {
				TableCooker tableCooker = Singleton<MainDataManager>.Instance.CurrentMapTableMan.GetCookerByID(areaList[i].cid);
				if (tableCooker != null) {
					ResourceManager.LoadMapContent(tableCooker.prefab, delegate (Content content) {
						if (content != null) {
							content.transform.SetParent(m_CookPanel);
							
							if (area.CookContent) {
								Debug.LogErrorFormat("Error: area:{0} already has content:", area.AreaId, area.data.cid);
							}
							
							// Content sits at the tile's position plus the area offset; a tile at
							// (100, 50) with offset (8, -4) gives (108, 46).
							Vector3 pos = GetPostionByTile(area.data.p);
							pos.x += area.data.o.x;
							pos.y += area.data.o.y;
							content.transform.position = pos;
							
							content.Area = area;
							area.CookContent = content;
							
							content.Init(null, false);
						}
					});
				}
			}
		}
		
		SortAreas();
		
		List<DinnerData> dineList = data.dinners;
		for (int i = 0; i < dineList.Count; ++i) {
			DineArea da = new DineArea(dineList[i]);
			mapDineList.Add(da);
		}
		
		// The old background is removed first, so only one exists after the reload.
		if (Background) {
			Object.Destroy(Background.gameObject);
			Background = null;
		}
		if (!string.IsNullOrEmpty(data.bg)) {
			ResourceManager.LoadMapBackground(Table.assetsPah, data.bg, delegate (Transform bg) {
				if (bg != null) {
					Background = bg;
					bg.SetParent(m_BgPanel, false);
					
					Vector2 pos = Center + data.bgPos;
					bg.position = pos;
				}
			});
		}
		
		Singleton<NewAStar.SpatialAStar>.Instance.InitMap(data);
	}
	
	IEnumerator DelayFollow(Transform target, Transform follower) {
		// Maps the target through screen space onto the UI canvas rectangle; if the point misses
		// that rectangle, the follower is not moved.
		yield return new WaitForSeconds(0.5f);
		Vector3 sPos = m_GameCamera.WorldToScreenPoint(target.position);
		Vector3 vPos = Vector3.zero;
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(
			m_CanvasUI.transform as RectTransform, sPos, m_GameCamera, out vPos)) {
			follower.position = vPos;
		}
	}
	
	public PrototypeContent GetSelectedContent(Vector3 position) {
		PrototypeContent selectedContent = null;
		// Returns the first touched content in list order; GetSelectedContentList returns all of
		// them, or an empty list.
		for (int i = 0; i < mapAreaList.Count; ++i) {
			if (mapAreaList[i].CookContent != null) {
				if (mapAreaList[i].CookContent.IsTouched(position)) {
					selectedContent = mapAreaList[i].CookContent.GetComponent<PrototypeContent>();
					break;
				}
			}
		}
		return selectedContent;
	}
	
	public List<PrototypeContent> GetSelectedContentList(Vector3 position) {
		List<PrototypeContent> selectedContentList = new List<PrototypeContent>();
		for (int i = 0; i < mapAreaList.Count; ++i) {
			if (mapAreaList[i].CookContent != null) {
				if (mapAreaList[i].CookContent.IsTouched(position)) {
					PrototypeContent selectedContent = mapAreaList[i].CookContent.GetComponent<PrototypeContent>();
					selectedContentList.Add(selectedContent);
				}
			}
		}
		return selectedContentList;
	}
	
	public Transform GetSelectedStaticArea() {
		Transform selectedArea = null;
		// Reads the current mouse position and takes no position argument.
		Vector3 mousePosition = m_GameCamera.ScreenToWorldPoint(Input.mousePosition);
		for (int i = 0; i < m_StaticPics.Count; ++i) {
			if (m_StaticPics[i] != null) {
				Collider2D collider = m_StaticPics[i].GetComponent<Collider2D>();
				if (collider != null) {
					if (collider.OverlapPoint(mousePosition)) {
						selectedArea = collider.transform;
						break;
					}
				}
			}
		}
		return selectedArea;
	}
	
	public MapEditorTile GetSelectedTile(Vector2 screenPosition) {
		Vector3 pose = m_GameCamera.ScreenToWorldPoint(screenPosition);
		
		Tile2 tile = GetTileByPosition(pose);
		// Points outside the grid give out-of-range coordinates, so null is returned instead of
		// indexing metList.
		if (tile.x >= 0 && tile.x < data.mapWidth && tile.y >= 0 && tile.y < data.mapHeight) {
			return metList[tile.x][tile.y];
		}
		
		return null;
	}
	
	public MapEditorTile GetTile(Tile2 tile) {
		if (tile.x >= 0 && tile.x < data.mapWidth && tile.y >= 0 && tile.y < data.mapHeight) {
			return metList[tile.x][tile.y];
		}
		
		return  null;
	}
}
