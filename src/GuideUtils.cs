/*
 * Static helpers over the saved list of finished guide ids: query or record a finished guide, and
 * decide whether a guide should trigger now.
 */
using UnityEngine;

public class GuideUtils
{
    public static bool IsGuideFinished(UIGuideStep guide)
    {
        return StorageManager.Instance.GetStorage().guide.steps.Contains((int)guide);
    }

    /// <summary>
    /// Adds the id once and flags the guide storage dirty; a repeat call changes nothing.
    /// </summary>
    public static void FinishGuide(UIGuideStep guide)
    {
        if (!StorageManager.Instance.GetStorage().guide.steps.Contains((int)guide))
        {
            StorageManager.Instance.GetStorage().guide.steps.Add((int)guide);
            //上传dirty 
            StorageManager.Instance.GetStorage().guide.IsDirty = true;
        }
    }

    /// <summary>
    /// True only when the guide is not yet finished, its table row exists, the map named by its
    /// triggerValue has storage, and that map's newest level equals the row's level. E.g. a guide
    /// for map 2 level 3 triggers while map 2's newest level is 3.
    /// </summary>
    public static bool IsGuideTrigged(UIGuideStep step)
    {
        Storage s = StorageManager.Instance.GetStorage();
        if (!s.guide.steps.Contains((int)step))
        {
            TableGuide stepTable = TableManager.GetGuideByID((int)step);
            if (stepTable != null)
            {
                MapLevel ml = MapLevel.Parse(stepTable.triggerValue);
                StorageMap sm = s.mapProxy.GetStorageMap(ml.mapId);
                if (sm != null)
                {
                    int level = sm.GetNewestLevel();
                    if (level == ml.levelId)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }
}
