/*
 * Stores one map's saved progress: level entries, content and food entries looked up by id, an
 * owned value and a list of new ids. Unlike the simpler records, mapId and owned each have their
 * own dirty flag, so changing them leaves the shared flag alone. IsDirty and IsAutoDirty fold in
 * those two flags and every child entry, and MergeDirty and CacheAndResetDirty walk the same set.
 * ToJsonLite writes only the dirty parts, under dotted keys, for StorageMapProxy to collect.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class StorageMap : StorageItem
{
	public int _mapId;
	/// <summary>
	/// Tracks mapId on its own: the mapId setter raises this flag rather than the shared one, and
	/// ToJsonLite writes _mapId only while this flag is set.
	/// </summary>
	protected StorageDirtyFlag mapIdflag = new StorageDirtyFlag();
	public StorageLevel[] _levs = new StorageLevel[]{};
	public StorageContent[] _contents = new StorageContent[]{};
	public StorageFood[] _foods = new StorageFood[]{};
	public int _owned;
	protected StorageDirtyFlag ownedflag = new StorageDirtyFlag();
	public List<int> _newId = new List<int>();

	//========================================================================
	public int mapId {
		get{ 
			return _mapId; 
		}
		set {
			this.mapIdflag.isDirty = true;
			_mapId = value; 
		}
	}

	public StorageLevel[] levs {
		get{ 
			return _levs; 
		}
		set {
			// Replacing the array raises the map's shared flag, so IsDirty turns true even when no
			// entry inside it is dirty.
			this.IsDirty = true;
			_levs = value; 
		}
	}

	public StorageContent[] contents {
		get{ 
			return _contents; 
		}
		set {
			this.IsDirty = true;
			_contents = value; 
		}
	}

	public StorageFood[] foods {
		get{ 
			return _foods; 
		}
		set {
			this.IsDirty = true;
			_foods = value; 
		}
	}

	public int owned {
		get{ 
			return _owned; 
		}
		set {
			this.ownedflag.isDirty = true;
			_owned = value; 
		}
	}

	public List<int> newId {
		get{ 
			return _newId; 
		}
		set {
			this.IsDirty = true;
			_newId = value; 
		}
	}

	//========================================================================
	public StorageLevel GetLevel(int id)
	{
		return Array.Find(this._levs, item => item.id == id);
	}

	public void AddLevel(StorageLevel level)
	{
		// The array is copied into a list, the level is appended, and the result is assigned back
		// through levs so the shared flag is raised. Nothing stops a second entry with the same
		// id, and GetLevel then returns the earlier one.
		List<StorageLevel> list = new List<StorageLevel>(this._levs);
		list.Add(level);
		this.levs = list.ToArray();
	}

	// The highest level passed (with a star). With includeNext, the level after it: the newest one
	// the player may play, or the map's first level while none is passed.
	public int GetNewestLevel(bool includeNext = true)
	{
		// Example: entries 3 (star 2), 4 (star 1) and 5 (star 0) give newest 4. With includeNext
		// and a table holding level 5 the result is 5; otherwise it is 4.
		int newest = 0;
		for (int i=0;i<this._levs.Length;++i){
			if (this._levs[i].star > 0 && this._levs[i].id > newest){
				newest = this._levs[i].id;
			}
		}
		MapTableManager man = Singleton<MainDataManager>.Instance.GetMapTableManByMapId(this._mapId);
		// With no table for this map, the next level cannot be checked, so even with includeNext
		// the method returns the passed level, or 0 if none is passed.
		if (!includeNext || man == null){
			return newest;
		}
		if (newest == 0){
			TableLevel first = man.GetLevelByIndex(0);
			return first != null ? first.id : 0;
		}
		// Only id newest + 1 is probed, so the next level is found only when the table's ids run
		// consecutively.
		return man.GetLevelByID(newest + 1) != null ? newest + 1 : newest;
	}

	public int GetTotalStar()
	{
		// Entries with star 0 add nothing; for example, stars 2, 1 and 0 total 3.
		int star = 0;
		for (int i=0;i<this._levs.Length;++i){
			star += this._levs[i].star;
		}
		return star;
	}

	// A cooker or food never upgraded is at level 1.
	public int GetContentLevel(int id)
	{
		StorageContent content = Array.Find(this._contents, item => item.id == id);
		return content != null ? content.lv : 1;
	}

	public void SetContentLevel(int id, int level)
	{
		// When no entry exists, a new one is appended through the contents setter, which raises
		// the map's shared flag, and lv is then set on it. For example, SetContentLevel(7, 3) on
		// an empty map leaves one entry with id 7 and lv 3.
		StorageContent content = Array.Find(this._contents, item => item.id == id);
		if (content == null){
			content = new StorageContent() { id = id };
			List<StorageContent> list = new List<StorageContent>(this._contents);
			list.Add(content);
			this.contents = list.ToArray();
		}
		content.lv = level;
	}

	public int GetFoodLevel(int id)
	{
		StorageFood food = Array.Find(this._foods, item => item.id == id);
		return food != null ? food.lv : 1;
	}

	public void SetFoodLevel(int id, int level)
	{
		StorageFood food = Array.Find(this._foods, item => item.id == id);
		if (food == null){
			food = new StorageFood() { id = id };
			List<StorageFood> list = new List<StorageFood>(this._foods);
			list.Add(food);
			this.foods = list.ToArray();
		}
		food.lv = level;
	}

	public int GetCurrentTotalCookUpgradeLevel()
	{
		// Only stored entries are summed: an id that was never set counts as 1 in GetContentLevel
		// but adds nothing here, so entries at lv 2 and 3 total 5.
		int total = 0;
		for (int i=0;i<this._contents.Length;++i){
			total += this._contents[i].lv;
		}
		return total;
	}

	public int GetCurrentTotalFoodUpgradeLevel()
	{
		int total = 0;
		for (int i=0;i<this._foods.Length;++i){
			total += this._foods[i].lv;
		}
		return total;
	}


	//========================================================================
	public override bool IsDirty{
		get{ 
			// The checks stop at the first dirty source, in this order: shared flag, mapId flag,
			// levels, contents, foods, owned flag.
			if (this.flag.isDirty){
				return true;				
			}
			if (this.mapIdflag.isDirty){
				return true;				
			}
				if (this.levs != null){
					for (int i=0;i<this.levs.Length;++i){
						if (this.levs[i].IsDirty){
							return true;							
						}
					}
					
				}
				if (this.contents != null){
					for (int i=0;i<this.contents.Length;++i){
						if (this.contents[i].IsDirty){
							return true;							
						}
					}
					
				}
				if (this.foods != null){
					for (int i=0;i<this.foods.Length;++i){
						if (this.foods[i].IsDirty){
							return true;							
						}
					}
					
				}
			if (this.ownedflag.isDirty){
				return true;				
			}
			return false;
		}
	
		set {
			// Only the shared flag is set; the mapId, owned and child flags keep their state, so
			// assigning false can still leave the getter returning true.
			this.flag.isDirty = value;
		}
	}

	public override bool IsAutoDirty{
		get{ 
			if (this.flag.isAutoDirty){
				return true;				
			}
			if (this.mapIdflag.isAutoDirty){
				return true;				
			}
				if (this.levs != null){
					for (int i=0;i<this.levs.Length;++i){
						if (this.levs[i].IsAutoDirty){
							return true;							
						}
					}
					
				}
				if (this.contents != null){
					for (int i=0;i<this.contents.Length;++i){
						if (this.contents[i].IsAutoDirty){
							return true;							
						}
					}
					
				}
				if (this.foods != null){
					for (int i=0;i<this.foods.Length;++i){
						if (this.foods[i].IsAutoDirty){
							return true;							
						}
					}
					
				}
			if (this.ownedflag.isAutoDirty){
				return true;				
			}
			return false;
		}
	
		set {
			// Unlike the IsDirty setter, this one pushes the value down to the mapId and owned
			// flags and to every child entry.
			this.flag.isAutoDirty = value;
			this.mapIdflag.isAutoDirty = value;
				if (this.levs != null){
					for (int i=0;i<this.levs.Length;++i){
						this.levs[i].IsAutoDirty = value;
					}
				}
				if (this.contents != null){
					for (int i=0;i<this.contents.Length;++i){
						this.contents[i].IsAutoDirty = value;
					}
				}
				if (this.foods != null){
					for (int i=0;i<this.foods.Length;++i){
						this.foods[i].IsAutoDirty = value;
					}
				}
			this.ownedflag.isAutoDirty = value;
		}
	}
	//--------------------------------------------------
	//--------------------------------------------------
	public override void MergeDirty() 
	{		
		base.MergeDirty();
		this.mapIdflag.Merge();
			if (this.levs != null){
				for (int i=0;i<this.levs.Length;++i){
					this.levs[i].MergeDirty();
				}
			}
			if (this.contents != null){
				for (int i=0;i<this.contents.Length;++i){
					this.contents[i].MergeDirty();
				}
			}
			if (this.foods != null){
				for (int i=0;i<this.foods.Length;++i){
					this.foods[i].MergeDirty();
				}
			}
		this.ownedflag.Merge();
		
	}

	//--------------------------------------------------
	public override void CacheAndResetDirty() 
	{
		base.CacheAndResetDirty();
		this.mapIdflag.CacheAndReset();
			if (this.levs != null){
				for (int i=0;i<this.levs.Length;++i){
					this.levs[i].CacheAndResetDirty();
				}
			}
			if (this.contents != null){
				for (int i=0;i<this.contents.Length;++i){
					this.contents[i].CacheAndResetDirty();
				}
			}
			if (this.foods != null){
				for (int i=0;i<this.foods.Length;++i){
					this.foods[i].CacheAndResetDirty();
				}
			}
		this.ownedflag.CacheAndReset();
	}

		public void ToJsonLite(string key, Dictionary<string, object> items)
		{

				// Keys are the caller's key plus a dotted field name, and Dictionary.Add throws if
				// items already holds one, so items must not yet contain any key this map writes.
				if (this.mapIdflag.isDirty){
					items.Add(string.Format("{0}.{1}",key,"_mapId"), this.mapId);
				}
				if (this.levs != null && this.levs.Length >0){
					for (int i = 0; i < this.levs.Length; ++i) {
						if (this.levs[i].IsDirty) {
							// Example: with key "m", a dirty level at index 2 adds "m._levs.2"
							// holding JsonUtility's JSON of that entry.
							items.Add(string.Format("{0}.{1}.{2}",key,"_levs",i), JsonUtility.ToJson(this.levs[i]));
						}
					}
				}
				else{
					// An empty or null array adds "[]" under "m._levs" on every call, whether or
					// not anything changed.
					items.Add(string.Format("{0}.{1}",key,"_levs"), "[]");
				}
				if (this.contents != null && this.contents.Length >0){
					for (int i = 0; i < this.contents.Length; ++i) {
						if (this.contents[i].IsDirty) {
							items.Add(string.Format("{0}.{1}.{2}",key,"_contents",i), JsonUtility.ToJson(this.contents[i]));
						}
					}
				}
				else{
					items.Add(string.Format("{0}.{1}",key,"_contents"), "[]");
				}
				if (this.foods != null && this.foods.Length >0){
					for (int i = 0; i < this.foods.Length; ++i) {
						if (this.foods[i].IsDirty) {
							items.Add(string.Format("{0}.{1}.{2}",key,"_foods",i), JsonUtility.ToJson(this.foods[i]));
						}
					}
				}
				else{
					items.Add(string.Format("{0}.{1}",key,"_foods"), "[]");
				}
				if (this.ownedflag.isDirty){
					items.Add(string.Format("{0}.{1}",key,"_owned"), this.owned);
				}

		}
}
