/*
 * Holds one saved int pair, k and v, whose setters raise the inherited dirty flag; the dirty
 * accessors use that flag alone, and the merge and reset calls defer to StorageItem.
 */
using System;
using UnityEngine;

[Serializable]
public class StorageKV : StorageItem
{
	public int _k;
	public int _v;

	//========================================================================
	public int k {
		get{ 
			return _k; 
		}
		set {
			this.IsDirty = true;
			_k = value; 
		}
	}

	public int v {
		get{ 
			return _v; 
		}
		set {
			this.IsDirty = true;
			_v = value; 
		}
	}


	//========================================================================
	public override bool IsDirty{
		get{ 
			// This is the same as returning flag.isDirty directly, since the record has no
			// children whose state could make it dirty.
			if (this.flag.isDirty){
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
			return false;
		}
	
		set {
			this.flag.isAutoDirty = value;
		}
	}
	//--------------------------------------------------
	//--------------------------------------------------
	public override void MergeDirty() 
	{		
		base.MergeDirty();
		
	}

	//--------------------------------------------------
	public override void CacheAndResetDirty() 
	{
		base.CacheAndResetDirty();
	}
}
