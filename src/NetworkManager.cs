/*
 * Queues HTTP requests to the game server and sends them one at a time on UnityWebRequest, passing
 * decoded replies or transport errors back to callers. Send wraps a request message in a Task,
 * adds the token and POST checksum through Task.Init, and appends it to taskList. Update must be
 * called every frame. Each call advances only the task that QueuePeek returns and removes it once
 * it reaches DONE, so a request goes out only after the one ahead of it has finished. Successful
 * replies are decoded by protocol name and then used for error logging, offline recovery and the
 * session check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class NetworkManager : Singleton<NetworkManager>
{
    /// <summary>
    /// Lifecycle of a Task: IDLE until Task.Update builds and sends the request, DOING while it is
    /// in flight, DONE once its result has been handled. NetworkManager.Update removes a task only
    /// when it reports DONE.
    /// </summary>
    private enum TaskState
    {
        IDLE,
        DOING,
        DONE,
    }

    public int playerId;
    public long serverTime;
    public long serverTimBias;

    /// <summary>
    /// Read once from Config when the field is initialised. Task joins it directly with the
    /// protocol path to form each request URL.
    /// </summary>
    public string host = Config.GetServerURL(ServerURLType.LOGIN_SERVER_URL);
    public string serverPath = string.Empty;

    /// <summary>
    /// Put in the query string of every request except login. While it is empty, Send rejects
    /// non-login GET requests as offline.
    /// </summary>
    public string token = string.Empty;
    /// <summary>
    /// Appended to the POST body before hashing to produce the checksum query field.
    /// </summary>
    public string secret = string.Empty;

    /// <summary>
    /// Pending requests. Send appends to it, and Update takes the task that QueuePeek returns and
    /// removes it with Dequeue once that task is DONE.
    /// </summary>
    private List<Task> taskList = new List<Task>();

    /// <summary>
    /// One HTTP request with its callbacks. Its fields must be filled before Init, which rewrites
    /// url from them, and Update is then polled until it returns DONE.
    /// </summary>
    private class Task
    {
        public HttpType taskType;
        public string url;
        public WWWForm urlPara;
        public string protocol;
        public string protocolName;
        public string content;
        public bool addChecksum;
        /// <summary>
        /// Seconds, copied to UnityWebRequest.timeout. Send overwrites it with its own timeout
        /// argument.
        /// </summary>
        public int timeout = 10;

        public Action<S2CBaseProtocol, string> onFinished;
        public Action<long, string> onError;

        private TaskState state = TaskState.IDLE;
        private UnityWebRequest www;

        /// <summary>
        /// The host and path are joined with no separator, so protocol "/profile/get" gives host +
        /// "/profile/get".
        /// </summary>
        public Task(string protocol, string protocolName, string param = "")
        {
            this.protocol = protocol;
            this.protocolName = protocolName;
            this.url = string.Format("{0}{1}", NetworkManager.instance.host, protocol);
        }


        /// <summary>
        /// Takes a complete URL and both callbacks directly, with no host prefix. The caller still
        /// has to set taskType and the other request fields.
        /// </summary>
        public Task(string protocol, string protocolName, string url, Action<S2CBaseProtocol, string> onFinished, Action<long, string> onError)
        {
            this.url = url;
            this.protocol = protocol;
            this.protocolName = protocolName;
            this.onFinished = onFinished;
            this.onError = onError;
        }


        /// <summary>
        /// Reads taskType, protocol, addChecksum, content and urlPara once and appends a query
        /// string to url. It must run after those fields are set and only once, because a second
        /// call would append the query again.
        /// </summary>
        public void Init()
        {
            if (taskType == HttpType.GET)
            {
                WWWForm form = new WWWForm();

                // need Add token in all request except Login request
                if (protocol != "/session/login")
                {
                    //getPara
                    form.AddField("token", NetworkManager.Instance.token);
                    // form.data holds the URL-encoded field bytes, so url becomes for example host
                    // + "/profile/get?token=abc", followed by "&" and the urlPara fields if any.
                    // Login gets neither the token nor urlPara.
                    string str = System.Text.Encoding.UTF8.GetString(form.data);
                    url = string.Format("{0}?{1}", url, str);
                    if (urlPara != null)
                        url = string.Format("{0}&{1}", url, System.Text.Encoding.UTF8.GetString(urlPara.data));
                }
            }
            else if (taskType == HttpType.POST)
            {
                WWWForm form = new WWWForm();

                // need Add token in all request except Login request
                if (protocol != "/session/login")
                {
                    //getPara
                    form.AddField("token", NetworkManager.Instance.token);
                    if (addChecksum)
                    {
                        // The checksum is Sha1.HashEx of the body text followed by the secret, so
                        // content must already hold the final body. Send sets content before it
                        // calls Init.
                        form.AddField("checksum", Sha1.HashEx(content + NetworkManager.Instance.secret));
                    }
                    string str = System.Text.Encoding.UTF8.GetString(form.data);
                    url = string.Format("{0}?{1}", url, str);
                    if (urlPara != null)
                        url = string.Format("{0}&{1}", url, System.Text.Encoding.UTF8.GetString(urlPara.data));
                }
            }
        }

        /// <summary>
        /// Called once per frame by NetworkManager.Update. The first call creates and starts the
        /// request, later calls poll it, and the call that sees it finish runs the callbacks and
        /// returns DONE.
        /// </summary>
        public TaskState Update()
        {
            if (state == TaskState.IDLE)
            {
                // Only the part before '?' is logged, which leaves out the query string that
                // carries the token.
                Debug.Log("Load from www : " + url.Split('?')[0]);
                if (taskType == HttpType.GET)
                {
                    www = UnityWebRequest.Get(url);
                }
                else if (taskType == HttpType.POST)
                {
                    // The body is the raw UTF-8 JSON in content. The token and checksum travel in
                    // the URL query, not in the body.
                    byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(content);

                    www = new UnityWebRequest(url, "POST");
                    www.uploadHandler = new UploadHandlerRaw(bodyRaw);
                    www.downloadHandler = new DownloadHandlerBuffer();
                    www.SetRequestHeader("Content-Type", "application/json");
                }
                // The timeout must be set before SendWebRequest. A timed-out request shows up
                // later as an error in the DOING branch.
                www.timeout = timeout;
                www.SendWebRequest();
                state = TaskState.DOING;
            }
            else if (state == TaskState.DOING)
            {
                // The request counts as finished when it completes or as soon as an error text
                // appears.
                if (www.isDone || !string.IsNullOrEmpty(www.error))
                {
                    // DONE is set before any callback runs. If decoding or a callback throws, the
                    // exception leaves Update, but the next call finds DONE, skips both branches
                    // and lets NetworkManager.Update dequeue the task.
                    state = TaskState.DONE;
                    try
                    {
                        // This is transport success only. All the handling in this branch,
                        // including errno logging, offline recovery and the session check, runs
                        // only when onFinished is set.
                        if (!www.isHttpError && !www.isNetworkError && string.IsNullOrEmpty(www.error))
                        {
                            if (onFinished != null)
                            {
                                S2CBaseProtocol data = S2CBaseProtocol.Decode(protocolName, www.downloadHandler.text);
                                onFinished(data, www.downloadHandler.text);
                                // A reply with a failing errno still reaches onFinished first.
                                // Only after that is it recorded in LogMan.
                                if (data.errno != Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                                {
                                    Singleton<LogMan>.Instance.ErrorRecord(protocol, data.ToString(), data.errno, data.errmsg);
                                }

                                // resume from offline         
                                if (data.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS && 
                                    Singleton<LoginManager>.Instance.m_IsOffLine &&
                                    !string.IsNullOrEmpty(NetworkManager.instance.token))
                                {
                                    // The offline flag is cleared only by a successful reply while
                                    // a token is held, and the OfflineStateChangeEvent then tells
                                    // listeners.
                                    Singleton<LoginManager>.Instance.m_IsOffLine = false;
                                    EventManager.Instance.Trigger<OfflineStateChangeEvent>().Data().Trigger();
                                }

                                // Every decoded reply, whatever its errno, is passed to the
                                // session check.
                                Singleton<HttpManager>.Instance.CheckSessionError(data);
                            }
                        }
                        else
                        {
                            // The caller receives the HTTP response code and the UnityWebRequest
                            // error text.
                            if (onError != null)
                                onError(www.responseCode, www.error);

                            int errCode = Singleton<HttpErrorCode>.Instance.V.NET_ERR;
                            // An exact match on the error text "Request timeout" selects
                            // NET_TIMEOUT. Every other transport failure is recorded as NET_ERR.
                            if (www.error == "Request timeout")
                            {
                                errCode = Singleton<HttpErrorCode>.Instance.V.NET_TIMEOUT;
                            }
                            Debug.LogWarning("www download error : " + www.error);
                            Singleton<LogMan>.Instance.ErrorRecord(protocol, "Net error", errCode, www.error);
                        }
                    }
                    finally
                    {
                        // Disposing in finally releases the request even when a callback throws.
                        // The DONE state keeps www from being touched again.
                        www.Dispose();
                    }
                }
            }
            return state;
        }
    }

    /// <summary>
    /// Only queues the request. It is sent on a later Update and its callbacks run from Update on
    /// completion.
    /// </summary>
    public void Send(C2SBaseProtocol msg, Action<S2CBaseProtocol, string> onFinished, Action<long, string> onError, string para=null, WWWForm urlPara = null, bool addChecksum=true, int timeout= 10)
    {
        // A GET to any path but login fails at once with code 0 and "offline" when no token is
        // held, and nothing is queued. POST requests are not checked here.
        if (msg.GetHttpType() == HttpType.GET && 
            msg.Protocol != "/session/login"  &&
            string.IsNullOrEmpty(Singleton<NetworkManager>.Instance.token))
        {
            onError?.Invoke(0, "offline");
            return;
        }

        Task task = new Task(msg.Protocol, msg.ProtocolName);
        task.timeout = timeout;
        task.taskType = msg.GetHttpType();
        task.onFinished = onFinished;
        task.onError = onError;
        task.addChecksum = addChecksum;
        task.urlPara = urlPara;
        // A non-empty para is sent verbatim as the body. Otherwise the message's public fields are
        // serialised with JsonUtility.
        if (!string.IsNullOrEmpty(para))
        {
            task.content = para;
        }
        else
        {
            task.content = JsonUtility.ToJson(msg);
        }
        // Init runs last because it reads taskType, content, addChecksum and urlPara, which are
        // all set above.
        task.Init();
        taskList.Add(task);
    }


    /// <summary>
    /// Each call advances at most one task, so a request needs at least two calls, one to send it
    /// and one to see it finish. The tasks behind it wait.
    /// </summary>
    public void Update()
    {
        if (taskList.Count > 0)
        {
            Task task = taskList.QueuePeek();
            TaskState state = task.Update();
            if (state == TaskState.DONE)
            {
                taskList.Dequeue();
            }
        }
    }
}
