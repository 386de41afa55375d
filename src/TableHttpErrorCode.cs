/*
 * Holds the HTTP error code table and loads it as a list of rows; each named field carries the
 * numeric code for one server or network outcome. Because the numbers come from data rather than
 * constants, code that compares results must read them from a loaded row. Loaders try the A/B-test
 * suffixed table name before the base one and return null after logging if no text exists.
 */
using UnityEngine;
using System.Collections.Generic;

//http错误码
[System.Serializable]
public class TableHttpErrorCode
{
	private const string TAB_FILE = "httperrorcode";

	public int id; //ID
	/// <summary>
	/// Each code field starts at zero in the empty constructor; its real value comes only from the
	/// loaded data.
	/// </summary>
	public int SUCCESS;
	public int FAILURE;
	public int PARAMS_ERROR;
	public int PROFILE_ERROR;
	public int PROFILE_EXISTS;
	public int PROFILE_NOT_EXISTS;
	public int PAYMENT_ERROR;
	public int PAYMENT_NOT_EXIST;
	public int PAYMENT_FULFILLED;
	public int PAYMENT_VERIFY_ERROR;
	public int FB_AUTH_ERROR;
	public int FB_AUTH_EXPIRE;
	public int TOKEN_ERROR;
	public int TOKEN_EXPIRE;
	public int CHECKSUM_ERROR;
	public int HTTP_ERR;
	public int NET_TIMEOUT;
	public int NET_ERR;
	public int FB_LOGIN_ERR;
	public int SESSION_ERROR;
	public int SESSION_EXPIRE;
	public int SESSION_HB_ERROR;
	public int SESSION_SERVER_MAINTAINING_ERROR;
	public int DATABASE_UNKNOWN;
	public int RewardKeyError;
	public int RewardKeyNotExistError;
	public int RewardKeyAlreadyClaimedError;
	public int RewardKeyExpireError;

	public TableHttpErrorCode()
	{
	}


	public static string GetInstanceFile()
	{
		return TAB_FILE;
	}


	public static List<TableHttpErrorCode> LoadTable(AssetBundle bundle, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableHttpErrorCode>(textAsset.text);
	}

	public static List<TableHttpErrorCode> LoadTable(string filePath, string ABTestSuffix = "")
	{
		string file = GetInstanceFile() + ABTestSuffix;
		// An empty suffix makes the first and fallback Resources.Load calls use the same path.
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
		return JsonHelper.FromListJson<TableHttpErrorCode>(textAsset.text);
	}


	public static List<TableHttpErrorCode> LoadTable(Dictionary<string,string> assets, string ABTestSuffix = "")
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
		return JsonHelper.FromListJson<TableHttpErrorCode>(assets[file]);
	}
}
