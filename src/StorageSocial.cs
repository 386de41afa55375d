/*
 * Stores an int fcount and two long values, sentEnergyTime and askEnergyTime, behind setters that
 * raise the inherited dirty flag. The dirty accessors use only that flag, and the merge and reset
 * calls go straight to the base class.
 */
using System;
using UnityEngine;

[Serializable]
public class StorageSocial : StorageItem
{
	public int _fcount;
	public long _sentEnergyTime;
	public long _askEnergyTime;

	//========================================================================
	public int fcount {
		get{ 
			return _fcount; 
		}
		set {
			this.IsDirty = true;
			_fcount = value; 
		}
	}

	public long sentEnergyTime {
		get{ 
			return _sentEnergyTime; 
		}
		set {
			// All three setters share one flag, so changing any value marks the whole record
			// dirty.
			this.IsDirty = true;
			_sentEnergyTime = value; 
		}
	}

	public long askEnergyTime {
		get{ 
			return _askEnergyTime; 
		}
		set {
			this.IsDirty = true;
			_askEnergyTime = value; 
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
			// Sets only this record's auto-dirty flag, since nothing nested needs it.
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
