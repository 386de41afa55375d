/*
 * Runs the map editor: Start creates the EditorMap with a blank map of the configured size and
 * installs it as the level's map, and gesture callbacks are forwarded to the current
 * MapEditorState. Editing requests from the UI call ChangeState, which only queues the next state
 * with its edit data. Update applies the switch at the start of the next frame: OnExit on the old
 * state, then EditData, then OnEnter. Maps are saved and loaded as UTF-8 text, and loading
 * requires the file name to appear in the map table.
 */
using System.IO;
using System.Text;
using UnityEngine;

public class MapEditorManager : LevelManager {
	public Canvas m_CanvasTile;
	
	public Transform m_TilePanel;
	
	public Canvas m_CanvasUI;
	
	public EditorMap m_EditorMap;
	
	//----from old
	public Vector2 m_TileSize = new Vector2(32, 32);
	
	public Tile2 m_MapSize = new Tile2(36, 24);
	
	public Vector2 m_DesignResolution = new Vector2(1136, 768);
	
	public SpriteRenderer m_Reference;
	
	private MapEditorState m_State;
	private MapEditorState m_StateNext;
	private MapEditData m_EditDataNext;
	
	public TileState CurrentTileState { get; set; }
	
	private int m_TileSortedOrder;
	public int TileSortedOrder {
		get {
			return m_TileSortedOrder;
		}
		set {
			// The value is pushed to every tile only when it changes, which requires m_EditorMap
			// to be set already.
			if (m_TileSortedOrder != value) {
				m_TileSortedOrder = value;
				m_EditorMap.TileSortedOrder = value;
			}
		}
	}
	
	public int TileAlpha {
		get {
			// Backed by the static TileColor.ALPHA, so the value is shared by all tiles.
			return TileColor.ALPHA;
		}
		set {
			if (TileColor.ALPHA != value) {
				TileColor.ALPHA = value;
				m_EditorMap.TileAlpha = value;
			}
		}
	}
	
	private int referenceSortedOrder;
	public int ReferenceSortedOrder {
		get {
			return referenceSortedOrder;
		}
		set {
			referenceSortedOrder = value;
			if (m_Reference != null) {
				m_Reference.sortingOrder = value;
			}
		}
	}
	
	public static MapEditorManager Instance {
		get {
			// Null when the shared gesture singleton is some other kind of manager.
			if (SingletonOnce<GestureSingleton>.instance is MapEditorManager) {
				return (MapEditorManager)SingletonOnce<GestureSingleton>.instance;
			}
			return null;
		}
	}

// the real code begin

	protected override void Start() {
		// Both ids are cleared before base.Start runs, so they are already -1 while it executes.
		LevelManager.m_MapId = -1;
		LevelManager.m_LevelId = -1;
		
		base.Start();
		
		IsEditor = true;
		
		// The bundles are found through the local version list, so it is loaded first, as the game's start does;
		// the map tables are read once the common ones (the map table) are in.
		Fenvitec.BundleUpdate.Instance.BeginInit(string.Empty, delegate (System.Exception err) {
			ResourceManager.LoadCommonTableData(delegate { Singleton<MainDataManager>.Instance.Init(null); }, string.Empty);
		}, new string[0], 1, false);
		
		// Tile size is truncated from float to int; the defaults give 32 by 32 pixel tiles on a 36
		// by 24 grid.
		MapData mapData = new MapData((int)m_TileSize.x, (int)m_TileSize.y, m_MapSize.x, m_MapSize.y);
		m_EditorMap = gameObject.AddComponent<EditorMap>();
		m_EditorMap.enabled = true;
		m_EditorMap.data = mapData;
		// These fields are set right after AddComponent, before the new EditorMap's Start runs.
		m_EditorMap.m_CanvasUI = m_CanvasUI;
		m_EditorMap.m_CanvasTile = m_CanvasTile;
		m_EditorMap.m_TilePanel = m_TilePanel;
		// The map made here has no label prototype wired: a tile's label is a plain Text.
		m_EditorMap.m_PrototypeTileText = new GameObject("TileText", typeof(UnityEngine.UI.Text));
		m_EditorMap.m_PrototypeTileText.transform.SetParent(transform, false);
		
		m_Map = m_EditorMap;
		m_Map.Init();
		Reload();
	}
	
