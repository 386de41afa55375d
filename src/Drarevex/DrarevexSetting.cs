/*
 * The plugin settings packed with the game, read from the text asset Resources/DrarevexSetting.
 * Its "settingJson" object lists the plugins and goes to every plugin manager; its "adsSettinJson"
 * object is the ad strategy and goes to AdsManager. Both are handed on as JSON text. With useCache,
 * a setting loaded before is returned again instead of being read anew.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Drarevex
{
    public class DrarevexSetting
    {
        public const string kResourcePath = "DrarevexSetting";

        private static DrarevexSetting s_Loaded;

        public string settingJson;
        public string adsSettinJson;

        public static DrarevexSetting LoadPackageSetting(bool useCache)
        {
            if (useCache && null != s_Loaded)
                return s_Loaded;

            DrarevexSetting setting = new DrarevexSetting();
            TextAsset asset = Resources.Load<TextAsset>(kResourcePath);
            Dictionary<string, object> all = null == asset ? null : MiniJSON.Json.Deserialize(asset.text) as Dictionary<string, object>;
            if (null == all)
            {
                SDK.FormatError("DrarevexSetting.LoadPackageSetting ----> no valid setting at Resources/{0}", kResourcePath);
                all = new Dictionary<string, object>();
            }
            // A missing part is handed on as null: the plugin managers then load no plugin, and
            // AdsManager falls back to its empty strategy.
            object part = all.GetDefault("settingJson", null);
            setting.settingJson = null == part ? null : MiniJSON.Json.Serialize(part);
            part = all.GetDefault("adsSettinJson", null);
            setting.adsSettinJson = null == part ? null : MiniJSON.Json.Serialize(part);

            s_Loaded = setting;
            return setting;
        }
    }
}
