using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Drarevex;
using Drarevex.PluginStructs;

// Facts about the device: from the SDK's OS service where it answers, else from the engine.
public static class DeviceHelper
{
    public enum NetworkStatus
    {
        NoNetwork,
        ViaCarrier,
        ViaWiFi,
    }

    private const string KEY_OPEN_UDID = "OpenUDID";

    private static GroupOSUtility OSService
    {
        get { return SDK.GetInstance().osService; }
    }

    public static NetworkStatus GetNetworkStatus()
    {
        switch (Application.internetReachability)
        {
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                return NetworkStatus.ViaWiFi;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                return NetworkStatus.ViaCarrier;
            default:
                return NetworkStatus.NoNetwork;
        }
    }

    public static string GetAppVersion()
    {
        return Application.version;
    }

    // Bundles are brought up to date from the resource server on the phone builds.
    public static bool UseHotUpdate()
    {
        return IsIOSOrAndroid();
    }

    // The device id, or else an id made once for this installation and kept.
    public static string GetOpenUDID()
    {
        string id = OSService != null ? OSService.GetDeviceID() : null;
        if (string.IsNullOrEmpty(id))
        {
            id = LocalStorage.GetGlobalString(KEY_OPEN_UDID, string.Empty);
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString("N");
                LocalStorage.SetGlobalString(KEY_OPEN_UDID, id);
                LocalStorage.Save();
            }
        }
        return id;
    }

    public static string GetPlatformString()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                return "android";
            case RuntimePlatform.IPhonePlayer:
                return "ios";
            case RuntimePlatform.WebGLPlayer:
                return "web";
            default:
                return "pc";
        }
    }

    public static int GetPlatformCode(string platform)
    {
        switch (platform)
        {
            case "ios":
                return 1;
            case "android":
                return 2;
            case "web":
                return 3;
            default:
                return 0;
        }
    }

    public static bool IsIOSOrAndroid()
    {
        return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
    }

    // An installed app, as against the web build that runs inside Facebook.
    public static bool IsNative()
    {
        return Application.platform != RuntimePlatform.WebGLPlayer;
    }

    public static bool IsiPad()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer && GetDeviceModel().StartsWith("iPad");
    }

    public static string GetDeviceModel()
    {
        return OSService != null ? OSService.GetDeviceModel() ?? string.Empty : string.Empty;
    }

    public static string GetOSVersion()
    {
        return OSService != null ? OSService.GetOSVersion() ?? string.Empty : string.Empty;
    }

    public static string GetCPU()
    {
        return RuntimeInformation.ProcessArchitecture.ToString();
    }

    public static long GetTotalMemory()
    {
        return OSService != null ? OSService.GetTotalRAMInBytes() : 0;
    }

    public static string GetRegion()
    {
        RETLocaleInfo locale = OSService != null ? OSService.GetLocale() : null;
        return locale != null ? locale.region : string.Empty;
    }

    public static string GetAdjustId()
    {
        GroupDataStatProvider dataStat = SDK.GetInstance().dataStatService;
        return dataStat != null ? dataStat.GetTrackeeID() : string.Empty;
    }

    // The URL the app was opened with, if it has not been handled yet.
    public static string GetSchemeParams()
    {
        return OSService != null ? OSService.GetUnprocessedURLRequest() : string.Empty;
    }

    // The OS service clears its local notifications all together.
    public static void CancelNotification(int id)
    {
        if (OSService != null)
        {
            OSService.ClearLocalNotifications();
        }
    }
}
