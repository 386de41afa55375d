/*
 * Builds a playable level from MapData. Init must run first so the cook and background panels
 * exist. ReloadMapContents then makes an AreaBase for each area entry, loads each cooker prefab
 * asynchronously into the cook panel, and builds the dine areas. It also loads the background and
 * hands the same data to the path finder. IsAllCookerLoaded reports when every started load has
 * returned. Other code uses the tile, world-position and sort-order conversions, the table
 * picking, and the searches over unlocked cooker contents.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 关卡地图: 根据MapData摆放厨具(区域), 餐桌和背景, 并负责格子与世界坐标之间的换算。
/// 格子(x, y)的中心在 (x * tileWidth, y * tileHeight), y越小越靠前(排序越高)。
/// </summary>
public class Map : MonoBehaviour
{
    /// 每一行格子占用的排序层数, 角色身上的勾选/订单/连击等会在行排序上再加偏移
    const int ORDER_PER_ROW = 10;

    public Camera m_GameCamera;
    public Transform m_CookPanel;
    public Transform m_BgPanel;
    public Canvas m_CanvasUI;
    public List<GameObject> m_StaticPics = new List<GameObject>();

    public int mapId { get; set; }
    public MapData data { get; set; }

    protected bool isInited = false;
    protected List<AreaBase> mapAreaList = new List<AreaBase>();
    protected List<DineArea> mapDineList = new List<DineArea>();
    protected Transform Background { get; set; }

    /// <summary>
    /// Number of cooker loads started by ReloadMapContents whose callbacks have not yet run; each
    /// callback decrements it, even when loading failed.
    /// </summary>
    int m_LoadingCount = 0;
    /// <summary>
    /// Start index for the circular scan in GetEmptyDinaArea, set by RandomDineAreaIterator.
    /// </summary>
    int m_DineIterator = 0;

    protected virtual void Start()
    {
        if (m_GameCamera == null)
        {
            m_GameCamera = Camera.main;
        }
    }

    /// 地图中心(世界坐标)
    protected Vector2 Center
    {
        get
        {
            // Midpoint between the first and last tile centres. E.g. mapWidth 28, mapHeight 16 and
            // 40-pixel tiles give (27*40*0.5, 15*40*0.5) = (540, 300).
            return new Vector2((data.mapWidth - 1) * data.tileWidth * 0.5f, (data.mapHeight - 1) * data.tileHeight * 0.5f);
        }
    }

    protected TableMap Table
    {
        get { return TableManager.GetMapByID(mapId); }
    }

    public bool IsAllCookerLoaded
    {
        // False before Init even when no loads are pending; true once every started cooker load
        // has called back.
        get { return isInited && m_LoadingCount == 0; }
    }

    public virtual void Init()
    {
        isInited = true;
        if (m_GameCamera == null)
        {
            m_GameCamera = Camera.main;
        }
        if (m_CookPanel == null)
        {
            m_CookPanel = CreatePanel("CookPanel");
        }
        if (m_BgPanel == null)
        {
            m_BgPanel = CreatePanel("BgPanel");
        }
    }

    Transform CreatePanel(string panelName)
    {
        Transform panel = new GameObject(panelName).transform;
        panel.SetParent(transform, false);
        return panel;
    }

    public void FixCameraPosition()
    {
        // Moves only x and y, so the camera keeps its z depth.
        if (m_GameCamera != null && data != null)
        {
            Vector3 pos = m_GameCamera.transform.position;
            pos.x = Center.x;
            pos.y = Center.y;
            m_GameCamera.transform.position = pos;
        }
    }

    public virtual void ReloadMapContents()
    {
        // Destroys the cooker objects of the previous load before the lists are cleared and
        // rebuilt.
        for (int i = 0; i < mapAreaList.Count; ++i)
        {
            if (mapAreaList[i].CookContent != null)
            {
                Object.Destroy(mapAreaList[i].CookContent.gameObject);
            }
        }
        mapAreaList.Clear();
        mapDineList.Clear();

        // The saved map state is read once here and passed to every cooker's Init inside the load
        // callbacks.
        StorageMap storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(mapId, true);
        for (int i = 0; i < data.areas.Count; ++i)
        {
            AreaBase area = new AreaBase(data.areas[i]);
            mapAreaList.Add(area);
            // An area with a negative cooker id stays in the list as an empty area but loads
            // nothing.
            if (area.data.cid < 0)
            {
                continue;
            }
            TableCooker tableCooker = Singleton<MainDataManager>.Instance.CurrentMapTableMan.GetCookerByID(area.data.cid);
            if (tableCooker == null)
            {
                Debug.LogErrorFormat("Error: cooker NOT found. area = {0}, cid = {1}", area.AreaId, area.data.cid);
                continue;
            }
            // Counted before the load call, so IsAllCookerLoaded stays false until this callback
            // runs.
            m_LoadingCount++;
            ResourceManager.LoadMapContent(tableCooker.prefab, delegate (Content content)
            {
                // Decremented first so that a failed load, which passes null content, still
                // completes the count.
                m_LoadingCount--;
                if (content == null)
                {
                    return;
                }
                content.transform.SetParent(m_CookPanel);
                // The tile centre plus the area's pixel offset o. E.g. tile (3, 2) with 40-pixel
                // tiles and o (0, 10) gives (120, 90).
                Vector3 pos = GetPostionByTile(area.data.p);
                pos.x += area.data.o.x;
                pos.y += area.data.o.y;
                content.transform.position = pos;
                content.Area = area;
                area.CookContent = content;
                content.Init(storageMap);
            });
        }
        // Each callback captured its own area object, so sorting the list now does not change
        // where its cooker is placed.
        SortAreas();

        for (int i = 0; i < data.dinners.Count; ++i)
        {
            mapDineList.Add(new DineArea(data.dinners[i]));
        }

        // The old background is removed before any new one loads; when data.bg is empty the map
        // ends up with no background.
        if (Background)
        {
            Object.Destroy(Background.gameObject);
            Background = null;
        }
        if (!string.IsNullOrEmpty(data.bg))
        {
            ResourceManager.LoadMapBackground(Table.assetsPah, data.bg, delegate (Transform bg)
            {
                if (bg != null)
                {
                    Background = bg;
                    bg.SetParent(m_BgPanel, false);
                    // bgPos is an offset from the map centre, not from the origin.
                    bg.position = Center + data.bgPos;
                }
            });
        }

        Singleton<NewAStar.SpatialAStar>.Instance.InitMap(data);
    }

    /// 靠前(y小)的区域先响应点击
    protected void SortAreas()
    {
        mapAreaList.Sort((AreaBase a, AreaBase b) =>
        {
            // Ascending tile y, with ties broken by AreaId. E.g. areas (y 2, id 5), (y 1, id 9)
            // and (y 2, id 3) sort to id 9, id 3, id 5.
            return a.data.p.y != b.data.p.y ? a.data.p.y.CompareTo(b.data.p.y) : a.AreaId.CompareTo(b.AreaId);
        });
    }

    public void ResetAllContent()
    {
        StorageMap storageMap = SingletonPersistent<StorageManager>.Instance.GetStorage().mapProxy.GetStorageMap(mapId, true);
        for (int i = 0; i < mapAreaList.Count; ++i)
        {
            if (mapAreaList[i].CookContent != null)
            {
                mapAreaList[i].CookContent.ResetAllState(storageMap);
            }
        }
    }

    public List<AreaBase> GetMapAreas()
    {
        return mapAreaList;
    }

    public Tile2 GetTileByPosition(Vector3 position)
    {
        // Rounds to the nearest tile centre. With 40-pixel tiles, x 59 gives 1 (59/40 = 1.475) and
        // x 61 gives 2 (1.525).
        return new Tile2(Mathf.RoundToInt(position.x / data.tileWidth), Mathf.RoundToInt(position.y / data.tileHeight));
    }

    public Vector3 GetPostionByTile(Tile2 tile)
    {
        return new Vector3(tile.x * data.tileWidth, tile.y * data.tileHeight, 0);
    }

    public int GetOrderByTile(Tile2 tile)
    {
        // The order grows as y gets smaller. With mapHeight 16, row 0 gets 160 and row 15 gets 10,
        // which leaves ORDER_PER_ROW slots per row for offsets.
        return (data.mapHeight - tile.y) * ORDER_PER_ROW;
    }

    public int GetOrderByPosition(Vector3 position)
    {
        return GetOrderByTile(GetTileByPosition(position));
    }

    #region dine

    /// 每帧换一个随机起点, 让顾客随机入座
    public void RandomDineAreaIterator()
    {
        // Integer Random.Range excludes its upper bound, so the start is always a valid index; an
        // empty list resets it to 0.
        m_DineIterator = mapDineList.Count > 0 ? Random.Range(0, mapDineList.Count) : 0;
    }

    public DineArea GetEmptyDinaArea(int preferredIndex)
    {
        // A valid preferred index returns only that table, and only if it is empty; otherwise the
        // result is null and no other table is tried. An out-of-range index such as -1 falls
        // through to the scan.
        if (preferredIndex >= 0 && preferredIndex < mapDineList.Count)
        {
            return mapDineList[preferredIndex].IsEmpty ? mapDineList[preferredIndex] : null;
        }
        for (int i = 0; i < mapDineList.Count; ++i)
        {
            // Wraps around from the iterator: with 5 tables and iterator 3, it checks tables 3, 4,
            // 0, 1 and 2.
            DineArea area = mapDineList[(m_DineIterator + i) % mapDineList.Count];
            if (area.IsEmpty)
            {
                return area;
            }
        }
        return null;
    }

    public InOutData GetInOutData()
    {
        // Null when the map has no entrances; otherwise one entrance is picked at random for each
        // call.
        if (data.inouts.Count == 0)
        {
            return null;
        }
        return data.inouts[Random.Range(0, data.inouts.Count)];
    }

    #endregion

    #region cooker

    List<Content> GetAllContents()
    {
        List<Content> contents = new List<Content>();
        for (int i = 0; i < mapAreaList.Count; ++i)
        {
            if (mapAreaList[i].CookContent != null)
            {
                // Only areas whose cooker has loaded contribute; pending or failed loads add
                // nothing.
                contents.AddRange(mapAreaList[i].CookContent.GetAllUnlockedContents());
            }
        }
        return contents;
    }

    public List<Content> FindCookerByMethod(int methodId)
    {
        return GetAllContents().FindAll((Content content) => content.HaveMethods(methodId));
    }

    /// 按厨具id查找, 找不到时按产出的食物id查找
    public Content FindCooker(int id)
    {
        List<Content> contents = GetAllContents();
        // A cooker id match wins over a food output id match; in both passes the first content in
        // area order is returned.
        Content result = contents.Find((Content content) => content.id == id);
        if (result == null)
        {
            result = contents.Find((Content content) => content.MethodsList.Exists((Methods m) => m.OutputId == id));
        }
        return result;
    }

    public Content FindGarbage()
    {
        return GetAllContents().Find((Content content) => content.MethodsList.Exists((Methods m) => m.type == MethodsType.Garbage));
    }

    /// 会烧焦的厨具(超级厨具道具生效的对象)
    public List<Content> FindSuperCookers()
    {
        return GetAllContents().FindAll((Content content) => content.MethodsList.Exists((Methods m) => m.stateList.Contains(MethodStateType.Burn)));
    }

    #endregion
}
