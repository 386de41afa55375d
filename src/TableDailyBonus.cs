/*
 * Holds one daily bonus row (the day index, a reward type code and six reward/weight pairs) and
 * loads the table as a list. The loaders try the A/B-test suffixed table name before the plain
 * one. They return null with an error log when no JSON is found, so callers must handle a null
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

//dailybonus表
[System.Serializable]
public class TableDailyBonus
{
	private const string TAB_FILE = "dailybonus";

	public int id; //id
	public string note; //备注
	public int times; //第n天
	public int type; //type, 100: free prop  200: Normal prop  300: Rare prop, 
				//1: Coins 2: Gems 3: Env 4: Avatar 5: Special avatar 6:Self type
	public int reward1; //奖励1
	public int weight1; //权重1
	public int reward2; //奖励2
	public int weight2; //权重2
	public int reward3; //奖励3
	public int weight3; //权重3
	public int reward4; //奖励4
	public int weight4; //权重4
	public int reward5; //奖励5
	public int weight5; //权重5
	public int reward6; //奖励6
	public int weight6; //权重6

	public TableDailyBonus()
	{
	}


	public static string GetInstanceFile()
	{
		return TAB_FILE;
	}


	public static List<TableDailyBonus> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
	{
		string file = GetInstanceFile() + ABTestSuffix;
		// If the bundle holds no "dailybonus" plus suffix asset, the plain "dailybonus" asset is
		// loaded.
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
		return JsonHelper.FromListJson<TableDailyBonus>(textAsset.text);
	}

	public static List<TableDailyBonus> LoadTable(string filePath, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableDailyBonus>(textAsset.text);
	}


	public static List<TableDailyBonus> LoadTable(Dictionary<string,string> assets, string ABTestSuffix = "")
	{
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
		return JsonHelper.FromListJson<TableDailyBonus>(assets[file]);
	}
}
