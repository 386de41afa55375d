/*
 * Keeps a long dt and an int num behind setters that raise the inherited dirty flag; the dirty
 * accessors map onto that single flag, and merge and reset pass to StorageItem.
 */
using System;
using UnityEngine;

[Serializable]
public class StorageVipCustomer : StorageItem
{
	public long _dt;
	public int _num;

	//========================================================================
	public long dt {
		get{ 
			return _dt; 
		}
		set {
			// Any assignment marks the record dirty, whether or not the value changed.
			this.IsDirty = true;
			_dt = value; 
		}
	}

	public int num {
		get{ 
			return _num; 
		}
		set {
			this.IsDirty = true;
			_num = value; 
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
			// Sets only this record's auto-dirty flag, since it holds no children.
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
