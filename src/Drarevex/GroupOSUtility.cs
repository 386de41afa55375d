/*
 * Answers device and operating-system queries by asking the IOSUtility plugins that
 * IterateWithFilter yields under PluginFilter, in that order. Three policies are used. Some
 * getters return the first provider's answer whatever it is. Most skip empty, zero or null answers
 * and return the first usable one. The notification and GDPR calls are sent to every provider.
 * When no provider gives a usable answer, the getters fall back to an empty string, zero, false or
 * null.
 */
using Drarevex.PluginStructs;
using System.Collections.Generic;

namespace Drarevex
{
    public class GroupOSUtility : GroupServiceProvider, IOSUtility
    {
        public string GetOSVersion()
        {
            IEnumerator<IOSUtility> enumerator = IterateWithFilter<IOSUtility>(PluginFilter);
            while (enumerator.MoveNext())
            {
                // The first provider decides, even if it returns an empty string or null, and
                // later providers are never asked. If provider A gives "" and provider B gives
                // "10", the result is "".
                return enumerator.Current.GetOSVersion();
            }
            return string.Empty;
        }

        public string GetDeviceModel()
        {
            IEnumerator<IOSUtility> enumerator = IterateWithFilter<IOSUtility>(PluginFilter);
            while(enumerator.MoveNext())
            {
                return enumerator.Current.GetDeviceModel();
            }
            return string.Empty;
        }

        public string GetDeviceID()
        {
            IEnumerator<IOSUtility> enumerator = IterateWithFilter<IOSUtility>(PluginFilter);
            while(enumerator.MoveNext())
            {
                return enumerator.Current.GetDeviceID();
            }
            return string.Empty;
        }

        public string GetLastLogPath()
        {
            IEnumerator<IOSUtility> enumerator = IterateWithFilter<IOSUtility>(PluginFilter);
            while(enumerator.MoveNext())
            {
                string path = enumerator.Current.GetLastLogPath();
                // Empty or null paths fall through to the next provider. If A gives "" and B gives
                // "a.log", the result is "a.log".
                if (!string.IsNullOrEmpty(path))
                    return path;
            }
            return string.Empty;
        }

        public long GetTotalRAMInBytes()
        {
            IEnumerator<IOSUtility> enumerator = IterateWithFilter<IOSUtility>(PluginFilter);
            while(enumerator.MoveNext())
            {
                long ram = enumerator.Current.GetTotalRAMInBytes();
                // Zero or negative totals are treated as unknown and skipped.
                if (ram > 0)
                    return ram;
            }
            return 0;
        }

        public string GetBundleVersion()
        {
            IEnumerator<IOSUtility> enumerator = IterateWithFilter<IOSUtility>(PluginFilter);
            while(enumerator.MoveNext())
            {
                // Bundle and build versions use the first non-empty answer, unlike GetOSVersion.
                string bundleVersion = enumerator.Current.GetBundleVersion();
                if (!string.IsNullOrEmpty(bundleVersion))
                    return bundleVersion;
            }
            return string.Empty;
        }
        public string GetBuildVersion()
        {
            IEnumerator<IOSUtility> enumerator = IterateWithFilter<IOSUtility>(PluginFilter);
            while(enumerator.MoveNext())
            {
                string buildVersion = enumerator.Current.GetBuildVersion();
                if (!string.IsNullOrEmpty(buildVersion))
                    return buildVersion;
            }
            return string.Empty;
        }

        public RETLocaleInfo GetLocale()
        {
            IEnumerator<IOSUtility> enumerator = IterateWithFilter<IOSUtility>(PluginFilter);
            while(enumerator.MoveNext())
            {
                RETLocaleInfo locale = enumerator.Current.GetLocale();
                // A null locale moves on to the next provider, and null is returned if no provider
                // supplies one.
                if (null != locale)
                    return locale;
            }
            return null;
        }

        public int GetNetworkStatus()
        {
            IEnumerator<IOSUtility> enumerator = IterateWithFilter<IOSUtility>(PluginFilter);
            while (enumerator.MoveNext())
            {
                int networkStatus = enumerator.Current.GetNetworkStatus();
                // Zero counts as no answer and is passed over, so 0 is returned only when every
                // provider reports 0 or there are no providers.
                if (networkStatus != 0)
                    return networkStatus;
            }
            return 0;
        }

        public string GetUnprocessedURLRequest()
        {
            IEnumerator<IOSUtility> enumerator = IterateWithFilter<IOSUtility>(PluginFilter);
            while(enumerator.MoveNext())
            {
                string request = enumerator.Current.GetUnprocessedURLRequest();
                // Uses the same first-non-empty rule as the version getters.
                if (!string.IsNullOrEmpty(request))
                    return request;
            }
            return string.Empty;
        }

        public void ScheduleLocalNotifications(PARAMNotificationList notifications)
        {
            IEnumerator<IOSUtility> enumerator = IterateWithFilter<IOSUtility>(PluginFilter);
            while(enumerator.MoveNext())
            {
                // Every provider receives the same list, unlike the getters, which stop at the
                // first answer.
                enumerator.Current.ScheduleLocalNotifications(notifications);
            }
        }

        public void ClearLocalNotifications()
        {
            IEnumerator<IOSUtility> enumerator = IterateWithFilter<IOSUtility>(PluginFilter);
            while(enumerator.MoveNext())
            {
                enumerator.Current.ClearLocalNotifications();
            }
        }

        public bool IsAppInstalled(string identifer)
        {
            IEnumerator<IOSUtility> enumerator = IterateWithFilter<IOSUtility>(PluginFilter);
            while(enumerator.MoveNext())
            {
                // A true from any provider wins. False from every provider, or no providers at
                // all, gives false.
                bool installed = enumerator.Current.IsAppInstalled(identifer);
                if (installed)
                    return installed;
            }
            return false;
        }

        public void ShowGDPR(string title, string message, string linkTitle, string linkUrl, string agreeTitle, string cancelTitle)
        {
            IEnumerator<IOSUtility> enumerator = IterateWithFilter<IOSUtility>(PluginFilter);
            while(enumerator.MoveNext())
            {
                // Every provider is asked to show the dialog with the same texts, and the method
                // itself returns nothing.
                enumerator.Current.ShowGDPR(title, message, linkTitle, linkUrl, agreeTitle, cancelTitle);
            }
        }
    }
}
