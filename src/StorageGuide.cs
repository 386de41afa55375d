/*
 * Stores a saved list of int steps behind a property, uses the single inherited dirty flag for
 * IsDirty and IsAutoDirty, and passes merge and reset to the base class.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class StorageGuide : StorageItem
{
	public List<int> _steps = new List<int>();

	//========================================================================
	public List<int> steps {
		get{ 
			return _steps; 
		}
		set {
			// Only replacing the list runs this setter; adding to or removing from the returned
			// list in place leaves IsDirty unchanged.
			this.IsDirty = true;
			_steps = value; 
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
