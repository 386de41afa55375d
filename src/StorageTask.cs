/*
 * Holds three int lists, a long and three int values of saved task state, each behind a property
 * whose setter raises the inherited dirty flag. The dirty accessors read and write only that flag,
 * and MergeDirty and CacheAndResetDirty just call the base class.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class StorageTask : StorageItem
{
	/// <summary>
	/// The three lists start empty rather than null, so callers can add to them on a fresh record.
	/// </summary>
	public List<int> _taskId = new List<int>();
	public List<int> _taskProgress = new List<int>();
	public List<int> _tastReceived = new List<int>();
	public long _taskLastRefresh;
	public int _currentTaskRead;
	public int _bonusFlag;
	public int _lasLvTime;

	//========================================================================
	public long taskLastRefresh {
		get{ 
			return _taskLastRefresh; 
		}
		set {
			this.IsDirty = true;
			_taskLastRefresh = value; 
		}
	}

	public List<int> taskId {
		get{ 
			return _taskId; 
		}
		set {
			// Only assigning a new list runs this setter; Add or index writes on the returned list
			// leave IsDirty as it was.
			this.IsDirty = true;
			_taskId = value; 
		}
	}

	public List<int> taskProgress {
		get{ 
			return _taskProgress; 
		}
		set {
			this.IsDirty = true;
			_taskProgress = value; 
		}
	}

	public List<int> tastReceived {
		get{ 
			return _tastReceived; 
		}
		set {
			this.IsDirty = true;
			_tastReceived = value; 
		}
	}

	public int currentTaskRead {
		get{ 
			return _currentTaskRead; 
		}
		set {
			this.IsDirty = true;
			_currentTaskRead = value; 
		}
	}

	public int bonusFlag {
		get{ 
			return _bonusFlag; 
		}
		set {
			this.IsDirty = true;
			_bonusFlag = value; 
		}
	}

	public int lasLvTime {
		get{ 
			return _lasLvTime; 
		}
		set {
			this.IsDirty = true;
			_lasLvTime = value; 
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
			// Setting false clears the flag whether or not any list was changed in place.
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
