/*
 * Holds one clothing row of the avatar table and loads the full table as a list from an
 * AssetBundle, a Resources folder or a dictionary of JSON strings. Each loader tries the table
 * name plus an A/B-test suffix first and falls back to the plain name. If neither yields text, it
 * logs an error and returns null.
 */
using UnityEngine;
using System.Collections.Generic;

//服装
[System.Serializable]
public class TableAvatarClothes
{
	private const string TAB_FILE = "avatarclothes";

	public int id; //ID
	public string notes; //备注
	public string name; //name
	public int isDefault; //是否默认拥有
	public string icon; //icon
	public string assetName; //资源名
	public int priceType; //price类型
	public float price; //价格
	public int unlockChefLevel; //解锁厨师等级
	public string desc; //描述
	public int skillType; //技能类型
	public int skillValue; //技能数值

	public TableAvatarClothes()
	{
	}


	public static string GetInstanceFile()
	{
		return TAB_FILE;
	}


	/// <summary>
	/// With suffix "_b" the name is "avatarclothes_b"; if the bundle lacks it, "avatarclothes" is
	/// loaded without a further check, so only a null load counts as failure.
	/// </summary>
	public static List<TableAvatarClothes> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableAvatarClothes>(textAsset.text);
	}

	public static List<TableAvatarClothes> LoadTable(string filePath, string ABTestSuffix = "")
	{
		string file = GetInstanceFile() + ABTestSuffix;
		// filePath is joined by plain concatenation, so it needs its own trailing slash; for
		// example "Tables/" gives "Tables/avatarclothes".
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
		return JsonHelper.FromListJson<TableAvatarClothes>(textAsset.text);
	}


	public static List<TableAvatarClothes> LoadTable(Dictionary<string,string> assets, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableAvatarClothes>(assets[file]);
	}
}
