using System;

// Change marks of one storage part. isDirty: changed since the last upload. isAutoDirty: changed
// since the last save to the device (set with every isDirty). CacheAndReset keeps the upload mark
// aside while an upload runs; Merge puts it back when that upload failed.
[Serializable]
public class StorageDirtyFlag
{
	private bool m_IsDirty;
	private bool m_CachedDirty;
	public bool isAutoDirty;

	public bool isDirty {
		get{ 
			return m_IsDirty; 
		}
		set {
			m_IsDirty = value;
			if (value){
				isAutoDirty = true;
			}
		}
	}

	public void CacheAndReset()
	{
		m_CachedDirty = m_IsDirty;
		m_IsDirty = false;
	}

	public void Merge()
	{
		m_IsDirty = m_IsDirty || m_CachedDirty;
		m_CachedDirty = false;
	}
}
