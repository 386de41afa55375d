using System;
using System.Collections.Generic;
using UnityEngine;

// Cross-promotion of other apps (the promotion table). The current promotion is the open row of highest
// priority for this platform whose level the player has reached and whose app is not installed yet. Opening it
// opens its store url and is counted in storage.promotion; the promotion then waits in cur until its app is
// found installed, which pays its reward in diamonds once. An automatic open waits coolDown minutes after the
// last automatic one and coolDownLater minutes after that promotion was last opened.
public class PromotionManager : Singleton<PromotionManager>
{
    public TablePromotion GetCurrentPromotion()
    {
        int platform = DeviceHelper.GetPlatformCode(DeviceHelper.GetPlatformString());
        int highest = Utils.GetHighestLevelId();
        TablePromotion current = null;
        List<TablePromotion> list = TableManager.GetPromotionList();
        for (int i = 0; list != null && i < list.Count; i++)
        {
            TablePromotion promotion = list[i];
            if (promotion.isOpen == 1 && promotion.platform != null && Array.IndexOf(promotion.platform, platform) >= 0
                && highest >= promotion.level && (current == null || promotion.priority > current.priority) && !IsInstalled(promotion))
            {
                current = promotion;
            }
        }
        return current;
    }

    // Online only, since the store must open; first pays the rewards of promoted apps installed since.
    public bool CanOpenPromotion()
    {
        StoragePromotion storage = SingletonPersistent<StorageManager>.Instance.GetStorage().promotion;
        for (int i = storage.cur.Count - 1; i >= 0; i--)
        {
            TablePromotion promotion = TableManager.GetPromotion(item => item.appName == storage.cur[i]);
            if (promotion != null && IsInstalled(promotion))
            {
                storage.cur.RemoveAt(i);
                storage.IsDirty = true;
                if (promotion.reward > 0)
                {
                    Singleton<DiamondManager>.Instance.AddDiamond(promotion.reward, "promotion", false, promotion.id);
                }
            }
        }
        return !Singleton<LoginManager>.Instance.IsOffline(false);
    }

    public bool CanAutoOpen()
    {
        TablePromotion promotion = GetCurrentPromotion();
        if (promotion == null || promotion.autoOpen != 1)
        {
            return false;
        }
        StoragePromotion storage = SingletonPersistent<StorageManager>.Instance.GetStorage().promotion;
        StoragePromotionItem item = Array.Find(storage.promotions, entry => entry.n == promotion.appName);
        long now = Utils.TotalSeconds();
        return now - storage.lt >= promotion.coolDown * 60L && (item == null || now - item.t >= promotion.coolDownLater * 60L);
    }

    public void OpenPromotion(Action next, bool auto)
    {
        TablePromotion promotion = GetCurrentPromotion();
        if (promotion != null)
        {
            StoragePromotion storage = SingletonPersistent<StorageManager>.Instance.GetStorage().promotion;
            StoragePromotionItem item = Array.Find(storage.promotions, entry => entry.n == promotion.appName);
            if (item == null)
            {
                item = new StoragePromotionItem() { n = promotion.appName, i = promotion.id };
                storage.promotions = Utils.ArrayAdd(storage.promotions, item);
            }
            long now = Utils.TotalSeconds();
            item.c += 1;
            item.t = now;
            if (auto)
            {
                storage.lt = now;
            }
            if (!storage.cur.Contains(promotion.appName))
            {
                storage.cur.Add(promotion.appName);
                storage.IsDirty = true;
            }
            Application.OpenURL(promotion.url);
        }
        if (next != null)
        {
            next();
        }
    }

    private bool IsInstalled(TablePromotion promotion)
    {
        string identifier = Application.platform == RuntimePlatform.IPhonePlayer ? promotion.scheme : promotion.appId;
        return !string.IsNullOrEmpty(identifier) && Drarevex.SDK.GetInstance().osService.IsAppInstalled(identifier);
    }
}
