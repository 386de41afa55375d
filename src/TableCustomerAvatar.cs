/*
 * Holds one customer avatar row (asset path, think and eat times, and sound names) and loads all
 * rows as a list. The source can be a bundle, a Resources path or a dictionary of JSON text. Each
 * loader falls back from the suffixed table name to the base one and returns null after logging
 * when no text is found.
 */
using UnityEngine;
using System.Collections.Generic;

//customer avatar
[System.Serializable]
public class TableCustomerAvatar
{
	private const string TAB_FILE = "customeravatar";

	public int id; //ID
	public string notes; //备注
	public string name; //名称
	public string assetsPah; //资源路径
	public float thinkTime; //思考时间
	public float eatTime; //吃饭时间
	/// <summary>
	/// Kept as raw text in the lowerBound-upperBound form; this class never parses it, so readers
	/// must split it themselves.
	/// </summary>
	public string soundProbility; //触发声音的概率范围,格式:lowerBound-upperBound
	public string soundShow; //出现声音
	public string soundHappy; //高兴声音
	public string soundAngry; //生气声音

	public TableCustomerAvatar()
	{
	}


	public static string GetInstanceFile()
	{
		return TAB_FILE;
	}


	public static List<TableCustomerAvatar> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableCustomerAvatar>(textAsset.text);
	}

	public static List<TableCustomerAvatar> LoadTable(string filePath, string ABTestSuffix = "")
	{
		string file = GetInstanceFile() + ABTestSuffix;
		// filePath must end with a separator because the path is built by plain concatenation; for
		// example "Data/" yields "Data/customeravatar".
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
		return JsonHelper.FromListJson<TableCustomerAvatar>(textAsset.text);
	}


	public static List<TableCustomerAvatar> LoadTable(Dictionary<string,string> assets, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableCustomerAvatar>(assets[file]);
	}
}
