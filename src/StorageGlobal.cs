/*
 * Holds one saved record of four long values, two ints and one string, each behind a property
 * whose setter raises the dirty flag inherited from StorageItem before it stores the value.
 * IsDirty and IsAutoDirty read and write only that flag. MergeDirty and CacheAndResetDirty hand
 * straight to the base class, because the record contains no nested records.
 */
using System;
using UnityEngine;

[Serializable]
public class StorageGlobal : StorageItem
{
	public long _createTime;
	public long _installTime;
    public long _newBeeTimeLeftInSeconds;
    public long _newBeeTimeDecUTCTimeInSeconds;
    /// <summary>
    /// This is the only field given a non-default start value: a newly constructed record reads 1
    /// here, while the other fields start at 0 or null.
    /// </summary>
    public int _firstPlay = 1;
    public int _gv;
    /// <summary>
    /// _g starts null, and the g setter stores null like any other value while still marking the
    /// record dirty.
    /// </summary>
    public string _g;

    //========================================================================
    public long createTime {
		get{ 
			return _createTime; 
		}
		set {
			this.IsDirty = true;
			_createTime = value; 
		}
	}

	public long installTime {
		get{ 
			return _installTime; 
		}
		set {
			this.IsDirty = true;
			_installTime = value; 
		}
	}

    public long newBeeTimeLeftInSeconds
    {
        get
        {
            return _newBeeTimeLeftInSeconds;
        }
        set
        {
            // Every setter shares one flag, so changing any single value flags the whole record as
            // dirty.
            this.IsDirty = true;
            _newBeeTimeLeftInSeconds = value;
        }
    }

    public long newBeeTimeDecUTCTimeInSeconds
    {
        get { return _newBeeTimeDecUTCTimeInSeconds; }
        set
        {
            this.IsDirty = true;
            _newBeeTimeDecUTCTimeInSeconds = value;
        }
    }

    public int firstPlay
    {
        get { return _firstPlay; }
        set
        {
            this.IsDirty = true;
            _firstPlay = value;
        }
    }

    public int gv {
		get{ 
			return _gv; 
		}
		set {
			this.IsDirty = true;
			_gv = value; 
		}
	}

	public string g {
		get{ 
			return _g; 
		}
		set {
			this.IsDirty = true;
			_g = value; 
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
