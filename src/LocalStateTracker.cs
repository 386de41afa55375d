/*
 * Singleton holding the game's current local mode. Init does nothing, so GameLocalMode starts at
 * Undefined, the enum's default value.
 */
using UnityEngine;
using CK.Frameworks;
using CK.Frameworks.Utilities;
using CK.Frameworks.UI;

public class LocalStateTracker : Singleton<LocalStateTracker>
{
    /// 遊戲本地狀態
    public enum LocalMode
    {
        /// 未定義
        Undefined,

        /// 啟動場景
        AppLoader,

        /// 大廳
        Lobby,

        /// 老虎機
        Slots,

        CityView
    }

    /// 遊戲本地狀態
    public LocalMode GameLocalMode { get; set; }

    public void Init()
    {

    }
}
