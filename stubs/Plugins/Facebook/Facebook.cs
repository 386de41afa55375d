// Stands in for the Facebook Unity SDK (Facebook.Unity): FB (Init, login, Graph API, app requests, canvas pay),
// AccessToken, the result interfaces and Utilities.GetValueOrDefault. Settings: GAME_FB_USER names the user a login
// signs in ("id" or "id:Name"; unset → the login is cancelled); GAME_FB_FRIENDS lists that user's friends the same way,
// comma-separated. Graph answers come from those, and a Graph post is written to the log with its form; canvas payments are always
// cancelled. Results reach the callbacks on a later frame, as from the real SDK.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PluginStandIns;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Results are built in memory and handed to PluginExecutor.Later, so each callback runs on a
    /// later frame rather than inside the call, and a null callback gets nothing. Login state is
    /// the static AccessToken.CurrentAccessToken: LogIn sets it, LogOut clears it, and Graph and
    /// AppRequest fail without it.
    /// </summary>
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { IEnumerable<string> To { get; } }
    public interface IPayResult : IResult { long ErrorCode { get; } }

    class Result : ILoginResult, IGraphResult, IAppRequestResult, IPayResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public IEnumerable<string> To { get; set; }
        public long ErrorCode { get; set; }

        public static Result Of(object data)
        {
            string raw = JsonConvert.SerializeObject(data);
            return new Result { RawResult = raw, ResultDictionary = MiniJSON.Json.Deserialize(raw) as Dictionary<string, object> };
        }

        public static Result Failed(string error)
        {
            return new Result { Error = error, RawResult = "", ResultDictionary = new Dictionary<string, object>() };
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
        public DateTime ExpirationTime { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    public static class Utilities
    {
        public static T GetValueOrDefault<T>(this IDictionary<string, object> dictionary, string key, bool logWarning = true)
        {
            object value;
            if (dictionary != null && dictionary.TryGetValue(key, out value) && value is T) return (T)value;
            if (logWarning) Debug.LogWarning("Did not find expected value '" + key + "' in dictionary");
            return default(T);
        }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        static int requestCount;
        /// <summary>
        /// Always "0" here, whereas the real FB.AppId returns the app id configured in the Facebook
        /// settings.
        /// </summary>
        public static string AppId { get { return "0"; } }

        static string[] Person(string entry)
        {
            var parts = entry.Trim().Split(new[] { ':' }, 2);
            return new[] { parts[0], parts.Length > 1 ? parts[1] : parts[0] };
        }

        static string[] User
        {
            get
            {
                var user = Environment.GetEnvironmentVariable("GAME_FB_USER");
                return string.IsNullOrWhiteSpace(user) ? null : Person(user);
            }
        }

        static List<string[]> Friends
        {
            get
            {
                var list = Environment.GetEnvironmentVariable("GAME_FB_FRIENDS") ?? "";
                return list.Split(',').Where(f => f.Trim().Length > 0).Select(Person).ToList();
            }
        }

        static void Deliver<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            if (callback != null) PluginExecutor.Later(() => callback(result));
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) PluginExecutor.Later(() => onInitComplete());
        }

        /// <summary>
        /// Empty here, while the real ActivateApp logs an app-activation event to Facebook
        /// analytics.
        /// </summary>
        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) { LogIn(permissions, callback); }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) { LogIn(permissions, callback); }

        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var user = User;
            if (user == null) { Deliver(callback, (ILoginResult)new Result { Cancelled = true, RawResult = "{\"cancelled\":true}", ResultDictionary = new Dictionary<string, object> { { "cancelled", true } } }); return; }
            var old = AccessToken.CurrentAccessToken;
            var granted = (old != null && old.UserId == user[0] ? old.Permissions : Enumerable.Empty<string>()).Union(permissions ?? Enumerable.Empty<string>()).ToList();
            var token = new AccessToken { TokenString = "token-" + user[0], UserId = user[0], ExpirationTime = DateTime.Now.AddDays(60), Permissions = granted };
            AccessToken.CurrentAccessToken = token;
            var result = Result.Of(new { access_token = token.TokenString, user_id = token.UserId, permissions = string.Join(",", granted) });
            result.AccessToken = token;
            Deliver(callback, (ILoginResult)result);
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Deliver(callback, (IGraphResult)Graph(query, method, formData == null ? "" : string.Concat(formData.Where(f => f.Value != "").Select(f => " " + f.Key + "=" + f.Value))));
        }

        /// <summary>
        /// Only the form's length reaches the log; its contents are never sent, whereas the real
        /// SDK posts the form with the request.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            Deliver(callback, (IGraphResult)Graph(query, method, formData == null ? "" : " (a form of " + formData.data.Length + " bytes)"));
        }

        static Result Graph(string query, HttpMethod method, string form)
        {
            if (method == HttpMethod.POST) Debug.Log("Facebook: POST " + query + form);
            string path = query.Split('?')[0].Trim('/');
            var token = AccessToken.CurrentAccessToken;
            if (token == null) return Result.Failed("An active access token must be used to query information about the current user.");
            var user = User ?? new[] { token.UserId, token.UserId };
            switch (path)
            {
                case "me": return Result.Of(new { id = user[0], name = user[1], locale = "en_US" });
                case "me/permissions": return Result.Of(new { data = token.Permissions.Select(p => new { permission = p, status = "granted" }) });
                case "me/friends": return Result.Of(new { data = Friends.Select(f => new { id = f[0], name = f[1], installed = true }) });
                case "me/invitable_friends":
                    return Result.Of(new { data = Friends.Select(f => new { id = f[0], name = f[1], picture = new { data = new { url = "https://graph.facebook.com/" + f[0] + "/picture" } } }) });
                case "me/feed":
                case "me/photos": return Result.Of(new { id = user[0] + "_post" });
                case "app/purchases":
                case "app/products": return Result.Of(new { data = new object[0] });
            }
            if (path.EndsWith("/consume") && method == HttpMethod.POST) return Result.Of(new { success = true });
            return Result.Failed("Unsupported get request: " + query);
        }

        /// <summary>
        /// message, filters, excludeIds, maxRecipients, data and title are ignored and no dialog
        /// appears, unlike the real SDK, which shows the request dialog built from them; the
        /// result's To is just the list passed in.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            if (AccessToken.CurrentAccessToken == null) { Deliver(callback, (IAppRequestResult)Result.Failed("Not logged in")); return; }
            var ids = (to ?? Enumerable.Empty<string>()).ToList();
            var result = Result.Of(new { request = "request-" + (++requestCount), to = string.Join(",", ids) });
            result.To = ids;
            Deliver(callback, (IAppRequestResult)result);
        }

        public static class Canvas
        {
            public static void PayWithProductId(string productId, string action, string developerPayload, string testCurrency, FacebookDelegate<IPayResult> callback)
            {
                Deliver(callback, (IPayResult)new Result { Cancelled = true, ErrorCode = 1383010, RawResult = "{}", ResultDictionary = new Dictionary<string, object>() });
            }
        }
    }
}