	protected override void Update() {
		base.Update();
		
		// A queued switch is applied before the state's Update, so the new state updates in the
		// same frame it is entered.
		if(m_StateNext != null) {
			if (m_State != null) {
				m_State.OnExit(this);
			}
			
			m_State = m_StateNext;
			m_StateNext = null;
			
			// EditData is replaced even when the queued data is null.
			EditData = m_EditDataNext;
			m_EditDataNext = null;
			
			m_State.OnEnter(this);
		}
		
		if (m_State != null) {
			m_State.Update(this);
		}
	}

	private int GetMapId(string path) {
		string fileName = Path.GetFileName(path);
		// Only the file name is matched against the table's mapData, so the directory does not
		// matter.
		TableMap tableMap = TableManager.GetMap(delegate(TableMap table) {
			return (table.mapData == fileName);
		});
		
		if (tableMap != null) {
			return tableMap.id;
		}
		else {
			string errorString = string.Format("{0} NOT found in Map table. Unknown map id.", fileName);
			Debug.LogErrorFormat("Error: {0}", errorString);
			return -1;
		}
	}
	
	private void ChangeState(MapEditorState ns, MapEditData editData) {
		// A request for the state already active is dropped along with its edit data and cancels
		// any queued switch; two requests in one frame leave only the later one.
		if (ns != m_State) {
			m_StateNext = ns;
			m_EditDataNext = editData;
		}
		else {
			m_StateNext = null;
			m_EditDataNext = null;
		}
	}
	
	public override void Reload() {
		base.Reload();
		
		if (!m_Map) {
			return;
		}
		
		// tile size
		m_TileSize.x = m_Map.data.tileWidth;
		m_TileSize.y = m_Map.data.tileHeight;
		
		// tile map size
		m_MapSize.x = m_Map.data.mapWidth;
		m_MapSize.y = m_Map.data.mapHeight;
		
		// area generator
		Singleton<AreaGenerator>.Instance.Init(m_Map.data.areas);
		
		ChangeState(Singleton<MapEditorStateFactory>.Instance.IdleState, null);
	}
	
	public MapEditorTile GetSelectedTile(Vector2 screenPosition) {
		return m_EditorMap.GetSelectedTile(screenPosition);
	}
	
	public override void OnTap(TapGesture g) {
		if (m_State != null) {
			m_State.OnTap(this, g);
		}
	}

	public override void OnDrag(DragGesture g) {
		if (m_State != null) {
			m_State.OnDrag(this, g);
		}
	}
	
	public override void OnFingerDown(FingerDownEvent e) {
		if (m_State != null) {
			m_State.OnFingerDown(this, e);
		}
	}
	
	public override void OnFingerUp(FingerUpEvent e) {
		if (m_State != null) {
			m_State.OnFingerUp(this, e);
		}
	}
	
	public override void OnFingerMove(FingerMotionEvent e) {
		if (m_State != null) {
			m_State.OnFingerMove(this, e);
		}
	}
	
	public void SaveMap(string path) {
		string s = m_Map.data.Save(true);
		
		File.WriteAllText(path, s, Encoding.UTF8);
		Debug.Log("save: success. path = " + path);
	}
	
	public void LoadMap(string path) {
		int mapId = GetMapId(path);
		// When the id is unknown, the file is not read and GetMapId has already logged the error.
		if (mapId == -1) return;
		
		m_Map.mapId = mapId;
		// The map's cookers are looked up in its own tables.
		Singleton<MainDataManager>.Instance.CurrentMapTableMan = Singleton<MainDataManager>.Instance.GetMapTableManByMapId(mapId);
		
		string s = File.ReadAllText(path, Encoding.UTF8);
		Load(s);
	}
	
