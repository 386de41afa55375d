using System;

// Base of every storage part. Only the parts' public "_" fields go into the JSON; the change marks
// stay out of it.
[Serializable]
public class StorageItem
{
	[NonSerialized]
	protected StorageDirtyFlag flag = new StorageDirtyFlag();

	public virtual bool IsDirty{
		get{ 
			return this.flag.isDirty; 
		}
		set {
			this.flag.isDirty = value;
		}
	}

	public virtual bool IsAutoDirty{
		get{ 
			return this.flag.isAutoDirty; 
		}
		set {
			this.flag.isAutoDirty = value;
		}
	}

	public virtual void MergeDirty() 
	{
		this.flag.Merge();
	}

	public virtual void CacheAndResetDirty() 
	{
		this.flag.CacheAndReset();
	}
}
