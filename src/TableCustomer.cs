/*
 * Holds one customer type row and loads the table as a list. A row has patience values, per-stage
 * patience data, serving speed, replay patience, unlock experience and avatar ids. Loading tries
 * the A/B-test suffixed table first and the plain one second, logging and returning null when
 * neither exists.
 */
using UnityEngine;
using System.Collections.Generic;

//customer表
[System.Serializable]
public class TableCustomer
{
	private const string TAB_FILE = "customer";

	public int id; //ID
	public string note; //备注
	public int type; //customer type
	public int defaultPatience; //初始耐心值
	public int maxPatience; //耐心上限
	/// <summary>
	/// The three stage arrays are separate JSON arrays; nothing in this class checks that their
	/// lengths agree with one another.
	/// </summary>
	public float[] decPatience; //每阶段耐心下降速度
	public float[] patientRewards; //不同阶段耐心下降100%, 80%, 60%, 40%, 20%的奖励
	public float[] patientSteps; //第一阶段,第二阶段,第三阶段结束的进度
	public int speed; //上菜速度(%)
	public int addPatience; //play again耐心值
	public int exp; //解锁所需厨师经验
	/// <summary>
	/// Integer ids; this class only stores them and does not look them up.
	/// </summary>
	public int[] avatars; //avatar

	public TableCustomer()
	{
	}


	public static string GetInstanceFile()
	{
		return TAB_FILE;
	}


	public static List<TableCustomer> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableCustomer>(textAsset.text);
	}

	public static List<TableCustomer> LoadTable(string filePath, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableCustomer>(textAsset.text);
	}


	public static List<TableCustomer> LoadTable(Dictionary<string,string> assets, string ABTestSuffix = "")
	{
		// Suffix "_hard" checks "customer_hard" and then "customer"; the error log reports the
		// base name.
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
		return JsonHelper.FromListJson<TableCustomer>(assets[file]);
	}
}
