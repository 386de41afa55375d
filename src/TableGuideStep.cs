/*
 * Holds one step of a guide and loads all steps as a list. A step has its owning guide id, action
 * type and value, arrow and mask settings, dialog position and text, a next-step flag and a
 * trigger. Loading uses the suffixed table name when present and the plain name otherwise,
 * returning null after an error log.
 */
using UnityEngine;
using System.Collections.Generic;

//引导表, 顺序第一步至最后一步
[System.Serializable]
public class TableGuideStep
{
	private const string TAB_FILE = "guidestep";

	public int id; //ID
	/// <summary>
	/// Links the step to a guide row by id; this class does not verify that the id exists.
	/// </summary>
	public int guideId; //引导ID
	public string notes; //备注
	public int actionType; //aciton,0.无操作 1.点击hero  2.点击hero的厕所 3.通关 4.点击AD
	public string actionValue; //aciton,action的参数
	public bool hasArrow; //有没有指示箭头
	/// <summary>
	/// Stored as an int radius value, not a flag.
	/// </summary>
	public int maskRadius; //有没有遮罩 
	public Vector2 dialogPos; //对话框位置
	public string dialogText; //对话框文字
	public string note2; //备注
	/// <summary>
	/// Bool flag for whether another step follows; this class does not enforce step ordering.
	/// </summary>
	public bool hasNext; //有没有下一步
	public int triggerType; //trigger_type
	public string triggerValue; //trigger_value

	public TableGuideStep()
	{
	}


	public static string GetInstanceFile()
	{
		return TAB_FILE;
	}


	public static List<TableGuideStep> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableGuideStep>(textAsset.text);
	}

	public static List<TableGuideStep> LoadTable(string filePath, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableGuideStep>(textAsset.text);
	}


	public static List<TableGuideStep> LoadTable(Dictionary<string,string> assets, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableGuideStep>(assets[file]);
	}
}
