/*
 * Shows a consent dialog to users whose device region is in a fixed country list, and remembers
 * acceptance in local storage. CheckAndPopGDPR subscribes OnGDPR to the SDK dispatcher before
 * asking the SDK service to show the dialog. OnGDPR removes that subscription when a result of 1
 * or 2 comes back.
 */
using System;
using UnityEngine;
using Drarevex;

public static class GameUtils
{
    public static readonly string KEY_GDPR = "key_gdpr";

	/// <summary>
	/// Does nothing when the stored flag is 1, the region is outside the list, or either SDK member
	/// is null. Each call that gets past these checks adds one more subscription.
	/// </summary>
	public static void CheckAndPopGDPR()
    {
        bool hasAgreeGDPR = (LocalStorage.GetInt(KEY_GDPR, 0) == 1);
        if (!hasAgreeGDPR && NeedGDPR())
        {
	        if (SDK.GetInstance().osDispatcher != null && SDK.GetInstance().osService != null)
	        {
		        SDK.GetInstance().osDispatcher.onGDPR += OnGDPR;
		        SDK.GetInstance().osService.ShowGDPR(	Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_gdpr_title, null),
			        Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_gdpr_desc, null),
			        Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_gdpr_license_btn, null),
			        Singleton<Globals>.Instance.V.gdprLink,
			        Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_gdpr_agree_btn, null),
                    null);
	        }
		}
    }

    /// <summary>
    /// A result of 2 unsubscribes without storing the flag, so the dialog can appear again at the
    /// next check. A result of 3, or any other value, keeps the subscription.
    /// </summary>
    public static void OnGDPR(string pluginId, int ret)
    {
        if (ret == 1)
        {
            LocalStorage.SetInt(KEY_GDPR, 1);
            Drarevex.SDK.GetInstance().osDispatcher.onGDPR -= OnGDPR;
        }
        else if (ret == 2)
        {
            Drarevex.SDK.GetInstance().osDispatcher.onGDPR -= OnGDPR;
        }
        else if (ret == 3)
        {
        }
    }

    /// <summary>
    /// A null or empty region gives false. Example: "fr" is upper-cased to "FR", which is found at
    /// index 9, so the result is true.
    /// </summary>
    public static bool NeedGDPR()
    {
        bool isEur = false;
        string region = DeviceHelper.GetRegion();
        if (region != null && region.Length > 0)
        {
            region = region.ToUpper();
            string[] eur = { "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "GB" };
            isEur = Utils.ArrayFindIndex(eur, item => { return item.Equals(region); }) >= 0;

			Debug.LogFormat("QA-DEBUG: GDPR region = {0}, isEur = {1}", region, isEur);
        }
        return isEur;
    }
}