	public void OnMapSizeChanged(Tile2 size) {
		m_MapSize.x = size.x;
		m_MapSize.y = size.y;
		// The data is resized first and then Reload rebuilds the view from it.
		m_Map.data.Resize(size);
		Reload();
	}
	
	public void BrushTiles(TileState ts) {
		CurrentTileState = ts;
		ChangeState(Singleton<MapEditorStateFactory>.Instance.TileState, null);
	}
	
	public void SetTileActive(bool isActive) {
		if (m_TilePanel) {
			m_TilePanel.gameObject.SetActive(isActive);
		}
		
		if (m_CanvasTile) {
			m_CanvasTile.gameObject.SetActive(isActive);
		}
	}
	
//------------
	public int IndexInOut { get; set; }
	
	public EnumInOut InOrOut { get; set; }
	
	public Color InColor { get; set; }
	public Color OutColor { get; set; }
	
	public void EditCustomerInOut(int idxInOut, EnumInOut inOrOut, Color cc, bool forceRefresh) {
		// The state switch is queued, but Clean and Refresh below run on the in-out state right
		// away.
		ChangeState(Singleton<MapEditorStateFactory>.Instance.InOutState, null);
		
		Color c = (inOrOut == EnumInOut.In ? InColor : OutColor);
		// Redraws only when the index, direction or that direction's stored colour differs, or
		// when forced.
		if ((idxInOut != IndexInOut || inOrOut != InOrOut || cc != c) || forceRefresh) {
			Singleton<MapEditorStateFactory>.Instance.InOutState.Clean(this);
			
			IndexInOut = idxInOut;
			InOrOut = inOrOut;
			if (inOrOut == EnumInOut.In) {
				InColor = cc;
			}
			else {
				OutColor = cc;
			}
			
			Singleton<MapEditorStateFactory>.Instance.InOutState.Refresh(this);
		}
	}
	
	public void CleanCustomerInOut() {
		Singleton<MapEditorStateFactory>.Instance.InOutState.Clean(this);
	}

//--------------------
	public MapEditData EditData { get; set; }
	
	public void Refresh() {
		if (m_State != null) {
			m_State.Refresh(this);
		}
	}
	
	public void EditBg() {
		ChangeState(Singleton<MapEditorStateFactory>.Instance.IdleState, null);
	}
	
	public void EditArea(AreaEditData editData) {
		ChangeState(Singleton<MapEditorStateFactory>.Instance.AreaState, editData);
	}
	
	public void DeleteArea(int areaId) {
		var areaList = m_Map.GetMapAreas();
		// Nothing happens when no area has the id; only the first match is removed from the map data
		// and the map, and its content destroyed.
		var area = areaList.Find(delegate(AreaBase areaBase) { return areaBase.AreaId == areaId; });
		if (area != null) {
			m_Map.data.areas.Remove(area.data);
			var prototypeContent = area.CookContent;
			if (prototypeContent != null) {
				Object.DestroyObject(prototypeContent.gameObject);
			}
			areaList.Remove(area);  
		}
	}
	
	public void LoadAreaContent(string path) {
	}
	
	public void EditPrepareArea(PrepareEditData editData) {
		ChangeState(Singleton<MapEditorStateFactory>.Instance.PrepareState, editData);
	}
	
	public void EditCustomerArea(CustomerEditData editData) {
		ChangeState(Singleton<MapEditorStateFactory>.Instance.CustomerState, editData);
	}
	
	public void LoadBackground(string path, bool isReference) {
	}
	
	public void EditPlay() {
		ChangeState(Singleton<MapEditorStateFactory>.Instance.PlayState, null);
	}
}
