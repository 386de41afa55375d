/*
 * Holds one saved record of three long and three int values, each behind a property whose setter
 * raises the dirty flag inherited from StorageItem before it stores the value. IsDirty and
 * IsAutoDirty read and write only that flag. MergeDirty and CacheAndResetDirty hand straight to
 * the base class, because the record holds no nested records to visit.
 */
using System;
using UnityEngine;

[Serializable]
public class StorageGift : StorageItem
{
	public long _recDt;
	public int _recC;
	public long _sdDt;
	public int _sdC;
	public long _iDt;
	public int _iC;

	//========================================================================
	public long recDt {
		get{ 
			return _recDt; 
		}
		// Assigning marks the record dirty even when the new value equals the old one, because no
		// comparison is made.
		set {
			this.IsDirty = true;
			_recDt = value; 
		}
	}

	public int recC {
		get{ 
			return _recC; 
		}
		set {
			this.IsDirty = true;
			_recC = value; 
		}
	}

	public long sdDt {
		get{ 
			return _sdDt; 
		}
		set {
			this.IsDirty = true;
			_sdDt = value; 
		}
	}

	public int sdC {
		get{ 
			return _sdC; 
		}
		set {
			this.IsDirty = true;
			_sdC = value; 
		}
	}

	public long iDt {
		get{ 
			return _iDt; 
		}
		set {
			this.IsDirty = true;
			_iDt = value; 
		}
	}

	public int iC {
		get{ 
			return _iC; 
		}
		set {
			this.IsDirty = true;
			_iC = value; 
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
