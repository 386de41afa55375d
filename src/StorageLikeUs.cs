/*
 * Keeps one saved int, liked, behind a setter that raises the inherited dirty flag; IsDirty and
 * IsAutoDirty read and write only that flag, and the merge and reset calls go to the base class.
 */
using System;
using UnityEngine;

[Serializable]
public class StorageLikeUs : StorageItem
{
	public int _liked;

	//========================================================================
	public int liked {
		get{ 
			return _liked; 
		}
		set {
			// Any assignment, even of the current value, marks the record dirty.
			this.IsDirty = true;
			_liked = value; 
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
