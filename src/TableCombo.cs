/*
 * Holds one combo table row (a combo count with its time, display value and audio name) and loads
 * the whole table as a list. The three loaders differ only in where the JSON comes from: a bundle,
 * Resources or an in-memory dictionary. They share the suffixed-then-plain name lookup and the
 * null-on-failure result.
 */
using UnityEngine;
using System.Collections.Generic;

//Combo table
[System.Serializable]
public class TableCombo
{
	private const string TAB_FILE = "combo";

	public int id; //ID
	public int comboCount; //combo count
	public float time; //time
	public int display; //display
	public string audio; //audio

	public TableCombo()
	{
	}


	public static string GetInstanceFile()
	{
		return TAB_FILE;
	}


	public static List<TableCombo> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
	{
		string file = GetInstanceFile() + ABTestSuffix;
		// bundle.Contains decides between the variant name and the base name; the base name itself
		// is not checked, so a missing base table shows up as a null load below.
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
		return JsonHelper.FromListJson<TableCombo>(textAsset.text);
	}

	public static List<TableCombo> LoadTable(string filePath, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableCombo>(textAsset.text);
	}


	public static List<TableCombo> LoadTable(Dictionary<string,string> assets, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableCombo>(assets[file]);
	}
}
