using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LoginConfig : MonoBehaviour
{
    // Front config
    // Reward video
    public List<int> rewardVideoRewardEnergys;
    // Reward video cd in seconds
    public int rewardVideoCDTime;

    public int openGraphCDTime;

    public bool showAd;
    public int showAdInterval;

    public int showAdLevelContraint;

    // Backend config

    // Activity
     [System.Serializable]
     public class Activities
     {
         public int activityId;
         public long begin;
         public long end;
         public long displayEnd;
         public string instanceId;
     }
     public Activities activities;

    // CrossPro
     [System.Serializable]
     public class CrossPromoNew {
         // whether open CrossProNew
         public int open;
         // in which level to pop the UI
         public int popUpLevel;
         // The cool down time between two UI pops(minutes)
         public int cooldownMinutes;
         // Max pop up time
         public int maxPopTimes;

         [System.Serializable]
         public class App {
             public int priority;
             public string iconURL;
             public string desc;
             public string appName;
             public string appId;
             public string url;
             public string des;
             public string scheme;

             // Target reward type
             public int rType;
             
             // Target reward value
             public int rValue;

             // Platform
             public List<int> platforms;

             // Level range to show cross pro icon
             public int minLevel;
             public int maxLevel;
         }

         public List<App> apps;

         // Back up popup data
         [System.Serializable]
         public class AppBK {
             public int priority;
             public string iconURL;
             public string desc;
             public string appName;
             public string appId;
             public string url;
             public string des;
             public string scheme;

             // Target reward type
             public int rType;
             
             // Target reward value
             public int rValue;

             // Platform
             public List<int> platforms;
         }

         public List<AppBK> apps_bk;
     }

     public CrossPromoNew crossPromoNew;

}
