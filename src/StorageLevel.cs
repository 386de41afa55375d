/*
 * Holds one saved level entry of five ints, with setters that raise the inherited dirty flag.
 * StorageMap keeps these entries in its levs array and finds them by id. It sums star for a total,
 * treats a star above zero as passed, and writes a dirty entry as a whole JSON object through
 * JsonUtility.
 */
using System;
using UnityEngine;

[Serializable]
public class StorageLevel : StorageItem
{
	public int _id;
	public int _scores;
	public int _times;
	public int _gift;
	public int _star;

	//========================================================================
	public int id {
		get{ 
			return _id; 
		}
		set {
			// Changing id after the entry is in a map changes which GetLevel and GetNewestLevel
			// results it affects, since both match on this value.
			this.IsDirty = true;
			_id = value; 
		}
	}

	public int scores {
		get{ 
			return _scores; 
		}
		set {
			this.IsDirty = true;
			_scores = value; 
		}
	}

	public int times {
		get{ 
			return _times; 
		}
		set {
			this.IsDirty = true;
			_times = value; 
		}
	}

	public int gift {
		get{ 
			return _gift; 
		}
		set {
			this.IsDirty = true;
			_gift = value; 
		}
	}

	public int star {
		get{ 
			return _star; 
		}
		set {
			this.IsDirty = true;
			_star = value; 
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
