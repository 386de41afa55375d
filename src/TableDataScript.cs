/*
 * Describes two kinds of table row and loads each table as a list of rows from JSON text. Each
 * class has three loaders for three sources: an AssetBundle, a Resources folder path, or a
 * dictionary of asset name to JSON text. Every loader first looks for the base name plus the
 * optional suffix, then falls back to the base name alone. If neither is found, it logs an error
 * and returns null. JsonHelper.FromListJson parses the text.
 */
using UnityEngine;

using System.Collections.Generic;

[System.Serializable]
public class TableLanguage
{
	/// <summary>
	/// Base asset name. With ABTestSuffix "_b", the loaders look for "language_b" first and then
	/// "language".
	/// </summary>
	private const string TAB_FILE = "language";

	public string note;
	public int id;
	public string textKey;
	public string en;
	public string cn;


	public static string GetInstanceFile()
	{
		return TAB_FILE;
	}
	public static List<TableLanguage> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
	{
		string tabName = GetInstanceFile() + ABTestSuffix;
		// If the suffixed name is missing, the base name is used without checking that it exists.
		// When it is absent, LoadAsset gives null and the error branch below handles it.
		if(!bundle.Contains(tabName))
		{
			tabName = GetInstanceFile();
		}
		TextAsset tableAsset = bundle.LoadAsset(tabName, typeof(TextAsset)) as TextAsset;
		if (tableAsset == null)
		{
			Debug.LogError("TextAsset Error:" + GetInstanceFile());
			return null;
		}
	return JsonHelper.FromListJson<TableLanguage>(tableAsset.text);
	}
	public static List<TableLanguage> LoadTable(string filePath, string ABTestSuffix = "")
	{
		string tabName = GetInstanceFile() + ABTestSuffix;
		// filePath is joined to the name with no separator, so it must end in "/" itself. For
		// example, "Tables/" gives "Tables/language_b".
		TextAsset tableAsset = Resources.Load(filePath + tabName, typeof(TextAsset)) as TextAsset;
		if (tableAsset == null)
		{
			tabName = GetInstanceFile();
			tableAsset = Resources.Load(filePath + tabName, typeof(TextAsset)) as TextAsset;
			if (tableAsset == null)
			{
				Debug.LogError("TextAsset Error:" + GetInstanceFile());
				return null;
			}
		}
	return JsonHelper.FromListJson<TableLanguage>(tableAsset.text);
	}
	/// <summary>
	/// Keys must be bare table names and values must be their JSON text. The error logs the base
	/// name that was tried last.
	/// </summary>
	public static List<TableLanguage> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
	{
		string tabName = GetInstanceFile() + ABTestSuffix;
		if(!assets.ContainsKey(tabName))
		{
			tabName = GetInstanceFile();
			if(!assets.ContainsKey(tabName))
			{
				Debug.LogError("TextAsset Error:" + tabName);
				return null;
			}
		}
		return JsonHelper.FromListJson<TableLanguage>(assets[tabName]);
	}
}



[System.Serializable]
public class TableLevelTarget
{
	/// <summary>
	/// Base asset name for this table, using the same suffix fallback as TableLanguage.
	/// </summary>
	private const string TAB_FILE = "leveltarget";

	public int id;
	public string levelTarget;
	public int value;
	public int guideRadius;
	public int guideDuration;
	public string guideDesc;
	public string uiDesc;


	public static string GetInstanceFile()
	{
		return TAB_FILE;
	}
	/// <summary>
	/// Uses the same lookup order and null-on-failure rules as the TableLanguage overloads.
	/// </summary>
	public static List<TableLevelTarget> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
	{
		string tabName = GetInstanceFile() + ABTestSuffix;
		if(!bundle.Contains(tabName))
		{
			tabName = GetInstanceFile();
		}
		TextAsset tableAsset = bundle.LoadAsset(tabName, typeof(TextAsset)) as TextAsset;
		if (tableAsset == null)
		{
			Debug.LogError("TextAsset Error:" + GetInstanceFile());
			return null;
		}
	return JsonHelper.FromListJson<TableLevelTarget>(tableAsset.text);
	}
	public static List<TableLevelTarget> LoadTable(string filePath, string ABTestSuffix = "")
	{
		string tabName = GetInstanceFile() + ABTestSuffix;
		TextAsset tableAsset = Resources.Load(filePath + tabName, typeof(TextAsset)) as TextAsset;
		if (tableAsset == null)
		{
			tabName = GetInstanceFile();
			tableAsset = Resources.Load(filePath + tabName, typeof(TextAsset)) as TextAsset;
			if (tableAsset == null)
			{
				Debug.LogError("TextAsset Error:" + GetInstanceFile());
				return null;
			}
		}
	return JsonHelper.FromListJson<TableLevelTarget>(tableAsset.text);
	}
	public static List<TableLevelTarget> LoadTable(Dictionary<string, string> assets, string ABTestSuffix = "")
	{
		string tabName = GetInstanceFile() + ABTestSuffix;
		if(!assets.ContainsKey(tabName))
		{
			tabName = GetInstanceFile();
			if(!assets.ContainsKey(tabName))
			{
				Debug.LogError("TextAsset Error:" + tabName);
				return null;
			}
		}
		return JsonHelper.FromListJson<TableLevelTarget>(assets[tabName]);
	}
}
