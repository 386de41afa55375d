/*
 * Fetches the server profile during login and reconciles it with local storage. OnEnter sends
 * C2SGetProfile, and the reply reaches OnSuccess, while a transport error ends login as failed. On
 * success, StorageManager.IsSame decides the outcome: keep local data and upload it, replace it
 * with the server copy, or open ChooseProfileController so the player can decide.
 * PROFILE_NOT_EXISTS seeds new local data and moves to CreateStorageState, and any other code
 * clears the token and ends login as failed.
 */
using UnityEngine;
public class GetStorageState : ConnectState
{
    public override void OnEnter()
    {
        var protocol = new C2SGetProfile();

        Singleton<LogMan>.Instance.UserStepRecord(UserStepType.GetStorage);

        // On error, LoginEnd(false) runs before this state's OnError, which is the inherited empty
        // hook.
        Singleton<NetworkManager>.Instance.Send(protocol, (obj, response) =>
        {
            Debug.Log("Net OnFinished.");
            OnSuccess(obj);
        },
        (arg1, arg2) =>
        {
            Debug.Log("Net OnError.");
            Singleton<LoginManager>.Instance.LoginEnd(false, arg1);
            OnError(arg1, arg2);
        });
    }

    public override void OnSuccess(S2CBaseProtocol baseProtocol)
    {
        var profileProtocol = baseProtocol as S2CGetProfile;
        var errno = profileProtocol.errno;
        if (errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
        {
            if (profileProtocol.data != null)
            {
                var severData = profileProtocol.data.storage;
                severData.IsAutoDirty = false;

                DebugUtil.Log("GetStorage : severData {0}", severData.ToString());

                var uploadTime = profileProtocol.data.updatedAt;

                DebugUtil.Log("GetStorage : last upload time {0}", uploadTime);

                severData.upgrade.uploadTime = uploadTime;

                var localStorage = SingletonPersistent<StorageManager>.Instance.GetStorage();

                // fbName is read from local data first so it can be put back after the server copy
                // replaces local storage.
                var fbName = localStorage.basic.fbName;
                // 0 and 2 keep local storage and upload it, 1 replaces it with the server copy,
                // and any other value asks the player.
                int isSame = SingletonPersistent<StorageManager>.Instance.IsSame(severData);
                if (isSame == 0)
                {
                    if (!string.IsNullOrEmpty(fbName))
                    {
                        localStorage.basic.fbName = fbName;
                    }
                    Singleton<LoginManager>.Instance.LoginEnd(true, 0);
                    Singleton<HttpManager>.Instance.UploadStorage(null, true);
                }
                else if (isSame == 1)
                {
                    // ResetStorage returns the new local storage, so the variable is reassigned
                    // before the upload time and fbName are applied to it and SetDirty marks it
                    // for saving.
                    localStorage = SingletonPersistent<StorageManager>.Instance.ResetStorage(severData);
                    localStorage.upgrade.uploadTime = uploadTime;
                    if (!string.IsNullOrEmpty(fbName))
                    {
                        localStorage.basic.fbName = fbName;
                    }

                    SingletonPersistent<StorageManager>.Instance.SetDirty();

                    Singleton<LoginManager>.Instance.LoginEnd(true, 0);
                }
                else if (isSame == 2)
                {
                    Singleton<LoginManager>.Instance.LoginEnd(true, 0);
                    Singleton<HttpManager>.Instance.UploadStorage(null, true);
                }
                else
                {
                    // Both copies go to the choice popup, and login completes only when the player
                    // picks one.
                    var profileData = new ChooseProfileController.Profile()
                    {
                        localStorage = localStorage,
                        severStorage = severData,
                    };

                    Singleton<UIManager>.Instance.ShowPageOnMsgBoxNode("setting/Prefabs/Select_the_progress", (obj) =>
                    {
                        var window = obj as ChooseProfileController;
                        // The handler is attached once the popup loads and ends login as
                        // successful whichever side is picked.
                        window.OnCallBack += (bool isChooseLocal) =>
                        {
                            Singleton<LoginManager>.Instance.LoginEnd(true, 0);
                            if (isChooseLocal)
                            {
                                var createTime = localStorage.global.createTime;
                                // A kept local save with createTime 0 takes the server's creation
                                // time before it is uploaded.
                                if (createTime == 0)
                                {
                                    localStorage.global.createTime = severData.global.createTime;
                                }
                                Singleton<HttpManager>.Instance.UploadStorage(null, true);
                            }
                            else
                            {
                                localStorage = SingletonPersistent<StorageManager>.Instance.ResetStorage(severData);
                                localStorage.upgrade.uploadTime = uploadTime;
                                if (!string.IsNullOrEmpty(fbName))
                                {
                                    localStorage.basic.fbName = fbName;
                                }
                                SingletonPersistent<StorageManager>.Instance.SetDirty();
                            }
                        };
                    }, profileData);
                }
                Singleton<LogMan>.Instance.UserStepRecord(UserStepType.LoadStorage);
            }
        }
        else if (errno == Singleton<HttpErrorCode>.Instance.V.PROFILE_NOT_EXISTS)
        {
            Debug.Log("create new storage");
            var local = SingletonPersistent<StorageManager>.Instance.GetStorage();
            // For new data, the creation time comes from server time, and the newBee countdown
            // starts at the configured duration from the current UTC seconds.
            local.global.createTime = Singleton<NetworkManager>.Instance.serverTime;
            local.global.newBeeTimeLeftInSeconds = Singleton<Globals>.Instance.V.newBeeDuration;
            local.global.newBeeTimeDecUTCTimeInSeconds = Utils.TotalSeconds();
            var device = local.device;
            device.region = DeviceHelper.GetRegion();
            device.pt = DeviceHelper.GetPlatformCode(DeviceHelper.GetPlatformString());
            device.ispad = DeviceHelper.IsiPad() ? 1 : 0;
            // ChangeState runs CreateStorageState.OnEnter immediately.
            Singleton<LoginManager>.Instance.ChangeState(new CreateStorageState());
            Singleton<LogMan>.Instance.UserStepRecord(UserStepType.CreateStorage);
            Singleton<LogMan>.Instance.LoginRecord();
        }
        else if (errno == Singleton<HttpErrorCode>.Instance.V.FAILURE)
        {
            // FAILURE, PARAMS_ERROR and every other code are handled the same way: the token is
            // cleared and LoginEnd switches to offline with that code.
            Singleton<NetworkManager>.Instance.token = string.Empty;
            Singleton<LoginManager>.Instance.LoginEnd(false, errno);
        }
        else if (errno == Singleton<HttpErrorCode>.Instance.V.PARAMS_ERROR)
        {
            Singleton<NetworkManager>.Instance.token = string.Empty;
            Singleton<LoginManager>.Instance.LoginEnd(false, errno);
        }
        else
        {
            Singleton<NetworkManager>.Instance.token = string.Empty;
            Singleton<LoginManager>.Instance.LoginEnd(false, errno);
        }
    }
}
