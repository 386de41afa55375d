/*
 * Holds a long uploadTime and a list of long values, updatingPath, behind setters that raise the
 * inherited dirty flag. IsDirty and IsAutoDirty use that flag alone, and merge and reset pass to
 * StorageItem.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class StorageUpgrade : StorageItem
{
	public long _uploadTime;
	public List<long> _updatingPath = new List<long>();

	//========================================================================
	public long uploadTime {
		get{ 
			return _uploadTime; 
		}
		set {
			this.IsDirty = true;
			_uploadTime = value; 
		}
	}

	public List<long> updatingPath {
		get{ 
			return _updatingPath; 
		}
		set {
			// Replacing the list marks the record dirty; changing it in place through the getter
			// does not.
			this.IsDirty = true;
			_updatingPath = value; 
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
