/*
 * Connects the game's plugin framework to the Facebook SDK for sign-in, social features and in-app
 * purchases. Every public request starts an asynchronous SDK or Graph call, and its callback
 * reports the outcome to the SDK's login or IAP dispatcher together with the caller's context
 * string and this plugin's id. Login and permission changes share a cache of granted and declined
 * permissions and a single user-info object. These must be filled, by a login, before
 * RefreshUserInfo or ChangePermission can complete. Framework permission codes and Facebook
 * permission names are mapped in both directions by a pair of private helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarevex;
using Facebook.Unity;
using UnityEngine;

namespace Drarevex
{
  /// <summary>
  /// Implements the plugin, login, payment and service interfaces in one object, so GetAllServices
  /// returns this same instance.
  /// </summary>
  public class FacebookSDKPlugin : IManagedPlugin, IUserLogin, IPayChannel, IServiceProvider {
    private enum PermissionStatus {
      Granted,
      Declined
    }

    /// <summary>
    /// Time scale saved when the Facebook overlay hides the game, restored when the game is shown
    /// again.
    /// </summary>
    float  m_LastTimeScale;
    /// <summary>
    /// Null before any login and after Logout; GetUserLoginStatus and RefreshUserInfo both branch
    /// on that.
    /// </summary>
    PluginStructs.UserInfo m_UserInfo;
    /// <summary>
    /// Compared as a string with each purchase's app_id in _AddUnfulfillList, so only purchases for
    /// this app are reported.
    /// </summary>
    string m_AppID;
    PluginStructs.PluginDefine        m_MyDefine;
    /// <summary>
    /// Permission name to granted or declined, rebuilt from Graph permission results or merged from
    /// the current access token.
    /// </summary>
    private Dictionary<string, PermissionStatus> m_PermissionStatus;
    /// <summary>
    /// Names in this set go through the publish login call in TryLogin; every other name is
    /// requested as a read permission.
    /// </summary>
    private HashSet<string> PublishPermissions;

    /// <summary>
    /// Creates an empty definition so the filter methods have a non-null value before Configure
    /// runs.
    /// </summary>
    public FacebookSDKPlugin() {
      m_MyDefine = new PluginStructs.PluginDefine();

      m_PermissionStatus = new Dictionary<string, PermissionStatus>();
      PublishPermissions = new HashSet<string> {"publish_actions", "rsvp_event"};
    }

    public void Dispose() { }

    public List<IServiceProvider> GetAllServices() {
      return new IServiceProvider[] {this}.ToList();
    }

    /// <summary>
    /// Replaces the definition from the config dictionary; pluginType and pluginVersion are fixed
    /// values, while id and appId come from config.
    /// </summary>
    public void Configure(Dictionary<string, object> config) {
      m_MyDefine            = new PluginStructs.PluginDefine();
      m_MyDefine.pluginId   = config.GetDefault("id", string.Empty) as string;
      m_MyDefine.pluginType = "FacebookSDKPlugin";
      m_MyDefine.pluginVersion = "1.0";
      m_AppID =  config.GetDefault("appId", string.Empty).ToString();
      m_MyDefine.pluginLocation = EPluginLocation.CSharpCode;

      List<System.Object> allServices = config.GetDefault("services", null) as List<System.Object>;
      // The first lambda accepts every entry and the second converts each service entry with
      // Convert.ToInt32 into the service id array.
      m_MyDefine.allService           = allServices.Select(e => true, Convert.ToInt32).ToArray();
    }

    public bool HasFunction(string functionId) {
      return false;
    }

    public PluginStructs.RETFunctionCallResult CallFunction(string functionId, System.Object parameter) {
      return null;
    }

    /// <summary>
    /// FB.Init registers InitCallback, which activates the app on success, and OnHideUnity for
    /// pausing; on later calls the SDK is already up, so the app is only activated.
    /// </summary>
    public void Initialize() {
      if (!FB.IsInitialized) {
        FB.Init(InitCallback, OnHideUnity);
      }
      else {
        FB.ActivateApp();
      }

      SDK.FormatDebug("FacebookSDKPlugin.Initialize ----> the fb appId is {0}", FB.AppId);
    }

    public PluginStructs.UserInfo GetUserInfo() {
      return m_UserInfo;
    }

    /// <summary>
    /// Reports NeverLogin whenever no user info exists, which covers both before the first login
    /// and after Logout.
    /// </summary>
    public int GetUserLoginStatus() {
      if (m_UserInfo != null)
        return m_UserInfo.status;

      return (int) Enumerators.ELoginStatus.NeverLogin;
    }

    /// <summary>
    /// With an unexpired token, only permissions not yet granted are requested; with no token, or
    /// an expired one, a full login is started for every decoded permission.
    /// </summary>
    public void Login(string context, int[] allPermission) {
      SDK.FormatDebug("FacebookSDKPlugin.Login");

      var perms = decodePermission(allPermission);

      if (_IsTokenExists()) {
        SDK.FormatDebug("FacebookSDKPlugin.Login ----> there is a existing token");
        // request only the permissions that have not been granted yet
        FB.API("me/permissions", Facebook.Unity.HttpMethod.GET, result => {
          // The Graph result refreshes the permission cache first, so DeduceCurrentPermission
          // reflects the server state and not an older cache.
          RefreshPermission(result);
          var permStatus = DeduceCurrentPermission();
          // Walks backwards so RemoveAt does not shift entries that have not been checked yet; a
          // negative index means the permission is not granted, so it stays in the request.
          for (int i = perms.Count - 1; i >= 0; --i) {
            if (permStatus.IndexOfEx(perms[i]) < 0) {
              SDK.FormatDebug("FacebookSDKPlugin.Login ----> permission {0} requested is not exists", perms[i]);
              continue;
            }
            perms.RemoveAt(i);
          }

          // For example, a request for public_profile, email and user_friends with only the first
          // two granted leaves user_friends, so a login call for it is made.
          if (perms.Count > 0) {
            SDK.FormatDebug("FacebookSDKPlugin.Login ----> because permission not satisfy, we still will login.");
            TryLogin(perms, (loginResult) => AuthCallback(loginResult, context));
          }
          else {
            // Everything is already granted, so no login dialog is shown; a null result tells
            // AuthCallback to build user info from the existing token and the cache just
            // refreshed.
            this.AuthCallback(null, context);
          }
        });
      }
      else {
        TryLogin(perms, (loginResult) => AuthCallback(loginResult, context));
      }
    }

    /// <summary>
    /// Needs a prior login: user info must exist, because this only fills fields on it. It then
    /// queries permissions a second time so userPermissions matches the server.
    /// </summary>
    public void RefreshUserInfo(string context) {
      FB.API("/me?fields=name,id,email,picture,locale", Facebook.Unity.HttpMethod.GET, (IGraphResult res) => {
        // Cancellation is checked before Error and before the login check, so a cancelled call
        // reports InvalidOperation even when no user is logged in.
        if (res.Cancelled) {
          SDK.GetInstance().loginDispatcher.ProcessRefreshUserInfoOver(context, m_MyDefine.pluginId,
                                                                       new PluginStructs.SDKError((int)Enumerators.ErrorCode.InvalidOperation, 0, "canceled"));
          return;
        }
        else if (!string.IsNullOrEmpty(res.Error)) {
          SDK.GetInstance().loginDispatcher.ProcessRefreshUserInfoOver(context, m_MyDefine.pluginId,
                                                                       new PluginStructs.SDKError((int)Enumerators.ErrorCode.PluginError, -1, res.Error));
          return;
        }
        else if (m_UserInfo == null) {
          SDK.GetInstance().loginDispatcher.ProcessRefreshUserInfoOver(context, m_MyDefine.pluginId,
                                                                       new PluginStructs.SDKError((int)Enumerators.ErrorCode.NeedDoSomething, 0, "should login first"));
          return;
        }

        FB.API("/me/permissions", Facebook.Unity.HttpMethod.GET, permissionResult => {
          RefreshPermission(permissionResult);
          // Uses the profile result captured from the outer callback; id and picture are requested
          // but only name, email and locale are copied, with string.Empty as the fallback value.
          var dic = res.ResultDictionary as Dictionary<string, object>;

          m_UserInfo.userName   = dic.GetDefault("name",   string.Empty) as string;
          m_UserInfo.email      = dic.GetDefault("email",  string.Empty) as string;
          m_UserInfo.locale     = dic.GetDefault("locale", string.Empty) as string;

          var permStatus        = DeduceCurrentPermission();
          m_UserInfo.userPermissions = encodePermission(permStatus);

          SDK.GetInstance().loginDispatcher.ProcessRefreshUserInfoOver(context, m_MyDefine.pluginId,
                                                                       new PluginStructs.SDKError(0, 0, string.Empty));
        });
      });
    }

    /// <summary>
    /// Fetches current permissions first, so TryLogin asks only for those not yet granted; declined
    /// or unknown ones are requested again.
    /// </summary>
    public void ChangePermission(string context, int[] allPermission) {
      SDK.FormatDebug("FacebookSDKPlugin.ChangePermission ----> for permission {0}", allPermission.ToStringEx("perms"));
      FB.API("/me/permissions", Facebook.Unity.HttpMethod.GET,
             permissionResult => {
        RefreshPermission(permissionResult);

        var permActual = decodePermission(allPermission);
        SDK.FormatDebug("FacebookSDKPlugin.ChangePermission ----> decodePermission:{0}", permActual.ToStringEx("perms"));

        // Backwards loop so removals keep the remaining indexes valid. If every requested
        // permission is granted, the list ends empty, TryLogin passes a null result, and
        // PermissionCallback takes its success branch.
        for (int i = permActual.Count - 1; i >= 0; --i) {
          PermissionStatus status = PermissionStatus.Declined;
          if (m_PermissionStatus.TryGetValue(permActual[i], out status)) {
            if (status == PermissionStatus.Granted) {
              permActual.RemoveAt(i);
            }
          }
        }

        SDK.FormatDebug("FacebookSDKPlugin.ChangePermission for {0}", permActual.ToStringEx("perms"));
        TryLogin(permActual, result => PermissionCallback(result, context));
      });
    }

    /// <summary>
    /// Clears local user info right after the SDK logout and reports success at once; the
    /// permission cache is left as it is.
    /// </summary>
    public void Logout(string context) {
      FB.LogOut();
      m_UserInfo = null;

      SDK.GetInstance().loginDispatcher.ProcessLogoutOver(context, m_MyDefine.pluginId, new PluginStructs.SDKError(0, 0, string.Empty));
    }

    /// <summary>
    /// Builds the Graph picture address from the id and preferred size as a plain string; no
    /// network request is made here.
    /// </summary>
    public string GetAvatarURL(string userId, int preferedWidth, int preferedHeight) {
      return string.Format("https://graph.facebook.com/{0}/picture?width={1}&height={2}&type=normal",
                    userId, preferedWidth, preferedHeight);
    }

    /// <summary>
    /// Each friend entry nests its avatar as picture.data.url; friends without that nested data
    /// keep a null avatarURL but are still listed.
    /// </summary>
    public void GetInvitableFriends(string context) {
      SDK.FormatDebug("FacebookSDKPlugin.GetInvitableFriends");
      FB.API("/me/invitable_friends?fields=id,name,picture", Facebook.Unity.HttpMethod.GET, result => {
        SDK.FormatDebug("FacebookSDKPlugin.GetInvitableFriends ----> finish, error:{0}, errorcode:{1}", result.Error, 0);
        if (!string.IsNullOrEmpty(result.Error)) {
          SDK.GetInstance().loginDispatcher.ProcessGetInvitableFriends(context, m_MyDefine.pluginId,
                                                                       new PluginStructs.SDKError((int)Enumerators.ErrorCode.PluginError, -1, result.Error),
                                                                       null);
        }
        else {
          var friends = new List<PluginStructs.FriendInfo>();
          // A result without a data list produces an empty friend array, which is reported as
          // success.
          var list    = Facebook.Unity.Utilities.GetValueOrDefault<IList<object>>(result.ResultDictionary, "data", true);
          if (list != null) {
            for (int i = 0; i < list.Count; ++i) {
              var pics         = list[i] as IDictionary<string, object>;
              var friend       = new PluginStructs.FriendInfo();
              friend.userId    = pics.GetValueOrDefault<string>("id", true);
              friend.userName  = pics.GetValueOrDefault<string>("name", true);
              var picDict      = pics.GetValueOrDefault<IDictionary<string, object>>("picture", true);
              if (picDict != null && picDict.ContainsKey("data")) {
                var dataDict     = picDict.GetValueOrDefault<IDictionary<string, object>>("data", true);
                friend.avatarURL = dataDict.GetValueOrDefault<string>("url", true);
              }
              friends.Add(friend);
            }
          }

          var friendInfoList = new PluginStructs.FriendInfoList();
          friendInfoList.friends = friends.ToArray();
          SDK.GetInstance().loginDispatcher.ProcessGetInvitableFriends(context, m_MyDefine.pluginId, null, friendInfoList);
        }
      });
    }

    /// <summary>
    /// Same parsing as GetInvitableFriends but without pictures; the installed field is requested
    /// yet not read into FriendInfo.
    /// </summary>
    public void GetGameFriends(string context) {
      SDK.FormatDebug("FacebookSDKPlugin.GetGameFriends");
      FB.API("/me/friends?fields=id,name,installed", Facebook.Unity.HttpMethod.GET, result => {
        SDK.FormatDebug("FacebookSDKPlugin.GetGameFriends ----> finish, error:{0}, errorcode:{1}", result.Error, 0);
        if (!string.IsNullOrEmpty(result.Error)) {
          SDK.GetInstance().loginDispatcher.ProcessGetGameFriends(context, m_MyDefine.pluginId,
                                                                  new PluginStructs.SDKError((int)Enumerators.ErrorCode.PluginError, -1, result.Error),
                                                                  null);
        }
        else {
          var friends = new List<PluginStructs.FriendInfo>();
          var list    = Facebook.Unity.Utilities.GetValueOrDefault<IList<object>>(result.ResultDictionary, "data", true);
          if (list != null) {
            for (int i = 0; i < list.Count; ++i) {
              var pics         = list[i] as IDictionary<string, object>;
              var friend       = new PluginStructs.FriendInfo();
              friend.userId    = pics.GetValueOrDefault<string>("id", true);
              friend.userName  = pics.GetValueOrDefault<string>("name", true);
              friends.Add(friend);
            }
          }

          var friendInfoList = new PluginStructs.FriendInfoList();
          friendInfoList.friends = friends.ToArray();
          SDK.GetInstance().loginDispatcher.ProcessGetGameFriends(context, m_MyDefine.pluginId, null, friendInfoList);
        }
      });
    }

    /// <summary>
    /// Sends an app request dialog with the message, recipient ids and title; the other optional
    /// arguments are left empty or null.
    /// </summary>
    public void SendMessageToFriends(PluginStructs.PARAMSendSocialMessage message, string context) {
      SDK.FormatDebug("FacebookSDKPlugin.SendMessageToFriends");

      FB.AppRequest(message.message, message.friendIds, default(List<object>),
                    null, null, string.Empty, message.title,
                    delegate(IAppRequestResult result) {
        SDK.FormatDebug("FacebookSDKPlugin.SendMessageToFriends ----> finish, error:{0}, errorcode:{1}, result:{2}",
                    result.Error, 0, result.RawResult);
        if (!string.IsNullOrEmpty(result.Error)) {
          SDK.GetInstance().loginDispatcher.ProcessSendMessageToFriend(context, m_MyDefine.pluginId,
                                                                       new PluginStructs.SDKError((int)Enumerators.ErrorCode.PluginError, -1, result.Error),
                                                                       null);
          return;
        }

        string[] receivers = null;
        var toId = result.ResultDictionary.GetValueOrDefault<string>("to", true);
        // Receivers come from the SDK's parsed To list; when it is null, an empty array is
        // reported as success.
        var toIDs = result.To;
        if (toIDs != null) {
          receivers = toIDs.ToArrayEx();
        }
        else {
          receivers = new string[0];
        }

        SDK.GetInstance().loginDispatcher.ProcessSendMessageToFriend(context, m_MyDefine.pluginId, null, receivers);
      });
    }

    /// <summary>
    /// Null fields of the share parameters become empty strings before the Graph POST, so every key
    /// is always sent.
    /// </summary>
    public void ShareFeed(PluginStructs.PARAMShareFeed param, string context) {
      SDK.FormatDebug("FacebookSDKPlugin.ShareFeed");

      var dic = new Dictionary<string, string> {
        { "name",  param.name == null ? string.Empty : param.name},
        { "message",  param.message == null ? string.Empty : param.message},
        { "caption",  param.caption == null ? string.Empty : param.caption},
        { "description",  param.description == null ? string.Empty : param.description},
        { "picture",  param.picture == null ? string.Empty : param.picture},
        { "link",  param.link == null ? string.Empty : param.link},
        { "privacy", string.Format("{{'value': '{0}'}}", decodePrivacy(param.privacy))}
      };

      // The dictionary is passed as the form data of the POST; any error string turns into a
      // PluginError.
      FB.API("/me/feed", Facebook.Unity.HttpMethod.POST, result => {
        SDK.FormatDebug("FacebookSDKPlugin.ShareFeed ----> finish, error:{0}, errorcode:{1}", result.Error, 0);
        if (!string.IsNullOrEmpty(result.Error)) {
          SDK.GetInstance().loginDispatcher.ProcessShareFeed(context, m_MyDefine.pluginId,
                                                                       new PluginStructs.SDKError((int)Enumerators.ErrorCode.PluginError, -1, result.Error));
        }
        else {
          SDK.GetInstance().loginDispatcher.ProcessShareFeed(context, m_MyDefine.pluginId, null);
        }
      }, dic);
    }

    /// <summary>
    /// Starts a canvas payment for one product id, with the game's payload passed along as extra
    /// data.
    /// </summary>
    public void Pay(PluginStructs.PARAMPay payment, string context) {
      SDK.FormatDebug("FacebookSDKPlugin.Pay ----> productId: {0}, payload: {1}, context: {2}",
          payment.productId, payment.payload, context);

      FB.Canvas.PayWithProductId(payment.productId, // product id
                                 "purchaseiap",                // the purchase type
                                 payment.payload, // extra data
                                 null,
                                 result => {
        SDK.FormatDebug("FacebookSDKPlugin.Pay ----> finish, error:{0}, errorcode:{1}",
            result.Error, result.ErrorCode);
        // The payment info is filled from the request and the response before the outcome is
        // checked, so cancel and error reports also carry productId, payload and any tokens
        // returned.
        var paymentInfo = new PluginStructs.PaymentInfo();
        paymentInfo.count = payment.count;
        paymentInfo.desc = payment.desc;
        paymentInfo.payload = payment.payload;
        paymentInfo.productId = payment.productId;

        paymentInfo.paymentId = result.ResultDictionary.GetValueOrDefault<string>("payment_id", true);
        paymentInfo.purchaseReceipt = result.ResultDictionary.GetValueOrDefault<string>("purchase_token", true);
        paymentInfo.purchaseSignature = result.ResultDictionary.GetValueOrDefault<string>("signed_request", true);

        // Cancellation is checked before Error, so a cancelled purchase is always reported as
        // InvalidOperation.
        if (result.Cancelled) {
          SDK.GetInstance().iapDispatcher.ProcessPaymentOver(paymentInfo, context, m_MyDefine.pluginId,
                                                                       new PluginStructs.SDKError((int)Enumerators.ErrorCode.InvalidOperation, 0, "user canceled"));
        }
        else if (!string.IsNullOrEmpty(result.Error)) {
          SDK.GetInstance().iapDispatcher.ProcessPaymentOver(paymentInfo, context, m_MyDefine.pluginId,
              new PluginStructs.SDKError((int)Enumerators.ErrorCode.PluginError, (int)result.ErrorCode, result.Error));
        }
        else {
          SDK.GetInstance().iapDispatcher.ProcessPaymentOver(paymentInfo, context, m_MyDefine.pluginId, null);
        }
      });
    }
    public void Restore(string context) {
      SDK.FormatDebug("FacebookSDKPlugin.Restore ----> context {0}", context);
    }

    /// <summary>
    /// The purchase token stored in purchaseReceipt becomes a Graph path segment; the result is
    /// reported through ProcessPaymentOver with the same PaymentInfo the caller passed in.
    /// </summary>
    public void Consume(PluginStructs.PaymentInfo info, string context) {
      SDK.FormatDebug("FacebookSDKPlugin.Consume ----> productId {0}, token:{1}",
          info.productId, info.purchaseReceipt);

      FB.API("/" + info.purchaseReceipt + "/consume", Facebook.Unity.HttpMethod.POST, result => {
        SDK.FormatDebug("FacebookSDKPlugin.Consume ----> finish, error:{0}, errorcode:{1}",
            result.Error, 0);
        if (!string.IsNullOrEmpty(result.Error)) {
          SDK.GetInstance().iapDispatcher.ProcessPaymentOver(info, context, m_MyDefine.pluginId,
                                                                       new PluginStructs.SDKError((int)Enumerators.ErrorCode.PluginError, -1, result.Error));
        }
        else {
          SDK.GetInstance().iapDispatcher.ProcessPaymentOver(info, context, m_MyDefine.pluginId, null);
        }
      });
    }

    /// <summary>
    /// Lists the app's purchases from Graph; _AddUnfulfillList keeps those matching this app id,
    /// and on error the list argument is null.
    /// </summary>
    public void RequestUnfinished(string context) {
      SDK.FormatDebug("FacebookSDKPlugin.RequestUnfinished ----> RequestUnfinished");

      FB.API("/app/purchases", Facebook.Unity.HttpMethod.GET, result => {
        SDK.FormatDebug("FacebookSDKPlugin.RequestUnfinished ----> finish, error:{0}, errorcode:{1}",
            result.Error, 0);
        if (!string.IsNullOrEmpty(result.Error)) {
          SDK.GetInstance().iapDispatcher.ProcessGetUnfinishedOver(null, context, m_MyDefine.pluginId,
                                                                       new PluginStructs.SDKError((int)Enumerators.ErrorCode.PluginError, -1, result.Error));
        }
        else {
          var unfinishedPayments = new List<PluginStructs.PaymentInfo>();
          _AddUnfulfillList(unfinishedPayments, result);
          SDK.GetInstance().iapDispatcher.ProcessGetUnfinishedOver(unfinishedPayments, context, m_MyDefine.pluginId, null);
        }
      });
    }

    /// <summary>
    /// Fills prices into the game's own product objects in place; on error the same list goes back
    /// to the caller unchanged.
    /// </summary>
    public void RequestProductList(List<PluginStructs.ProductInfo> products, string context) {
      SDK.FormatDebug("FacebookSDKPlugin.RequestProductList ----> RequestProductList");

      FB.API("/app/products", Facebook.Unity.HttpMethod.GET, result => {
        SDK.FormatDebug("FacebookSDKPlugin.RequestProductList ----> finish, error:{0}, errorcode:{1}",
            result.Error, 0);
        if (!string.IsNullOrEmpty(result.Error)) {
          SDK.GetInstance().iapDispatcher.ProcessGetProductListOver(products, context, m_MyDefine.pluginId,
                                                                       new PluginStructs.SDKError((int)Enumerators.ErrorCode.PluginError, -1, result.Error));
        }
        else {
          _AddProductList(products, result);
          SDK.GetInstance().iapDispatcher.ProcessGetProductListOver(products, context, m_MyDefine.pluginId, null);
        }
      });
    }

    /// <summary>
    /// Only products already in the container are updated; ids returned by Facebook that the game
    /// does not know are logged and skipped, and game products missing from the response keep their
    /// old values.
    /// </summary>
    private void _AddProductList(List<PluginStructs.ProductInfo> container, IGraphResult result) {
      var list = Facebook.Unity.Utilities.GetValueOrDefault<IList<object>>(result.ResultDictionary, "data", true);
      if (list != null && list.Count > 0) {
        var count = list.Count;
        SDK.FormatDebug("FacebookSDKPlugin._AddProductList ----> have {0} products", count);

        for (int i = 0; i < count; ++i) {
          var dic = list[i] as IDictionary<string, object>;
          if (dic != null) {
            string productId = dic.GetValueOrDefault<string>("product_id", true);
            PluginStructs.ProductInfo pro = container.Find((e) => { return e.productId == productId; });
            if (pro == null) {
              SDK.FormatWarning("FacebookSDKPlugin._AddProductList ----> product {0} does not exists in game, ignoring it", productId);
              continue;
            }

            // localePrice holds the formatted price text, while price takes the amount in cents,
            // so a price_amount_cents of 199 gives price 199.
            pro.localePrice = dic.GetValueOrDefault<string>("price", true);
            pro.price = System.Convert.ToInt32(dic.GetValueOrDefault<object>("price_amount_cents", true));
            pro.description = dic.GetValueOrDefault<string>("description", true);
            pro.title = dic.GetValueOrDefault<string>("title", true);

            SDK.FormatDebug("FacebookSDKPlugin._AddProductList ----> modifyed product {0}", productId);
          }
          else {
            SDK.FormatWarning("FacebookSDKPlugin._AddProductList ----> product data is null, IGraphResult illigal!");
          }
        }
      }
    }

    /// <summary>
    /// Builds one PaymentInfo per purchase of this app; app_id is read as an object and turned into
    /// a string so it compares with the configured appId text.
    /// </summary>
    private void _AddUnfulfillList(List<PluginStructs.PaymentInfo> container, IGraphResult result) {
      var list = Facebook.Unity.Utilities.GetValueOrDefault<IList<object>>(result.ResultDictionary, "data", true);
      if (list != null && list.Count > 0) {
        int count = list.Count;
        SDK.FormatDebug("FacebookSDKPlugin._AddUnfulfillList ----> have {0} purchases", count);

        for (int i = 0; i < count; ++i) {
          var dic = list[i] as IDictionary<string, object>;
          if (dic != null) {
            var productId = dic.GetValueOrDefault<string>("product_id", true);
            var appId     = dic.GetValueOrDefault<object>("app_id", true).ToString();
            if (appId == m_AppID) {
              var payment   = new PluginStructs.PaymentInfo();
              payment.productId   = productId;
              payment.paymentId   = dic.GetValueOrDefault<string>("payment_id", true);
              payment.payload     = dic.GetValueOrDefault<string>("developer_payload", true);
              payment.purchaseReceipt   = dic.GetValueOrDefault<string>("purchase_token", true);
              payment.purchaseSignature = dic.GetValueOrDefault<string>("signed_request", true);
              // Each Graph purchase entry is treated as a single unit.
              payment.count       = 1;
              container.Add(payment);

              SDK.FormatDebug("FacebookSDKPlugin._AddUnfulfillList ----> add purchase for {0}", productId);
            }
          }
          else {
            SDK.FormatWarning("FacebookSDKPlugin._AddUnfulfillList ----> payment data is null, IGraphResult illigal!");
          }
        }
      }
    }

    /// <summary>
    /// Returns null after DisposePlugin clears the definition, so a disposed plugin lists nothing.
    /// </summary>
    public IEnumerable<PluginStructs.PluginDefine> GetAllPlugin() {
      return m_MyDefine != null ? new PluginStructs.PluginDefine[] {m_MyDefine} : null;
    }

    public IEnumerable<PluginStructs.PluginDefine> GetAllPluginFilted(PluginFilter filter) {
      if (m_MyDefine != null && CanPassFilter(filter)) {
        return GetAllPlugin();
      }
      return null;
    }

    /// <summary>
    /// A null filter lets the plugin pass; otherwise the filter decides by plugin id.
    /// </summary>
    public bool CanPassFilter(PluginFilter filter) {
      return m_MyDefine != null && (filter == null || filter.PassFilter(m_MyDefine.pluginId));
    }

    /// <summary>
    /// The pluginId argument is not checked; any call clears this plugin's definition.
    /// </summary>
    public void DisposePlugin(string pluginId) {
      m_MyDefine = null;
    }

    public PluginFilter PluginFilter { get; set; }

    /// <summary>
    /// Turns framework permission codes into Facebook names. PUBLIC_PROFILE expands to both
    /// public_profile and email, so [PUBLIC_PROFILE, GET_FRIENDS] becomes public_profile, email and
    /// user_friends.
    /// </summary>
    private List<string> decodePermission(int[] permissions) {
      var permActual = new List<string>();
      if (permissions.CheckContains((int)Enumerators.Permission.PUBLIC_PROFILE)) {
        permActual.Add("public_profile");
        permActual.Add("email");
      }

      if (permissions.CheckContains((int)Enumerators.Permission.PUBLISH_ACTIONS)) {
        permActual.Add("publish_actions");
      }

      if (permissions.CheckContains((int)Enumerators.Permission.GET_FRIENDS)) {
        permActual.Add("user_friends");
      }

      return permActual;
    }

    /// <summary>
    /// Inverse mapping; BASICINFO is always included and email has no code of its own, so
    /// public_profile, email and user_friends become BASICINFO, PUBLIC_PROFILE and GET_FRIENDS.
    /// </summary>
    private int[] encodePermission(List<string> permissions) {
      List<int> perms = new List<int>();
      perms.Add((int)Enumerators.Permission.BASICINFO);
      if (permissions.Contains("public_profile")) {
        perms.Add((int)Enumerators.Permission.PUBLIC_PROFILE);
      }

      if (permissions.Contains("publish_actions")) {
        perms.Add((int)Enumerators.Permission.PUBLISH_ACTIONS);
      }

      if (permissions.Contains("user_friends")) {
        perms.Add((int)Enumerators.Permission.GET_FRIENDS);
      }

      return perms.ToArray();
    }

    /// <summary>
    /// Maps the share privacy code to the Graph value; 1 and any unknown code both give EVERYONE.
    /// </summary>
    private string decodePrivacy(int privacy) {
      switch (privacy) {
        case 1:
          return "EVERYONE";
        case 2:
          return "ALL_FRIENDS";
        case 3:
          return "SELF";
        default:
          return "EVERYONE";
      }
    }

    /// <summary>
    /// A token counts only while its expiration time is later than the local clock.
    /// </summary>
    private bool _IsTokenExists() {
      return AccessToken.CurrentAccessToken != null &&
          DateTime.Compare(AccessToken.CurrentAccessToken.ExpirationTime, DateTime.Now) > 0;
    }

    /// <summary>
    /// Called by FB.Init when initialization ends; failure is only logged, and no dispatcher is
    /// told.
    /// </summary>
    private void InitCallback () {
      if (FB.IsInitialized) {
        // Signal an app activation App Event
        FB.ActivateApp();
      }
     else {
       SDK.FormatWarning("FacebookSDKPlugin ----> Failed to Initialize Facebook SDK");
     }
    }

    /// <summary>
    /// On success the cache is cleared and rebuilt from the data entries; statuses other than
    /// granted or declined are left out. On error the old cache is kept and only a warning is
    /// logged.
    /// </summary>
    private void RefreshPermission(IGraphResult result) {
      if (string.IsNullOrEmpty(result.Error)) {
        SDK.FormatDebug("FacebookSDKPlugin.RefreshPermission ----> received valid result {0}", result.RawResult);
        this.m_PermissionStatus.Clear();

        var dataList = Facebook.Unity.Utilities.GetValueOrDefault<IList<object>>(result.ResultDictionary, "data", true);
        if (dataList != null && dataList.Count > 0) {
          int count = (dataList.Count);
          for (int i = 0; i < count; ++i) {
            var dic = dataList[i] as IDictionary<string, object>;
            if (dic != null) {
              string permission = Facebook.Unity.Utilities.GetValueOrDefault<string>(dic, "permission", true);
              string status     = Facebook.Unity.Utilities.GetValueOrDefault<string>(dic, "status", true);
              switch (status) {
                case "granted":
                  this.m_PermissionStatus.Add(permission, PermissionStatus.Granted);
                  break;
                case "declined":
                  this.m_PermissionStatus.Add(permission, PermissionStatus.Declined);
                  break;
              }
            }
          }
        }
      }
      else {
        SDK.FormatWarning("FacebookSDKPlugin.RefreshPermission ----> permission result is error:{0}", result.RawResult);
      }
    }

    /// <summary>
    /// Keeps only declined entries from the old cache, then marks every token permission as
    /// granted, overwriting a declined entry. For example, old {email: Declined, user_friends:
    /// Granted} with token [public_profile, email] becomes {email: Granted, public_profile:
    /// Granted}.
    /// </summary>
    private void RefreshPermissionWithCurrentToken() {
      if (_IsTokenExists()) {
        if (AccessToken.CurrentAccessToken.Permissions != null) {
          var changedState = this.m_PermissionStatus;
          this.m_PermissionStatus = new Dictionary<string, PermissionStatus>();
          foreach (var item in changedState) {
            if (item.Value == PermissionStatus.Declined)
              this.m_PermissionStatus.Add(item.Key, item.Value);
          }

          foreach (string item in AccessToken.CurrentAccessToken.Permissions) {
            this.m_PermissionStatus[item] = PermissionStatus.Granted;
          }
        }
      }
    }

    /// <summary>
    /// Returns the names of granted permissions only; declined entries are dropped.
    /// </summary>
    private List<string> DeduceCurrentPermission() {
      return m_PermissionStatus.
                Select((pair) => pair.Value == PermissionStatus.Granted, (pair) => pair.Key).ToListEx();
    }

    /// <summary>
    /// A valid token means success whatever the result holds; a non-null result means a login
    /// dialog ran, so the cache is merged from the new token first.
    /// </summary>
    private void AuthCallback(ILoginResult result, string context) {
      if (_IsTokenExists()) {
        if (result != null) {
          RefreshPermissionWithCurrentToken();
        }

        // A fresh object replaces any earlier user info, so userName is cleared to empty until
        // RefreshUserInfo fills it again.
        m_UserInfo            = new PluginStructs.UserInfo();
        m_UserInfo.userToken  = AccessToken.CurrentAccessToken.TokenString;
        m_UserInfo.userId     = AccessToken.CurrentAccessToken.UserId;
        m_UserInfo.userName   = string.Empty;
        m_UserInfo.status     = (int)Enumerators.ELoginStatus.Valid;

        var permStatus          = DeduceCurrentPermission();

        m_UserInfo.userPermissions = encodePermission(permStatus);


        SDK.FormatDebug("FacebookSDKPlugin.AuthCallback ----> perms:{0}",
                    permStatus.ToStringEx("perms"));
        SDK.GetInstance().loginDispatcher.ProcessLoginOver(context, m_MyDefine.pluginId,
                                                           new PluginStructs.SDKError(0, 0, string.Empty));
      }
      else if (result == null) {
        SDK.FormatWarning("FacebookSDKPlugin.AuthCallback ----> result is null, but token is illigal, this shouldn't happen");
        SDK.GetInstance().loginDispatcher.ProcessLoginOver(context, m_MyDefine.pluginId, new PluginStructs.SDKError((int)Enumerators.ErrorCode.Unknown, 0,
                                "result is null, but token is illigal, this shouldn't happen"));
      }
      else if (result.Cancelled) {
        SDK.FormatDebug("FacebookSDKPlugin.AuthCallback ----> login canceled");
        SDK.GetInstance().loginDispatcher.ProcessLoginOver(context, m_MyDefine.pluginId, new PluginStructs.SDKError((int)Enumerators.ErrorCode.InvalidOperation, 0,
                                "user canceled"));
      }
      else {
        SDK.FormatDebug("FacebookSDKPlugin.AuthCallback ----> login error " + result.Error);
        SDK.GetInstance().loginDispatcher.ProcessLoginOver(context, m_MyDefine.pluginId, new PluginStructs.SDKError((int)Enumerators.ErrorCode.PluginError, -1,
                                result.Error));
      }
    }

    /// <summary>
    /// A null result means nothing needed requesting, so the success branch reads permissions
    /// directly from the current access token.
    /// </summary>
    private void PermissionCallback(ILoginResult result, string context) {
      if (result != null && result.Cancelled) {
        SDK.FormatDebug("FacebookSDKPlugin.PermissionCallback ----> permission canceled");
        SDK.GetInstance().loginDispatcher.ProcessChangePermissionOver(context, m_MyDefine.pluginId,
                                                                       new PluginStructs.SDKError((int)Enumerators.ErrorCode.InvalidOperation, 0, "user canceled"));
      }
      else if (result != null && !string.IsNullOrEmpty(result.Error)) {
        SDK.FormatDebug("FacebookSDKPlugin.PermissionCallback ----> permisssion error " + result.Error);
        SDK.GetInstance().loginDispatcher.ProcessChangePermissionOver(context, m_MyDefine.pluginId,
                                                                       new PluginStructs.SDKError((int)Enumerators.ErrorCode.PluginError, -1, result.Error));
      }
      else {
        m_UserInfo.userToken  = AccessToken.CurrentAccessToken.TokenString;
        m_UserInfo.userId     = AccessToken.CurrentAccessToken.UserId;
        m_UserInfo.status     = (int)Enumerators.ELoginStatus.Valid;
        // Encodes straight from the token's permission list, not from the cache, so
        // userPermissions matches what the token carries.
        m_UserInfo.userPermissions = encodePermission(AccessToken.CurrentAccessToken.Permissions.ToListEx());
        foreach (var item in AccessToken.CurrentAccessToken.Permissions) {
          UnityEngine.Debug.Log(item);
        }
        SDK.GetInstance().loginDispatcher.ProcessChangePermissionOver(context, m_MyDefine.pluginId, new PluginStructs.SDKError(0, 0, string.Empty));
      }
    }

    /// <summary>
    /// Splits the requested names into read and publish groups, because each Facebook login call
    /// accepts only one kind. Read permissions are requested first, then publish permissions.
    /// </summary>
    void TryLogin(IEnumerable<string> permissions, System.Action<ILoginResult> cb) {
      List<string> readPermissions = new List<string>();
      List<string> publishPermissions = new List<string>();
      foreach (var item in permissions) {
        if (!PublishPermissions.Contains(item)) {
          readPermissions.Add(item);
        }
        else {
          publishPermissions.Add(item);
        }
      }

      // We need to handle last result here, because we need to inject it to the callback
      // Because the permissions request of facebook only contain one type permissions.

      if (readPermissions.Count > 0) {
        FB.LogInWithReadPermissions(readPermissions.ToArray(), (result) => {
          // A failed or cancelled read login goes straight to the callback, and no publish request
          // is made.
          if (!string.IsNullOrEmpty(result.Error) || result.Cancelled) {
            cb.Invoke(result);
          }
          else {
            // Login the permission again
            TryGetPublishPermissionsAfterReadPermissions(publishPermissions.ToArray(), result, cb);
          }
        });
      }
      else {
        // No read permissions: a null last result is passed on, so with an empty request the
        // callback receives null.
        TryGetPublishPermissionsAfterReadPermissions(publishPermissions.ToArray(), null, cb);
      }
    }

    /// <summary>
    /// Runs the publish login when there is anything to ask for; otherwise the result of the
    /// earlier read login, or null, is forwarded unchanged.
    /// </summary>
    void TryGetPublishPermissionsAfterReadPermissions(IEnumerable<string> permissions, ILoginResult lastResult, System.Action<ILoginResult> cb) {
      var publishPermissions = permissions.ToArrayEx();
      if (publishPermissions.Length > 0) {
        FB.LogInWithPublishPermissions(publishPermissions, (result) => {
          cb.Invoke(result);
        });
      }
      else {
        // Just trigger last result
        cb.Invoke(lastResult);
      }
    }

    /// <summary>
    /// Called by the SDK when its overlay hides or shows the game; the time scale is set to zero
    /// while hidden and restored afterwards.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
      if (!isGameShown)
      {
        // Pause the game - we will need to hide
        this.m_LastTimeScale = UnityEngine.Time.timeScale;
        UnityEngine.Time.timeScale = 0;
      }
      else
      {
        // Resume the game - we're getting focus again
        UnityEngine.Time.timeScale = this.m_LastTimeScale;
      }
    }
  }
}
