/*
 * Keeps per-map table data and the current map selection. Init clears the caches, copies the map
 * list from TableManager and loads each map's tables one after another, building an
 * UpgradeTableData from each before moving to the next. onLoaded fires once, after the last map is
 * done. Lookups by map id return null for any map that has not loaded.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MainDataManager : Singleton<MainDataManager> {
	public MainDataManager() 
	{
		
	}

	// Step 1
	public void Init(System.Action onLoaded = null) {
		// Clearing first lets Init run again; otherwise the Add calls below would meet keys
		// already present.
		Reset();

		m_MapList = TableManager.GetMapList();
		// The loader consumes this copy via Pop, so m_MapList itself is not changed.
		var mapList = new List<TableMap>(m_MapList);
		LoadAsync(mapList, onLoaded);
	}

	// Step 2
	void LoadAsync(List<TableMap> mapList, System.Action onLoaded) {
		// Load all map data
		if(mapList == null || mapList.Count == 0) {
			if(onLoaded != null) {
				onLoaded();
			}
			return;
		}

		int mapId = mapList.Pop().id;
		// Only one map is in flight at a time, because the next call happens inside this load's
		// callback. Map ids must be distinct, since Dictionary.Add throws on a repeated key.
		ResourceManager.LoadMapTableData(mapId, (MapTableManager obj) => 
		 {
			 m_MapTableMans.Add(mapId, obj);
			 UpgradeTableData upgradeTable = new UpgradeTableData();
			 upgradeTable.ParseUpgradeTable(obj);
			 m_UpgradeTableDatas.Add(mapId, upgradeTable);
			 LoadAsync(mapList, onLoaded);
		 }, Singleton<ABTestManager>.Instance.GetABTestSuffix());
	}

	public void Reset() 
	{
		m_MapTableMans.Clear();
		m_UpgradeTableDatas.Clear();
	}

	/// <summary>
	/// Get MapTableManager by mapId
	/// </summary>
	public MapTableManager GetMapTableManByMapId(int mapId)
	{
		if(m_MapTableMans.ContainsKey(mapId)) {
			return m_MapTableMans[mapId];
		}
		return null;
	}
	#region Members
	public MapTableManager CurrentMapTableMan {
		get { return m_CurrentMapTableMan; }
		set { m_CurrentMapTableMan = value; }
	}
	public TableTimeline CurrentTimeLine {
		get { return m_CurrentTimeLine; }
		set { m_CurrentTimeLine = value; }
	}
	public TableMap CurrentMap {
		get { return m_CurrentMap; }
		set { m_CurrentMap = value; }
	}
	public int CurrentMapId {
		get {
			// With no current map set, this falls back to id 1.
			return m_CurrentMap != null ? m_CurrentMap.id : 1;
		}
	}

	public UpgradeTableData GetUpgradeTableData(int mapId) 
	{
		if(m_UpgradeTableDatas.ContainsKey(mapId)) {
			return m_UpgradeTableDatas[mapId];
		}
		return null;
	}

	#endregion

	#region Private Variables
	private MapTableManager m_CurrentMapTableMan;
	private TableTimeline m_CurrentTimeLine;
	private TableMap m_CurrentMap;
	private Dictionary<int, MapTableManager> m_MapTableMans = new Dictionary<int, MapTableManager>();
	private List<TableMap> m_MapList = new List<TableMap>();
	private Dictionary<int, UpgradeTableData> m_UpgradeTableDatas = new Dictionary<int, UpgradeTableData>();
	#endregion
}
