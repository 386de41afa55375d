// Stands in for the main-thread executors the SDKs carry (Facebook's FacebookGameObject, Google Mobile Ads'
// MobileAdsEventExecutor, ironSource's IronSourceEvents relay): SDK results are queued and delivered on a later frame.
// When the executor's object is gone (the world was reset), results still queued for the old world are dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PluginStandIns
{
    internal class PluginExecutor : MonoBehaviour
    {
        static PluginExecutor instance;
        static readonly List<Action> queue = new List<Action>();

        public static void Later(Action action)
        {
            if (instance == null)
            {
                if ((object)instance != null) queue.Clear();
                var go = new GameObject("PluginExecutor");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<PluginExecutor>();
            }
            queue.Add(action);
        }

        void Update()
        {
            var run = queue.ToArray();
            queue.Clear();
            foreach (var action in run)
            {
                try { action(); }
                catch (Exception e) { Debug.LogError(e.ToString()); }
            }
        }
    }
}
