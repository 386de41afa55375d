/*
 * Holds one row of the chef level table: the experience needed for a level and the coins, gems and
 * daily-bonus value it grants. All rows load as a list. Each loader prefers the A/B-test variant
 * of the table and falls back to the base name, returning null after an error log if no text is
 * found.
 */
using UnityEngine;
using System.Collections.Generic;

//厨师等级表
[System.Serializable]
public class TableChefLevel
{
	private const string TAB_FILE = "cheflevel";

	public int id; //等级
	public int exp; //升级所需经验
	public int coins; //奖励金币
	public int gems; //奖励钻石
	public int dailyBonus; //奖励幸运值

	public TableChefLevel()
	{
	}


	public static string GetInstanceFile()
	{
		return TAB_FILE;
	}


	public static List<TableChefLevel> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
	{
		string file = GetInstanceFile() + ABTestSuffix;
		if (!bundle.Contains(file))
		{
			file = GetInstanceFile();
		}
		TextAsset textAsset = bundle.LoadAsset(file, typeof(TextAsset)) as TextAsset;
		if (textAsset == null)
		{
			// The log names the base table even when a suffixed variant was requested.
			Debug.LogError("TextAsset Error:" + GetInstanceFile());
			return null;
		}
		return JsonHelper.FromListJson<TableChefLevel>(textAsset.text);
	}

	public static List<TableChefLevel> LoadTable(string filePath, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableChefLevel>(textAsset.text);
	}


	public static List<TableChefLevel> LoadTable(Dictionary<string,string> assets, string ABTestSuffix = "")
	{
		// Dictionary keys are table names and values are the raw JSON; for example, suffix "_a"
		// checks "cheflevel_a" first, then "cheflevel".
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
		return JsonHelper.FromListJson<TableChefLevel>(assets[file]);
	}
}
