using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class StorageMap : StorageItem
{
	public int _mapId;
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
	public override bool IsDirty{
		get{ 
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

				if (this.mapIdflag.isDirty){
					items.Add(string.Format("{0}.{1}",key,"_mapId"), this.mapId);
				}
				if (this.levs != null && this.levs.Length >0){
					for (int i = 0; i < this.levs.Length; ++i) {
						if (this.levs[i].IsDirty) {
							items.Add(string.Format("{0}.{1}.{2}",key,"_levs",i), JsonUtility.ToJson(this.levs[i]));
						}
					}
				}
				else{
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
