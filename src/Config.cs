/// <summary>
/// Central store of build-dependent settings. The static version field decides which secret and
/// which server addresses the getters return. Both getters read it on every call, so assigning
/// version at runtime changes every later result without any reset. RELEASE has its own values,
/// while DEBUG and LOCAL share one set. Callers choose an address by passing a ServerURLType to
/// GetServerURL.
/// </summary>
public class Config 
{
    /// <summary>
    /// Any status other than RELEASE selects the non-release secret in GetAppSecret, while in
    /// GetServerURL a status outside RELEASE, DEBUG and LOCAL yields an empty string.
    /// </summary>
    public static VersionStatus version = VersionStatus.RELEASE;

    public static string GetAppSecret()
    {
        if (version == VersionStatus.RELEASE)
        {
            return "YOUR_APP_SECRET";
        }
        return "foobar";
    }

    public static int GetAppVersion()
    {
        return 8;       
    }

    public static string GetServerURL(ServerURLType urlType)
    {
        // Stays empty when no case matches the version or urlType, so an unmapped pair returns an
        // empty string, never null.
        string str = string.Empty;
        switch (version)
        {
            case VersionStatus.RELEASE:
                switch (urlType)
                {
                    case ServerURLType.LOGIN_SERVER_URL:
                        str = "https://slots3.server.example";
                        break;
                    case ServerURLType.RESOURCES_SERVER_URL:
                        str = "https://cdn.server.example/slots3";
                        break;
                    case ServerURLType.FB_CDN_RESOURCE_URL:
                        str = "https://cdn.server.example/slots3_fb/";
                        break;
                    case ServerURLType.LOG_SERVER_URL:
                        str = "https://slots3-stat.server.example/Slots3Statistic/logactions";
                        break;
                    case ServerURLType.PURCHASE_URL:
                        str = "https://slots3.server.example/fbpay/product/";
                        break;
                    case ServerURLType.SHARE_URL:
                        str = "https://slots-small-test.server.example/slots3/shares/";
                        break;
                }
                break;
            case VersionStatus.DEBUG:
            // DEBUG and LOCAL are stacked labels, so both statuses resolve to identical addresses.
            case VersionStatus.LOCAL:
                switch (urlType)
                {
                    case ServerURLType.LOGIN_SERVER_URL:
                        str = "https://slots-small-test.server.example:9483";
                        break;
                    case ServerURLType.RESOURCES_SERVER_URL:
                        str = "http://slots-small-test.server.example/slots3";
                        break;
                    case ServerURLType.FB_CDN_RESOURCE_URL:
                        // Outside RELEASE this type has no value, so callers receive an empty
                        // string and must handle it.
                        str = string.Empty;
                        break;
                    case ServerURLType.LOG_SERVER_URL:
                        str = "https://slots-small-test.server.example/Slots3Statistic/logactions";
                        break;
                    case ServerURLType.PURCHASE_URL:
                        str = "https://slots-small-test.server.example:9450/fbpay/product/";
                        break;
                    case ServerURLType.SHARE_URL:
                        str = "https://slots-small-test.server.example/slots3/shares/";
                        break;
                }
                break;
        }
        return str;
    }

    public static string LogProjName = "Slots3";
}
