/*
 * Runs the island's startup preload as a numbered step machine, where each PreLoad call handles
 * the step passed in and returns the step reached. Steps 1, 5 and 7 start asynchronous loads, park
 * _progress on the next waiting step and let a completion callback add one. Steps 2, 6 and 8 just
 * return _progress until that callback has fired.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 大岛初始化预加载处理器
/// </summary>
public class IslandLoader
{
    private static int _progress = 0;

    public static int PreLoad(int progress)
    {
        switch (progress)
        {
            case 1: // 加载Island的主场景及ui
                // _progress is set before the load starts, so a callback that fires straight away
                // still moves it from 2 to 3 instead of being overwritten.
                _progress = 2;
                ResourceManager.LoadUI("Island/Prefabs/island_scene", delegate(GameObject obj)
                {
                    _progress++;
                    // 设置相机
                    if (obj)
                    {
                        Canvas canvas = obj.GetComponentInChildren<Canvas>();
                        if (canvas != null)
                        {
                            canvas.worldCamera = Camera.main;
                        }
                    }
                });
                break;
            case 2: // 等待UI加载完成
                break;
            case 3: // 等待隔离岛单例完成
                // Returns directly without touching _progress: 3 while the singleton is missing,
                // then 4, which the default branch turns into 5.
                return SingletonOnce<IslandController>.Instance != null ? 4 : 3;
            case 5: // 需要初始化的组件
                _progress = 6;
                SingletonOnce<IslandController>.Instance.PreLoad(delegate() { _progress++; });
                break;
            case 6: // 等待所有组件初始化
                break;
            case 7: // 加载Island-preload-group
                _progress = 8;
                {
                    // 预加载分组
                    List<string> groups = new List<string>();
                    // 组装数据
                    List<TableResources> list = TableManager.GetResourcesList();
                    for (int i = 0; i < list.Count; i++)
                    {
                        TableResources res = list[i];
                        // Only preload rows count, and each group name is added once however many
                        // rows share it.
                        if (!res.preload || groups.Contains(res.group)) continue;
                        groups.Add(res.group);
                    }
                    ResourceManager.LoadGroupBundles(groups, delegate() { _progress++; });
                }
                break;
            case 8: // 等待依赖组件加载完毕
                break;
            default: // 推进流程
                // Below 9 the step advances by one (0 goes to 1, 4 goes to 5); from 9 on it jumps
                // by ten, e.g. 9 returns 19.
                if (progress < 9)
                {
                    _progress = progress + 1;
                } else {
                    _progress = progress + 10;
                }
                break;
        }
        return _progress;
    }

    /// <summary>
    /// 预加载完成
    /// </summary>
    public static void OnPreLoadFinished()
    {
        SingletonPersistent<AdsMan>.Instance.Init();
    }
}
