/*
 * Checks whether a key starts with any configured GC group name followed by a slash.
 */
using UnityEngine;

public class OptimizationManager : Singleton<OptimizationManager> 
{
	public string[] m_gcGroups = new string[0];

	public bool IsGroupGC(string key) 
	{
		for(int i = 0; i < m_gcGroups.Length; i++) {
			if(key.StartsWith(m_gcGroups[i] + "/")) {
				return true;
			}
		}
		return false;
	}
}
