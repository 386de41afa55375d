/*
 * Holds an array of promotion items, a list of strings called cur and a long lt. IsDirty and
 * IsAutoDirty combine the shared flag with each item's state. The auto-dirty setter, MergeDirty
 * and CacheAndResetDirty also walk the items, while cur and lt are covered only by the shared
 * flag.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class StoragePromotion : StorageItem
{
	public StoragePromotionItem[] _promotions = new StoragePromotionItem[]{};
	public List<string> _cur = new List<string>();
	public long _lt;

	//========================================================================
	public StoragePromotionItem[] promotions {
		get{ 
			return _promotions; 
		}
		set {
			this.IsDirty = true;
			_promotions = value; 
		}
	}

	public List<string> cur {
		get{ 
			return _cur; 
		}
		set {
			// Replacing cur raises the flag; editing the returned list in place does not.
			this.IsDirty = true;
			_cur = value; 
		}
	}

	public long lt {
		get{ 
			return _lt; 
		}
		set {
			this.IsDirty = true;
			_lt = value; 
		}
	}


	//========================================================================
	public override bool IsDirty{
		get{ 
			if (this.flag.isDirty){
				return true;				
			}
				// A null array is skipped rather than read, so the record then counts as clean
				// unless the shared flag is set.
				if (this.promotions != null){
					for (int i=0;i<this.promotions.Length;++i){
						if (this.promotions[i].IsDirty){
							return true;							
						}
					}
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
				if (this.promotions != null){
					for (int i=0;i<this.promotions.Length;++i){
						if (this.promotions[i].IsAutoDirty){
							return true;							
						}
					}
				}
			return false;
		}
	
		set {
			// Sets the shared flag and then every item's flag to the same value.
			this.flag.isAutoDirty = value;
				if (this.promotions != null){
					for (int i=0;i<this.promotions.Length;++i){
						this.promotions[i].IsAutoDirty = value;
					}
				}
		}
	}
	//--------------------------------------------------
	//--------------------------------------------------
	public override void MergeDirty() 
	{		
		base.MergeDirty();
			if (this.promotions != null){
				for (int i=0;i<this.promotions.Length;++i){
					this.promotions[i].MergeDirty();
				}
			}
		
	}

	//--------------------------------------------------
	public override void CacheAndResetDirty() 
	{
		base.CacheAndResetDirty();
			if (this.promotions != null){
				for (int i=0;i<this.promotions.Length;++i){
					this.promotions[i].CacheAndResetDirty();
				}
			}
	}
}
