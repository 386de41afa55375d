/*
 * Static loaders that turn asset paths into asset-bundle requests on BundleManager and hand the
 * results back through callbacks. Most path-based loaders build a full asset path.
 * LoadAsyncWithAssetPath then finds the TableResources row whose dir matches the path's directory
 * and loads the file name from bundle '<group>.bdl'. Prefabs are instantiated before the callback
 * runs. Table data comes either from bundles (common and per-map) or, in the InOSX variants, from
 * JSON text fetched by a temporary StreamingAssetLoader.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Fenvitec;
using UnityEngine.U2D;

public class ResourceManager {
	/// <summary>
	/// When loadList is given, it holds the names still pending. Each name is added before the
	/// request and removed in the callback, so an empty list means every tracked load has returned.
	/// List.Remove drops one occurrence, so a name requested twice stays listed until both requests
	/// return.
	/// </summary>
	public static void LoadAsync<T>(string resName, string bundleName, string group, Action<T> OnFinished = null, List<string> loadList = null) where T : UnityEngine.Object 
	{
		if(loadList != null) {
			loadList.Add(resName);
		}

		SingletonPersistent<BundleManager>.Instance.LoadAsync<T>(resName, bundleName, group, (T obj) => {
			if(loadList != null) {
				loadList.Remove(resName);
			}
			if(OnFinished != null) {
				OnFinished(obj);
			}
		});
	}


	/// <summary>
	/// Unlike the other loaders, the name passed here is the group itself with no '.bdl' suffix.
	/// </summary>
	public static void LoadGroupBundle(string group, Action<AssetBundle> onFinished) {
		// group indicates asset bundle name
		SingletonPersistent<BundleManager>.Instance.LoadBundleAsync(group, group, onFinished);
	}

	/// <summary>
	/// Loads the bundles one at a time, starting the next only from the previous callback, and
	/// calls onFinished once the list is empty. Pop is applied to the caller's list directly, not
	/// to a copy.
	/// </summary>
	public static void LoadGroupBundles(List<string> groups, Action onFinished) {
		if(groups == null || groups.Count == 0) {
			if(onFinished != null) {
				onFinished();
			}
			return;
		}

		string nextGroup = groups.Pop();
		LoadGroupBundle(nextGroup, (AssetBundle bundle) => {
			LoadGroupBundles(groups, onFinished);
		});
	}

	/// <summary>
	/// This one is synchronous: it loads from a Resources folder and returns an instance, not the
	/// prefab asset.
	/// </summary>
	public static GameObject LoadInResources(string resName){
		return GameObject.Instantiate(Resources.Load(resName, typeof(GameObject))) as GameObject;
	}

	public static void LoadPrefab(string assetPath, Action<GameObject> onLoaded) {
		// The suffix check ignores case, so 'ui/Shop' becomes 'Assets/Games/Res/ui/Shop.prefab'
		// while 'ui/Shop.PREFAB' is kept as given.
		if (!assetPath.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)) {
			assetPath += ".prefab";
		}
		string extract = "Assets/Games/Res/{0}";
		string fullPath = string.Format(extract, assetPath);
		LoadAsyncWithAssetPath<GameObject>(fullPath, (GameObject prefab) => {
			GameObject go = GameObject.Instantiate(prefab) as GameObject;
			onLoaded(go);
		});
	}

	public static void LoadMapContent(string assetPath, Action<Content> onLoaded) {
		if (!assetPath.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)) {
			assetPath += ".prefab";
		}
		string extract = "Assets/Games/Res/Map/{0}";
		string fullPath = string.Format(extract, assetPath);
		LoadAsyncWithAssetPath<GameObject>(fullPath, (GameObject prefab) => {
			GameObject go = GameObject.Instantiate(prefab) as GameObject;
			// GetComponent yields null when the instance has no Content, and that null is passed
			// on to the caller.
			Content result = go.GetComponent<Content>();
			onLoaded(result);
		});
	}

	public static void LoadMapBackground(string assetPath, string bgName, Action<Transform> onLoaded) {
		string extract = "Assets/Games/Res/{0}/Background/{1}";
		string fullPath = string.Format(extract, assetPath, bgName);

		GameObject bg = null;
		// The bgName extension picks the asset type: a prefab is instantiated, and anything else
		// is loaded as a Sprite and wrapped in a new object.
		if (bgName.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase)) {
			LoadAsyncWithAssetPath<GameObject>(fullPath, (GameObject prefab) => {
				// A missing prefab still answers the caller, with null, after the path is logged.
				if (prefab == null) {
					Debug.LogErrorFormat("Load background prefab error. path invalid. {0}", fullPath);
					onLoaded(null);
					return;
				}
				bg = GameObject.Instantiate(prefab) as GameObject;
				onLoaded(bg.transform);
			});
		} else {
			LoadAsyncWithAssetPath<Sprite>(fullPath, (Sprite prefab) => {
				GameObject go = new GameObject("Background");
				SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
				// Order -1 draws the sprite behind renderers left at the default order 0.
				sr.sortingOrder = -1;
				sr.sprite = prefab;
				onLoaded(go.transform);
			});
		}
	}

	public static void LoadMapTableData(int mapId, Action<MapTableManager> onLoaded = null, string ABTestSuffix = "") 
	{
		// Load map data (configErrorCode, textDatas and all data in the folder like 'map1')
		TableMap mapTable = TableManager.GetMapByID(mapId);
		// Unlike the path loaders, the dir must equal this string exactly, e.g.
		// 'Games/Tables/Data/map1' for an assetsPah of 'map1'.
		string groupPath = string.Format("Games/Tables/Data/{0}", mapTable.assetsPah);
		var resTable = TableManager.GetResources(
				               (TableResources obj) => 
					{
						return groupPath == obj.dir;
					}
			               );
			
        // The whole bundle is loaded and parsed by MapTableManager.LoadTables with the A/B test
        // suffix, rather than a single named asset.
        SingletonPersistent<BundleManager>.Instance.LoadBundleAsync(
	        resTable.group + ".bdl", 
	        resTable.group,
	        (AssetBundle bundle) => {
		        MapTableManager table = MapTableManager.LoadTables(bundle, ABTestSuffix);
		        
		        if(onLoaded != null) {
			        onLoaded(table);
		        }
	        });
	}

	#region Load Level Structure Data Json
	public static void LoadMapData(int mapId, Action<string> onLoaded)
	{
		TableMap mapTable = TableManager.GetMapByID(mapId);
		string extract = "Assets/Games/Res/{0}/Data/{1}";
		// With assetsPah 'map1' and mapData 'level.json' this gives
		// 'Assets/Games/Res/map1/Data/level.json', so groupPath is 'Assets/Games/Res/map1/Data'
		// and filename is 'level'.
		string fullPath = string.Format(extract, mapTable.assetsPah, mapTable.mapData);

		string groupPath = Path.GetDirectoryName(fullPath);
		string filename = Path.GetFileNameWithoutExtension(fullPath);

		var resTable = TableManager.GetResources(
			               (TableResources obj) => 
		               {
						// A suffix match lets a dir row without the 'Assets/' prefix still match
						// the full path.
						return groupPath.EndsWith(obj.dir, StringComparison.OrdinalIgnoreCase);
					}
		               );
        SingletonPersistent<BundleManager>.Instance.LoadAsync<TextAsset>(
	        filename, 
	        resTable.group + ".bdl", 
	        resTable.group,
	        (TextAsset asset) => {
				        onLoaded(asset.text);
			        });
	}
	#endregion


	#region load common tables

	public static void LoadCommonTableData(Action onLoaded = null, string ABTestSuffix = "")
	{
        // Load common data configErrorCode
		string group = "data_common";
        // The common tables always come from the fixed group 'data_common', loaded as one whole
        // bundle.
        SingletonPersistent<BundleManager>.Instance.LoadBundleAsync(
	        group + ".bdl", 
	        group,
	        (AssetBundle bundle) => {
		        TableManager.LoadTables(bundle, ABTestSuffix);
		        
		        if(onLoaded != null) {
			        onLoaded();
		        }
	        });
	}

	#endregion

	#region Load FoodPrefabs...
		
    public static void LoadFoodPrefabs(string mapPath, List<FoodIcon> prefabs, System.Action<List<GameObject>> onLoaded) 
	{
		string extract = "Assets/Games/Res/{0}/Prefabs";
		string fullPath = string.Format(extract, mapPath);

        // This list is filled inside the bundle callback and handed over only once all icons are
        // processed.
        List<GameObject> objs = new List<GameObject>();

		string groupPath = fullPath;
		var resTable = TableManager.GetResources(
						(TableResources item) => 
						{
							return groupPath.EndsWith(item.dir, StringComparison.OrdinalIgnoreCase);
						}
					);
        // 加载ab包
        SingletonPersistent<BundleManager>.Instance.LoadAllAsync<GameObject>(resTable.group + ".bdl", resTable.group, (Dictionary<string, GameObject> assets) =>
        {
            // Every GameObject in the bundle arrives at once, keyed by asset name, and each icon
            // is matched by its file name without extension. Empty or unmatched icons are logged
            // and skipped, so the list can be shorter than prefabs and its indexes need not line
            // up with them.
            for (int i = 0; i < prefabs.Count; ++i)
            {
                if (string.IsNullOrEmpty(prefabs[i].icon))
                {
                    Debug.LogErrorFormat("Error: Invalid food icon name. partId = {0}", prefabs[i].partId);
                    continue;
                }

                string name = Path.GetFileNameWithoutExtension(prefabs[i].icon);
                if (!assets.ContainsKey(name)) {
                    Debug.LogErrorFormat("Error: NOT found. food icon = {0}", prefabs[i].icon);
                    continue;
                }

                var go = GameObject.Instantiate(assets[name]);
                objs.Add(go);
            }
            onLoaded(objs);
        });
	}

	#endregion

	public static void LoadCharacter(string assetPath, Action<RoleRenderer> onLoaded) {
		string extract = "Assets/Games/Res/Character/{0}.prefab";
		string fullPath = string.Format(extract, assetPath);
		LoadAsyncWithAssetPath<GameObject>(fullPath, (GameObject prefab) => {
			RoleRenderer result = null;
			GameObject go = GameObject.Instantiate(prefab) as GameObject;
			result = go.GetComponent<RoleRenderer>();
			// Records the name the caller passed, not the full path, on the RoleRenderer.
			result.AssetPath = assetPath;
			onLoaded(result);
		});
	}	

	public static void LoadLevelUI(string prefabName, Action<GameObject> onLoaded) {
		string extract = "Assets/Games/Res/UI/Level/Prefabs/{0}.prefab";
		string fullPath = string.Format(extract, prefabName);
		LoadAsyncWithAssetPath<GameObject>(fullPath, (GameObject prefab) => {
			GameObject go = GameObject.Instantiate(prefab);
			onLoaded(go);
		});
	}

    public static void LoadUI(string prefabName, Action<GameObject> onLoaded)
    {
        string extract = "Assets/Games/Res/UI/{0}.prefab";
        string fullPath = string.Format(extract, prefabName);
        LoadAsyncWithAssetPath<GameObject>(fullPath, (GameObject prefab) =>
        {
            GameObject go = GameObject.Instantiate(prefab);
            onLoaded(go);
        });
    }

	public static void LoadLevelObject(string assetPath, Action<GameObject> onLoaded) {
		string extract = "Assets/Games/Res/Map/{0}.prefab";
		string fullPath = string.Format(extract, assetPath);
		LoadAsyncWithAssetPath<GameObject>(fullPath, (GameObject prefab) => {
			GameObject go = GameObject.Instantiate(prefab);
			onLoaded(go);
		});
	}

	public static void LoadAvatarClothes (TableAvatarClothes table, Action<TextAsset, Texture2D> onLoaded) {
		string groupPath = "Games/Res/Character/actress";
		var resTable = TableManager.GetResources(
			               (TableResources item) => 
		               {
						return groupPath == item.dir;
					}
		               );
		// Two loads from the same bundle run in sequence: first the '<assetName>.atlas' text, then
		// the texture named assetName. The callback receives both together.
		string atlasPath = string.Format("{0}.atlas", table.assetName);
        SingletonPersistent<BundleManager>.Instance.LoadAsync<TextAsset>(
	        atlasPath, 
	        resTable.group + ".bdl", 
	        resTable.group,
	        (TextAsset atlasText) =>
	        {
		        SingletonPersistent<BundleManager>.Instance.LoadAsync<Texture2D>(
			        table.assetName, 
			        resTable.group + ".bdl", 
			        resTable.group,
			        (Texture2D texture) =>
			        {
				        onLoaded(atlasText, texture);		
			        }
		        );
	        });
	}

	public static void LoadAvatarGraphic(Action<GameObject> onLoaded) {
		string extract = "Assets/Games/Res/Character/actress/WaitressGraphic.prefab";
		string fullPath = extract;
		LoadAsyncWithAssetPath<GameObject>(fullPath, (GameObject prefab) => {
			GameObject go = GameObject.Instantiate(prefab);
			onLoaded(go);
		});
	}

	public static void LoadVipAvatarGraphic(Action<GameObject> onLoaded) {
		string extract = "Assets/Games/Res/Character/vip_idle/VipGraphic.prefab";
		string fullPath = extract;
		LoadAsyncWithAssetPath<GameObject>(fullPath, (GameObject prefab) => {
			GameObject go = GameObject.Instantiate(prefab);
			onLoaded(go);
		});
	}

	public static void LoadStoryAvatar(string assetPath, Action<GameObject> onLoaded) {
		string extract = "Assets/Games/Res/Character/{0}.prefab";
		string fullPath = string.Format(extract, assetPath);
		LoadAsyncWithAssetPath<GameObject>(fullPath, (GameObject prefab) => {
			GameObject go = GameObject.Instantiate(prefab);
			onLoaded(go);
		});
	}

    public static void LoadAudio(TableAudio table, Action<AudioClip> onLoaded, bool isAsync = true) {
        // Both branches answer through the callback. The second loads the whole bundle first and
        // then pulls the clip from it with LoadAsset.
        if (isAsync)
        {
            SingletonPersistent<BundleManager>.Instance.LoadAsync<AudioClip>(
                table.name, 
                table.group + ".bdl", 
                table.group, 
                (AudioClip asset) =>
                {
                    onLoaded(asset);
                }
            );
        }
        else
        {
            SingletonPersistent<BundleManager>.Instance.LoadBundleAsync(
                table.group + ".bdl", 
                table.group, 
                (AssetBundle bundle) =>
                {
                    AudioClip asset = bundle.LoadAsset<AudioClip>(table.name);
                    onLoaded(asset);
                }
            );
        }
	}

	public static void LoadUICommonResource(Action onLoaded)
	{
		// The loaded objects are ignored; the callback only signals that the bundle's assets have
		// arrived.
		SingletonPersistent<BundleManager>.Instance.LoadAllAsync("ui_common_atlas.bdl",
			"ui_common_atlas",
			(UnityEngine.Object[] obj) =>
			{
				onLoaded();
			});
	}

	public static void LoadCommonAtlas(Action<SpriteAtlas> onLoaded)
	{
		// An atlas already held by GameManager is returned at once without touching any bundles.
		if(SingletonPersistent<GameManager>.Instance.CommonAtlas != null) {
			onLoaded(SingletonPersistent<GameManager>.Instance.CommonAtlas);
			return;
		}

		SingletonPersistent<BundleManager>.Instance.LoadAsync<SpriteAtlas>(
            "ATLAS_UI_COMMON",
            "ui_common_atlas.bdl",
            "ui_common_atlas",
			(SpriteAtlas asset) =>
			{
				onLoaded(asset);
			});
	}

	public static void LoadAtlas(string name, string group, Action<SpriteAtlas> onLoaded)
	{
		var resTable = TableManager.GetResources(
			               (TableResources item) => 
		               {
						// Here the row is matched on its group, and a missing row answers the
						// caller with null.
						return item.group == group;
					}
		               );
		if(resTable == null) {
			onLoaded(null);
			return;
		}
		SingletonPersistent<BundleManager>.Instance.LoadAsync<SpriteAtlas>(
			name,
			resTable.group + ".bdl",
			resTable.group,
			(SpriteAtlas asset) =>
			{
				onLoaded(asset);
			});
	}

	/// <summary>
	/// Most path loaders share this method. For example,
	/// 'Assets/Games/Res/UI/Level/Prefabs/Shop.prefab' yields filename 'Shop' and groupPath
	/// 'Assets/Games/Res/UI/Level/Prefabs'. A row whose dir is a suffix of that path, ignoring
	/// case, supplies the group.
	/// </summary>
	public static void LoadAsyncWithAssetPath<T>(string assetPath, Action<T> onLoaded) where T : UnityEngine.Object {
		string filename = Path.GetFileNameWithoutExtension(assetPath);
		string groupPath = Path.GetDirectoryName(assetPath);
		var resTable = TableManager.GetResources(
			               (TableResources item) => 
		               {
						return groupPath.EndsWith(item.dir, StringComparison.OrdinalIgnoreCase);
					}
		               );
		// When no row matches, only an error is logged. onLoaded is never called, so a caller
		// waiting on it gets no answer.
		if(resTable == null) {
			Debug.LogErrorFormat("Error: Resource table NOT found. assetPath = {0}, groupPath = {1}", assetPath, groupPath);
			return;
		}
		SingletonPersistent<BundleManager>.Instance.LoadAsync<T>(
            filename, 
            resTable.group + ".bdl", 
            resTable.group,
            (T asset) =>
            {
                onLoaded(asset);
            }
        );
	}

    public static void LoadMapTableDataInOSX(int mapId, Action<MapTableManager> onLoaded, string ABTestSuffix = "")
    {
        TableMap mapTable = TableManager.GetMapByID(mapId);
        var tables = MapTableManager.GetTableList();
        Dictionary<string, string> urls = new Dictionary<string, string>();
        for (int i = 0; i < tables.Count; ++i)
        {
            // Maps each table name to a relative JSON path; for example, mapId 2 and table 'Items'
            // give 'a_data/map2/Items.json'. Table names must be distinct because Dictionary.Add
            // throws on a repeat.
            string url = string.Format("a_data/map{0}/{1}.json", mapId, tables[i]);
            urls.Add(tables[i], url);
        }

        // The loader needs a GameObject to live on. That object is destroyed after the tables are
        // parsed and the callback has run.
        var obj = new UnityEngine.GameObject("MapDataLoader");
        var loader = obj.AddComponent<StreamingAssetLoader>();
        loader.LoadText(urls, (Dictionary<string, string> tableDatas) => {
            MapTableManager table = MapTableManager.LoadTables(tableDatas, ABTestSuffix);
            if (onLoaded != null) {
                onLoaded(table);
            }
            GameObject.Destroy(obj);
        });
    }

    public static void LoadCommonTableDataInOSX(Action onLoaded, string ABTestSuffix = "")
    {
        var tables = TableManager.GetTableList();
        Dictionary<string, string> urls = new Dictionary<string, string>();
        for(int i = 0; i < tables.Count; ++i)
        {
            // Uses the same scheme as the per-map variant, under 'a_data/common/'.
            string url = string.Format("a_data/common/{0}.json", tables[i]);
            urls.Add(tables[i], url);
        }

        var obj = new UnityEngine.GameObject("CommonDataLoader");
        var loader = obj.AddComponent<StreamingAssetLoader>();
        loader.LoadText(urls, (Dictionary<string, string> tableDatas) => {
            TableManager.LoadTables(tableDatas, ABTestSuffix);
            if (onLoaded != null) {
                onLoaded();
            }
            GameObject.Destroy(obj);
        });

    }
}
