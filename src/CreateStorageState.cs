/// <summary>
/// 创建存档状态
/// </summary>
public class CreateStorageState : ConnectState
{
    public CreateStorageState()
    {
    }

    /// <summary>
    /// Sends the profile-creation request; each of its two callbacks reports its outcome to
    /// LoginManager through LoginEnd.
    /// </summary>
    public override void OnEnter()
    {
        var msg = new C2SCreateProfile();
        // The storage is read first because its JSON, passed through GetStorageString, is sent
        // with the request.
        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        Singleton<NetworkManager>.Instance.Send(msg,
        (S2CBaseProtocol obj, string response) =>
        {
            DebugUtil.Log("CreateStorageState OnFinished.");
            // A reply can still be a failure, so errno is checked; only SUCCESS flags the player
            // as new.
            if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
            {
                DebugUtil.Log("CreateStorageState SUCCESS");
                Singleton<LoginManager>.Instance.m_IsNewPlayer = true;
                Singleton<LoginManager>.Instance.LoginEnd(true, 0);
            }
            else
            {
                // Clears the session token before the server's errno is reported as the failure.
                Singleton<NetworkManager>.Instance.token = string.Empty;
                Singleton<LoginManager>.Instance.LoginEnd(false, obj.errno);
            }
        },
        (long responseCode, string error) =>
        {
            // For network failures, the HTTP response code is what gets passed to LoginEnd.
            DebugUtil.Log("CreateStorageState Net OnError.responseCode:{0},error:{1}", responseCode, error);
            Singleton<NetworkManager>.Instance.token = string.Empty;
            Singleton<LoginManager>.Instance.LoginEnd(false, responseCode);
        }, SingletonPersistent<StorageManager>.Instance.GetStorageString(storage.ToJson()), null, true, 10);
    }
}
