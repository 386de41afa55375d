/*
 * Holds every saved map plus a lastLv value, and finds or creates maps by mapId. The proxy counts
 * as dirty when its shared flag is set, any map is dirty, or lastLv's own flag is set. The
 * auto-dirty setter, MergeDirty and CacheAndResetDirty pass down to each map. ToJsonLite hands
 * each dirty map a key ending in its array index, so the map writes its own dotted entries.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class StorageMapProxy : StorageItem
{
	public StorageMap[] _maps = new StorageMap[]{};
	public int _lastLv;
	protected StorageDirtyFlag lastLvflag = new StorageDirtyFlag();

	//========================================================================
	public StorageMap[] maps {
		get{ 
			return _maps; 
		}
		set {
			this.IsDirty = true;
			_maps = value; 
		}
	}

	public int lastLv {
		get{ 
			return _lastLv; 
		}
		set {
			// Only lastLvflag is raised here, and ToJsonLite writes _lastLv from that flag alone.
			this.lastLvflag.isDirty = true;
			_lastLv = value; 
		}
	}

	//========================================================================
	public StorageMap GetStorageMap(int mapId, bool create = false)
	{
		// Returns the first map with a matching id, or null for a missing map when create is
		// false. Example: with maps 1 and 2, GetStorageMap(3, true) appends a map with id 3 and
		// returns it, raising both that map's mapId flag and the proxy's shared flag.
		StorageMap map = Array.Find(this._maps, item => item.mapId == mapId);
		if (map == null && create){
			map = new StorageMap() { mapId = mapId };
			List<StorageMap> list = new List<StorageMap>(this._maps);
			list.Add(map);
			this.maps = list.ToArray();
		}
		return map;
	}


	//========================================================================
	public override bool IsDirty{
		get{ 
			if (this.flag.isDirty){
				return true;				
			}
				if (this.maps != null){
					for (int i=0;i<this.maps.Length;++i){
						if (this.maps[i].IsDirty){
							return true;							
						}
					}
				}
			if (this.lastLvflag.isDirty){
				return true;				
			}
			return false;
		}
	
		set {
			this.flag.isDirty = value;
		}
	}

	public override bool IsAutoDirty{
		get{ 
			if (this.flag.isAutoDirty){
				return true;				
			}
				if (this.maps != null){
					for (int i=0;i<this.maps.Length;++i){
						if (this.maps[i].IsAutoDirty){
							return true;							
						}
					}
				}
			if (this.lastLvflag.isAutoDirty){
				return true;				
			}
			return false;
		}
	
		set {
			this.flag.isAutoDirty = value;
				if (this.maps != null){
					for (int i=0;i<this.maps.Length;++i){
						this.maps[i].IsAutoDirty = value;
					}
				}
			this.lastLvflag.isAutoDirty = value;
		}
	}
	//--------------------------------------------------
	//--------------------------------------------------
	public override void MergeDirty() 
	{		
		base.MergeDirty();
			if (this.maps != null){
				for (int i=0;i<this.maps.Length;++i){
					this.maps[i].MergeDirty();
				}
			}
		this.lastLvflag.Merge();
		
	}

	//--------------------------------------------------
	public override void CacheAndResetDirty() 
	{
		base.CacheAndResetDirty();
			if (this.maps != null){
				for (int i=0;i<this.maps.Length;++i){
					this.maps[i].CacheAndResetDirty();
				}
			}
		this.lastLvflag.CacheAndReset();
	}

		public void ToJsonLite(string key, Dictionary<string, object> items)
		{

				if (this.maps != null && this.maps.Length >0){
					for (int i = 0; i < this.maps.Length; ++i) {
						if (this.maps[i].IsDirty) {
							// Example: key "p" and a dirty map at index 1 pass "p._maps.1", so
							// that map's dirty level 2 lands under "p._maps.1._levs.2".
							this.maps[i].ToJsonLite(string.Format("{0}.{1}.{2}",key,"_maps",i), items);
						}
					}
				}
				else{
					items.Add(string.Format("{0}.{1}",key,"_maps"), "[]");
				}
				if (this.lastLvflag.isDirty){
					items.Add(string.Format("{0}.{1}",key,"_lastLv"), this.lastLv);
				}

		}
}
