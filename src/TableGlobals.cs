using UnityEngine;
using System.Collections.Generic;

//Globals
[System.Serializable]
public class TableGlobals
{
	private const string TAB_FILE = "globals";

	public int id; //ID
	public int appVersion; //app version
	public int targetVersion; //target version
	public string iosUrl; //IOS update url
	public string androidUrl; //Android update url
	public string fanPageUrl; //Facebook fan page url
	public int iosReview; //Open ios comment
	public int energyInterval; //energy interval
	public int energyMax; //energy max
	public int energyCost; //energy cost per passed level
	public int energyPrice; //energy price diamond
	public int energySent; //send energy count
	public int energyAsk; //energy ask for count
	public int energyReward; //energy send reward
	public int lvSeparate; //exchange level to scene
	public int lvSpStart; //scene level
	public int expServed; //exp served each basket
	public int taskRefresh; //task refresh
	public int singleTaskRefresh; //single task refresh
	public int guideCookTime; //guide cook time,numer/minute
	public int star1coin; //one star coin
	public int star2coin; //two star coin
	public int star3coin; //three star coin
	public int propsTis; //Customers'patience speed reduce for 30s, 30s
	public int propsSpeed; //Chef's speed increase for 30s,30s
	public int newBeeDuration; //New Bee duration AD buff,30s
	public float dustbinPunishRatio;
	public float comboRatio;
	public int autoClaimTime;
	public MapLevel avatarUnlock; //玩家头像解锁等级
	public float uploadPeriod; //Interval
	public int openTask; //是否显示任务
	public int openRateusOrLikeUsLimit; //open rate us or fb likeus limit
	public int openIosRateusDay; //open ios temp rate us need login days;
	public int likeusReward; //likeus reward
	public int fbbindReward; //fb bind reward
	public int friendPayBackLimit; //friend pay back limit
	public int friendPayBackLimitLevelModulus; //friend pay back limit levelModulus
	public int friendHelpEnergyLimit; //friend help energy limit
	public int friendSendEnergyLimit;
	public int friendInviteLimit;
	public int friendInviteReward; //friend invite reward every time
	public int friendInviteMinCount; //friend least invent count to rece reward
	public int shareCDTime;
	public int shareOpenLevel;
	public int shareOpen;
	public int vipcLevelRange;
	public int vipcAmount;
	public MapLevel vipcUnlock; //vip任务解锁等级
	public int vipMinLevel; //显示vip功能的最低等级
	public string gdprLink; //gdpr_link
	public int dFoodDuration; //distortFood,30s

	public TableGlobals()
	{
	}

	
	public static string GetInstanceFile()
	{
		return TAB_FILE;
	}


	public static List<TableGlobals> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableGlobals>(textAsset.text);
	}

	public static List<TableGlobals> LoadTable(string filePath, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableGlobals>(textAsset.text);
	}


	public static List<TableGlobals> LoadTable(Dictionary<string,string> assets, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableGlobals>(assets[file]);
	}
}
