/*
 * Receives the results of native plugins. The native side sends each result to the object named
 * kObjectName through the message OnPluginMessage, as JSON: "name" is the dispatcher call it feeds
 * (PaymentOver, LoginOver, AdsLoaded, ...), then context, pluginId, the error fields (err 0 means
 * success), "data" holding the result's own JSON (a list as {"items":[...]}), and "value" for
 * status numbers. The listener raises the matching Process call on SDK's dispatchers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Drarevex
{
    using Drarevex.PluginStructs;

    /// <summary>
    /// Native results reach OnPluginMessage only through the object named kObjectName, so Create
    /// has to run before any plugin reports.
    /// </summary>
    public class MBPluginMessageListener : MonoBehaviour
    {
        /// <summary>
        /// Renaming this renames the object, so the native sender has to use the same text.
        /// </summary>
        public const string kObjectName = "__Drarevex_PluginMessageListener__";

        /// <summary>
        /// JsonUtility fills these fields by matching JSON keys to the field names exactly; a
        /// missing int stays 0, so a message without err counts as success.
        /// </summary>
        [Serializable]
        private class PluginMessage
        {
            public string name;
            public string context;
            public string pluginId;
            public int err;
            public int channelErrno;
            public string errmsg;
            /// <summary>
            /// Read as plain text and decoded in a second pass, by Decode or DecodeList, into the
            /// type that the message name calls for.
            /// </summary>
            public string data;
            public int value;
        }

        /// <summary>
        /// JsonUtility cannot read a bare JSON array at the top level, so lists arrive wrapped in
        /// an object under items.
        /// </summary>
        [Serializable]
        private class ListOf<T>
        {
            public List<T> items;
        }

        public static MBPluginMessageListener Create()
        {
            GameObject go = new GameObject(kObjectName);
            // DontDestroyOnLoad keeps the listener alive across scene loads, so results that
            // arrive after a scene change still find it.
            DontDestroyOnLoad(go);
            return go.AddComponent<MBPluginMessageListener>();
        }

        public void OnPluginMessage(string message)
        {
            SDK.FormatDebug("MBPluginMessageListener.OnPluginMessage ----> {0}", message);
            PluginMessage msg = JsonUtility.FromJson<PluginMessage>(message);
            // Any nonzero err, for example 14 (SDKErrNo.AdsNotLoaded), gives an SDKError that
            // carries channelErrno and errmsg as received; err 0 passes null as the error.
            SDKError error = msg.err == ERR.Succeed ? null : new SDKError(msg.err, msg.channelErrno, msg.errmsg);
            SDK sdk = SDK.GetInstance();
            switch (msg.name)
            {
                case "PaymentOver":
                    // With empty data Decode yields null, so a payment that reports no data
                    // reaches the dispatcher as a null PaymentInfo next to its error.
                    sdk.iapDispatcher.ProcessPaymentOver(Decode<PaymentInfo>(msg.data), msg.context, msg.pluginId, error);
                    break;
                case "ConsumeOver":
                    sdk.iapDispatcher.ProcessConsumeOver(Decode<PaymentInfo>(msg.data), msg.context, msg.pluginId, error);
                    break;
                case "RestoreOver":
                    sdk.iapDispatcher.ProcessRestoreOver(DecodeList<PaymentInfo>(msg.data), msg.context, msg.pluginId, error);
                    break;
                case "GetUnfinishedOver":
                    sdk.iapDispatcher.ProcessGetUnfinishedOver(DecodeList<PaymentInfo>(msg.data), msg.context, msg.pluginId, error);
                    break;
                case "GetProductListOver":
                    sdk.iapDispatcher.ProcessGetProductListOver(DecodeList<ProductInfo>(msg.data), msg.context, msg.pluginId, error);
                    break;
                case "NetworkStatusChange":
                    // value is passed on as the raw status number, unchecked.
                    sdk.osDispatcher.ProcessNetworkStatusChange(msg.pluginId, msg.value);
                    break;
                case "GDPR":
                    sdk.osDispatcher.ProcessGDPR(msg.pluginId, msg.value);
                    break;
                case "LoginOver":
                    sdk.loginDispatcher.ProcessLoginOver(msg.context, msg.pluginId, error);
                    break;
                case "LogoutOver":
                    sdk.loginDispatcher.ProcessLogoutOver(msg.context, msg.pluginId, error);
                    break;
                case "ChangePermissionOver":
                    sdk.loginDispatcher.ProcessChangePermissionOver(msg.context, msg.pluginId, error);
                    break;
                case "RefreshUserInfoOver":
                    sdk.loginDispatcher.ProcessRefreshUserInfoOver(msg.context, msg.pluginId, error);
                    break;
                case "GetInvitableFriends":
                    sdk.loginDispatcher.ProcessGetInvitableFriends(msg.context, msg.pluginId, error, Decode<FriendInfoList>(msg.data));
                    break;
                case "GetGameFriends":
                    sdk.loginDispatcher.ProcessGetGameFriends(msg.context, msg.pluginId, error, Decode<FriendInfoList>(msg.data));
                    break;
                case "ShareFeed":
                    sdk.loginDispatcher.ProcessShareFeed(msg.context, msg.pluginId, error);
                    break;
                case "SendMessageToFriend":
                    List<string> friendIds = DecodeList<string>(msg.data);
                    // A null friend list stays null instead of becoming an empty array.
                    sdk.loginDispatcher.ProcessSendMessageToFriend(msg.context, msg.pluginId, error, null == friendIds ? null : friendIds.ToArray());
                    break;
                case "AdsLoaded":
                    sdk.adsDispatcher.ProcessAdsLoaded(Decode<AdsUnitDefine>(msg.data), error);
                    break;
                case "AdsPlayFinished":
                    sdk.adsDispatcher.ProcessAdsPlayFinished(Decode<AdsUnitDefine>(msg.data), msg.context, error);
                    break;
                case "AdsAvailabilityChanged":
                    // Any nonzero value counts as available; only 0 means unavailable.
                    sdk.adsDispatcher.ProcessAdsAvailabilityChanged(Decode<AdsUnitDefine>(msg.data), msg.value != 0);
                    break;
                case "AdsWatched":
                    sdk.adsDispatcher.ProcessAdsWatched(Decode<AdsUnitDefine>(msg.data), msg.context);
                    break;
                default:
                    // An unknown name is logged and dropped, and no dispatcher is called.
                    SDK.FormatWarning("MBPluginMessageListener.OnPluginMessage ----> unknown message {0}", msg.name);
                    break;
            }
        }

        /// <summary>
        /// The class constraint lets null stand for no data; a null or empty text never reaches
        /// JsonUtility.
        /// </summary>
        private static T Decode<T>(string json) where T : class
        {
            return string.IsNullOrEmpty(json) ? null : JsonUtility.FromJson<T>(json);
        }

        /// <summary>
        /// T has no class constraint, so element types such as string work; when the text is empty,
        /// Decode gives null and the list returned is null.
        /// </summary>
        private static List<T> DecodeList<T>(string json)
        {
            ListOf<T> list = Decode<ListOf<T>>(json);
            return null == list ? null : list.items;
        }
    }
}
