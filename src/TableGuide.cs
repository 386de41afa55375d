/*
 * Holds one guide row (its trigger type and value, story id, map id and level) and loads all rows
 * as a list. Each loader tries the name with the A/B-test suffix first and the bare name second.
 * When nothing is found, it logs an error and returns null.
 */
using UnityEngine;
using System.Collections.Generic;

//引导表, 顺序第一步至最后一步
[System.Serializable]
public class TableGuide
{
	private const string TAB_FILE = "guide";

	public int id; //ID
	public string notes; //备注
	public int triggerType; //trigger_type
	/// <summary>
	/// Kept as a string whatever the trigger type; this class leaves its interpretation to callers.
	/// </summary>
	public string triggerValue; //trigger_value
	public int storyId; //storyId
	public int mapID; //Map ID
	public int level; //关卡

	public TableGuide()
	{
	}


	public static string GetInstanceFile()
	{
		return TAB_FILE;
	}


	public static List<TableGuide> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
	{
		string file = GetInstanceFile() + ABTestSuffix;
		if (!bundle.Contains(file))
		{
			file = GetInstanceFile();
		}
		TextAsset textAsset = bundle.LoadAsset(file, typeof(TextAsset)) as TextAsset;
		if (textAsset == null)
		{
			Debug.LogError("TextAsset Error:" + GetInstanceFile());
			return null;
		}
		return JsonHelper.FromListJson<TableGuide>(textAsset.text);
	}

	public static List<TableGuide> LoadTable(string filePath, string ABTestSuffix = "")
	{
		string file = GetInstanceFile() + ABTestSuffix;
		TextAsset textAsset = Resources.Load(filePath + file, typeof(TextAsset)) as TextAsset;
		if (textAsset == null)
		{
			file = GetInstanceFile();
			textAsset = Resources.Load(filePath + file, typeof(TextAsset)) as TextAsset;
			if (textAsset == null)
			{
				Debug.LogError("TextAsset Error:" + GetInstanceFile());
				return null;
			}
		}
		return JsonHelper.FromListJson<TableGuide>(textAsset.text);
	}


	public static List<TableGuide> LoadTable(Dictionary<string,string> assets, string ABTestSuffix = "")
	{
		// For example, suffix "_v2" checks key "guide_v2" and then "guide" before reading the
		// JSON.
		string file = GetInstanceFile() + ABTestSuffix;
		if (!assets.ContainsKey(file))
		{
			file = GetInstanceFile();
			if (!assets.ContainsKey(file))
			{
				Debug.LogError("TextAsset Error:" + file);
				return null;
			}
		}
		return JsonHelper.FromListJson<TableGuide>(assets[file]);
	}
}
