/*
 * Holds one promotion entry of a string, two ints and a long, each setter raising the inherited
 * dirty flag. StoragePromotion keeps these entries in an array and reads their IsDirty and
 * IsAutoDirty when judging its own state.
 */
using System;
using UnityEngine;

[Serializable]
public class StoragePromotionItem : StorageItem
{
	public string _n;
	public int _i;
	public long _t;
	public int _c;

	//========================================================================
	public string n {
		get{ 
			return _n; 
		}
		set {
			// Assigning any value, including null for n, marks the entry dirty, which also makes a
			// StoragePromotion holding it report dirty.
			this.IsDirty = true;
			_n = value; 
		}
	}

	public int i {
		get{ 
			return _i; 
		}
		set {
			this.IsDirty = true;
			_i = value; 
		}
	}

	public long t {
		get{ 
			return _t; 
		}
		set {
			this.IsDirty = true;
			_t = value; 
		}
	}

	public int c {
		get{ 
			return _c; 
		}
		set {
			this.IsDirty = true;
			_c = value; 
		}
	}


	//========================================================================
	public override bool IsDirty{
		get{ 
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
