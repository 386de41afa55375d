/*
 * Holds the player's saved state as a Storage root made of section objects. The sections shown
 * here derive from StorageItem: their public underscore fields are what JsonUtility writes, and
 * every property setter sets IsDirty. Storage fans each call out to its sections. IsDirty and the
 * IsAutoDirty getter report whether any section is flagged, and the IsAutoDirty setter pushes one
 * value to all of them. MergeDirty and CacheAndResetDirty are forwarded to every section, and
 * array-holding sections forward them on to their elements. ToJson writes the whole tree, while
 * ToJsonLite writes only dirty sections into one object keyed "storage.<section>".
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// 本地Storage类
/// </summary>
[Serializable]
public class Storage
{
    /// <summary>
    /// Every section is created by its initializer, so the methods below call into the sections
    /// with no null checks.
    /// </summary>
    public StorageCurrency currency = new StorageCurrency();
    public StorageMapProxy mapProxy = new StorageMapProxy();
    public StorageAvatar avatar = new StorageAvatar();
    public StorageSocial social = new StorageSocial();
    public StorageTask task = new StorageTask();
    public StorageAchieve achieve = new StorageAchieve();
    public StorageGlobal global = new StorageGlobal();
    public StorageGuide guide = new StorageGuide();
    public StorageDailyBouns bouns = new StorageDailyBouns();
    public StorageAd ad = new StorageAd();
    public StorageUpgrade upgrade = new StorageUpgrade();
    public StorageBasic basic = new StorageBasic();
    public StorageDevice device = new StorageDevice();
    /// <summary>
    /// SettingPlatform.OnRateUs reads this section through StorageManager and sets its liked value.
    /// </summary>
    public StorageRateUs rate = new StorageRateUs();
    public StorageLikeUs like = new StorageLikeUs();
    public StorageFbBind fbbind = new StorageFbBind();
    public StorageGift gift = new StorageGift();
    public StorageVipCustomer vipc = new StorageVipCustomer();
    public StoragePromotion promotion = new StoragePromotion();

    /// <summary>
    /// Forwards to every section in field order; what gets cached is decided by each section's
    /// override and the StorageItem base. A section field added to this class must also be added
    /// here, in MergeDirty, IsDirty, both halves of IsAutoDirty and ToJsonLite. Otherwise its
    /// changes are neither reported nor written by ToJsonLite.
    /// </summary>
    public void CacheAndResetDirty()
    {
        currency.CacheAndResetDirty();
        mapProxy.CacheAndResetDirty();
        avatar.CacheAndResetDirty();
        social.CacheAndResetDirty();
        task.CacheAndResetDirty();
        achieve.CacheAndResetDirty();
        global.CacheAndResetDirty();
        guide.CacheAndResetDirty();
        bouns.CacheAndResetDirty();
        ad.CacheAndResetDirty();
        upgrade.CacheAndResetDirty();
        basic.CacheAndResetDirty();
        device.CacheAndResetDirty();
        rate.CacheAndResetDirty();
        like.CacheAndResetDirty();
        fbbind.CacheAndResetDirty();
        gift.CacheAndResetDirty();
        vipc.CacheAndResetDirty();
        promotion.CacheAndResetDirty();
    }

    /// <summary>
    /// Counterpart of CacheAndResetDirty, forwarded to the same sections in the same order. The
    /// merging itself lives in each section's override and the StorageItem base.
    /// </summary>
    public void MergeDirty()
    {
        currency.MergeDirty();
        mapProxy.MergeDirty();
        avatar.MergeDirty();
        social.MergeDirty();
        task.MergeDirty();
        achieve.MergeDirty();
        global.MergeDirty();
        guide.MergeDirty();
        bouns.MergeDirty();
        ad.MergeDirty();
        upgrade.MergeDirty();
        basic.MergeDirty();
        device.MergeDirty();
        rate.MergeDirty();
        like.MergeDirty();
        fbbind.MergeDirty();
        gift.MergeDirty();
        vipc.MergeDirty();
        promotion.MergeDirty();
    }

    /// <summary>
    /// Stops at the first dirty section in field order, so later sections' getters run only while
    /// every earlier one is clean. For example, if only rate is dirty, currency through device all
    /// return false and rate ends the scan with true. The StorageAchieve and StorageAd getters also
    /// walk their arrays, so achieve and ad are the sections whose checks loop over elements.
    /// </summary>
    public bool IsDirty()
    {
        if (currency.IsDirty)
        {
            return true;
        }

        if (mapProxy.IsDirty)
        {
            return true;
        }

        if (avatar.IsDirty)
        {
            return true;
        }

        if (social.IsDirty)
        {
            return true;
        }

        if (task.IsDirty)
        {
            return true;
        }

        if (achieve.IsDirty)
        {
            return true;
        }

        if (global.IsDirty)
        {
            return true;
        }

        if (guide.IsDirty)
        {
            return true;
        }

        if (bouns.IsDirty)
        {
            return true;
        }

        if (ad.IsDirty)
        {
            return true;
        }

        if (upgrade.IsDirty)
        {
            return true;
        }

        if (basic.IsDirty)
        {
            return true;
        }

        if (device.IsDirty)
        {
            return true;
        }

        if (rate.IsDirty)
        {
            return true;
        }

        if (like.IsDirty)
        {
            return true;
        }

        if (fbbind.IsDirty)
        {
            return true;
        }

        if (gift.IsDirty)
        {
            return true;
        }

        if (vipc.IsDirty)
        {
            return true;
        }

        if (promotion.IsDirty)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The getter is true as soon as any section reports IsAutoDirty, checked in the same order as
    /// IsDirty. The setter writes one value into every section. For achieve and ad, that value also
    /// reaches each array element present at that moment. Elements assigned later keep whatever
    /// flag they carry.
    /// </summary>
    public bool IsAutoDirty 
    {
        get
        {
            if (currency.IsAutoDirty)
            {
                return true;
            }

            if (mapProxy.IsAutoDirty)
            {
                return true;
            }

            if (avatar.IsAutoDirty)
            {
                return true;
            }

            if (social.IsAutoDirty)
            {
                return true;
            }

            if (task.IsAutoDirty)
            {
                return true;
            }

            if (achieve.IsAutoDirty)
            {
                return true;
            }

            if (global.IsAutoDirty)
            {
                return true;
            }

            if (guide.IsAutoDirty)
            {
                return true;
            }

            if (bouns.IsAutoDirty)
            {
                return true;
            }

            if (ad.IsAutoDirty)
            {
                return true;
            }

            if (upgrade.IsAutoDirty)
            {
                return true;
            }

            if (basic.IsAutoDirty)
            {
                return true;
            }

            if (device.IsAutoDirty)
            {
                return true;
            }

            if (rate.IsAutoDirty)
            {
                return true;
            }

            if (like.IsAutoDirty)
            {
                return true;
            }

            if (fbbind.IsAutoDirty)
            {
                return true;
            }

            if (gift.IsAutoDirty)
            {
                return true;
            }

            if (vipc.IsAutoDirty)
            {
                return true;
            }

            if (promotion.IsAutoDirty)
            {
                return true;
            }

            return false;
        }
        set
        {
            currency.IsAutoDirty = value;
            mapProxy.IsAutoDirty = value;
            avatar.IsAutoDirty = value;
            social.IsAutoDirty = value;
            task.IsAutoDirty = value;
            achieve.IsAutoDirty = value;
            global.IsAutoDirty = value;
            guide.IsAutoDirty = value;
            bouns.IsAutoDirty = value;
            ad.IsAutoDirty = value;
            upgrade.IsAutoDirty = value;
            basic.IsAutoDirty = value;
            device.IsAutoDirty = value;
            rate.IsAutoDirty = value;
            like.IsAutoDirty = value;
            fbbind.IsAutoDirty = value;
            gift.IsAutoDirty = value;
            vipc.IsAutoDirty = value;
            promotion.IsAutoDirty = value;
        }
    }

    /// <summary>
    /// JsonUtility serializes fields, not properties, so the text holds the underscore fields such
    /// as _steps and _adResetTime. Every section is written whether or not anything is dirty.
    /// </summary>
    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }

    /// <summary>
    /// Builds one dictionary entry per dirty section, with that section's full JsonUtility text as
    /// the value. A single changed property therefore still writes the whole section. When no
    /// section is dirty the dictionary stays empty and the result is "{}".
    /// </summary>
    public string ToJsonLite()
    {
        Dictionary<string, object> items = new Dictionary<string, object>();
        if (currency.IsDirty)
        {
            items.Add("storage.currency", JsonUtility.ToJson(currency));
        }

        if (mapProxy.IsDirty)
        {
            // mapProxy is the one section not added as a single entry here. It is given the
            // "storage.mapProxy" key prefix and the same dictionary instead.
            mapProxy.ToJsonLite("storage.mapProxy", items);
        }

        if (avatar.IsDirty)
        {
            items.Add("storage.avatar", JsonUtility.ToJson(avatar));
        }

        if (social.IsDirty)
        {
            items.Add("storage.social", JsonUtility.ToJson(social));
        }

        if (task.IsDirty)
        {
           // Keys are fixed strings; Dictionary.Add would throw if a key were added twice, so each
           // section must keep a distinct key.
           items.Add("storage.task", JsonUtility.ToJson(task));
        }

        if (achieve.IsDirty)
        {
            items.Add("storage.achieve", JsonUtility.ToJson(achieve));
        }

        if (global.IsDirty)
        {
            items.Add("storage.global", JsonUtility.ToJson(global));
        }

        if (guide.IsDirty)
        {
           items.Add("storage.guide", JsonUtility.ToJson(guide));
        }

        if (bouns.IsDirty)
        {
            items.Add("storage.bouns", JsonUtility.ToJson(bouns));
        }

        if (ad.IsDirty)
        {
            items.Add("storage.ad", JsonUtility.ToJson(ad));
        }

        if (upgrade.IsDirty)
        {
            items.Add("storage.upgrade", JsonUtility.ToJson(upgrade));
        }

        if (basic.IsDirty)
        {
            items.Add("storage.basic", JsonUtility.ToJson(basic));
        }

        if (device.IsDirty)
        {
            items.Add("storage.device", JsonUtility.ToJson(device));
        }

        if (rate.IsDirty)
        {
            items.Add("storage.rate", JsonUtility.ToJson(rate));
        }

        if (like.IsDirty)
        {
            items.Add("storage.like", JsonUtility.ToJson(like));
        }

        if (fbbind.IsDirty)
        {
            items.Add("storage.fbbind", JsonUtility.ToJson(fbbind));
        }

        if (gift.IsDirty)
        {
            items.Add("storage.gift", JsonUtility.ToJson(gift));
        }

        if (vipc.IsDirty)
        {
            items.Add("storage.vipc", JsonUtility.ToJson(vipc));
        }

        if (promotion.IsDirty)
        {
            items.Add("storage.promotion", JsonUtility.ToJson(promotion));
        }

        // The JSON object is assembled by hand because the values are already JSON text and must
        // not be quoted again.
        return _ToJsonLite(items);
    }

    /// <summary>
    /// Wraps the entries in braces. Each key is written between quotes as it stands, with no
    /// escaping, so keys must not contain quotes. Each value is appended through its ToString
    /// without quotes, so it must already be JSON text. For example, one entry with key
    /// storage.gift and value {…} gives {"storage.gift":{…}}.
    /// </summary>
    private string _ToJsonLite(Dictionary<string, object> items)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("{");
        // isFirst stays false until one entry has been written. From then on it is true, and each
        // following entry starts with a comma, so two entries A and B give {"A":…,"B":…}.
        bool isFirst = false;

        foreach (KeyValuePair<string, object> kv in items)
        {
            if (isFirst)
            {
                //不是第一个字段，额外增加一个“，”
                sb.Append(",");
            }

            sb.Append("\"");
            sb.Append(kv.Key);
            sb.Append("\":");
            sb.Append(kv.Value);
            isFirst = true;
        }

        sb.Append("}");
        return sb.ToString();
    }
}

/// <summary>
/// 成就
/// </summary>
[Serializable]
public class StorageAchieve : StorageItem
{
    /// <summary>
    /// Starts as an empty array rather than null. The steps setter can still store null, which is
    /// why every loop below checks for it.
    /// </summary>
    public StorageAchieveItem[] _steps = new StorageAchieveItem[0];

    /// <summary>
    /// Only replacing the whole array sets this section's own flag. Assigning steps[i], or changing
    /// an element through its setters, leaves that flag alone; such element changes surface through
    /// the IsDirty getter's scan instead.
    /// </summary>
    public StorageAchieveItem[] steps
    {
        set
        {
            IsDirty = true;
            _steps = value;
        }
        get
        {
            return _steps;
        }
    }

    /// <summary>
    /// The setter writes only this object's flag and never touches the elements. The getter is true
    /// if that flag or any element's flag is set. So after IsDirty = false, the getter still
    /// returns true while any step remains dirty.
    /// </summary>
    public override bool IsDirty
    {
        set
        {
            base.flag.isDirty = value;
        }
        get
        {
            if (base.flag.isDirty)
            {
                return true;
            }

            if (steps != null)
            {
                for(int i = 0; i<steps.Length; i++)
                {
                    if (steps[i].IsDirty)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Unlike IsDirty, the setter pushes the value into each current element as well. Setting false
    /// therefore clears the whole subtree as it exists at that moment.
    /// </summary>
    public override bool IsAutoDirty
    {
        set
        {
            base.flag.isAutoDirty = value;

            if (steps != null)
            {
                for (int i = 0; i < steps.Length; i++)
                {
                    steps[i].IsAutoDirty = value;
                }
            }
        }
        get
        {
            if (base.flag.isAutoDirty)
            {
                return true;
            }

            if (steps != null)
            {
                for (int i = 0; i < steps.Length; i++)
                {
                    if (steps[i].IsAutoDirty)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    public override void MergeDirty()
    {
        // The base merge runs first, then each element's in array order; a null array leaves only
        // the base step.
        base.MergeDirty();

        if(steps != null)
        {
            for (int i = 0; i < steps.Length; i++)
            {
                steps[i].MergeDirty();
            }
        }
    }

    public override void CacheAndResetDirty()
    {
        // Same order as MergeDirty: base first, then each element.
        base.CacheAndResetDirty();

        if (steps != null)
        {
            for (int i = 0; i < steps.Length; i++)
            {
                steps[i].CacheAndResetDirty();
            }
        }
    }
}

/// <summary>
/// 成就
/// </summary>
[Serializable]
public class StorageAchieveItem : StorageItem
{
    /// <summary>
    /// The public fields are what JsonUtility stores. Writing them directly does not set IsDirty,
    /// while the id, step and v setters do.
    /// </summary>
    public int _id;
    public int _step;
    public int _v;

    public int id
    {
        set
        {
            IsDirty = true;
            _id = value;
        }
        get
        {
            return _id;
        }
    }

    public int step
    {
        set
        {
            IsDirty = true;
            _step = value;
        }
        get
        {
            return _step;
        }
    }

    public int v
    {
        set
        {
            IsDirty = true;
            _v = value;
        }
        get
        {
            return _v;
        }
    }

    /// <summary>
    /// This is a leaf item, so both flags reflect base.flag alone; there are no children to scan.
    /// </summary>
    public override bool IsDirty
    {
        set
        {
            base.flag.isDirty = value;
        }
        get
        {
            if (base.flag.isDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override bool IsAutoDirty
    {
        set
        {
            base.flag.isAutoDirty = value;
        }
        get
        {
            if (base.flag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override void MergeDirty()
    {
        base.MergeDirty();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
    }
}

/// <summary>
/// 广告
/// </summary>
[Serializable]
public class StorageAd : StorageItem
{
    /// <summary>
    /// Both arrays start empty rather than null, and _adResetTime starts at -1 rather than 0 until
    /// adResetTime is assigned.
    /// </summary>
    public StorageAdItem[] _adCount = new StorageAdItem[0];
    public StorageAdItem[] _rewardCount = new StorageAdItem[0];
    public long _adResetTime = -1;

    /// <summary>
    /// Replacing either array through its setter sets the section flag. Edits to single elements
    /// are seen only by the IsDirty getter's scan.
    /// </summary>
    public StorageAdItem[] adCount
    {
        set
        {
            IsDirty = true;
            _adCount = value;
        }
        get
        {
            return _adCount;
        }
    }

    public StorageAdItem[] rewardCount
    {
        set
        {
            IsDirty = true;
            _rewardCount = value;
        }
        get
        {
            return _rewardCount;
        }
    }

    public long adResetTime
    {
        set
        {
            IsDirty = true;
            _adResetTime = value;
        }
        get
        {
            return _adResetTime;
        }
    }

    /// <summary>
    /// The getter is true on the own flag, or on the first dirty element found in adCount and then
    /// in rewardCount. As in StorageAchieve, the setter writes only the own flag.
    /// </summary>
    public override bool IsDirty
    {
        set
        {
            base.flag.isDirty = value;
        }
        get
        {
            if (base.flag.isDirty)
            {
                return true;
            }

            if (adCount != null)
            {
                for (int i = 0; i < adCount.Length; i++)
                {
                    if (adCount[i].IsDirty)
                    {
                        return true;
                    }
                }
            }

            if (rewardCount != null)
            {
                for (int i = 0; i < rewardCount.Length; i++)
                {
                    if (rewardCount[i].IsDirty)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// The setter writes the own flag and every current element of both arrays. The getter scans in
    /// the same order as IsDirty.
    /// </summary>
    public override bool IsAutoDirty
    {
        set
        {
            base.flag.isAutoDirty = value;

            if (adCount != null)
            {
                for (int i = 0; i < adCount.Length; i++)
                {
                    adCount[i].IsAutoDirty = value;
                }
            }

            if (rewardCount != null)
            {
                for (int i = 0; i < rewardCount.Length; i++)
                {
                    rewardCount[i].IsAutoDirty = value;
                }
            }
        }
        get
        {
            if (base.flag.isAutoDirty)
            {
                return true;
            }

            if (adCount != null)
            {
                for (int i = 0; i < adCount.Length; i++)
                {
                    if (adCount[i].IsAutoDirty)
                    {
                        return true;
                    }
                }
            }

            if (rewardCount != null)
            {
                for (int i = 0; i < rewardCount.Length; i++)
                {
                    if (rewardCount[i].IsAutoDirty)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    public override void MergeDirty()
    {
        // The order is base, then adCount elements, then rewardCount elements; each null array is
        // skipped.
        base.MergeDirty();

        if (adCount != null)
        {
            for (int i = 0; i < adCount.Length; i++)
            {
                adCount[i].MergeDirty();
            }
        }

        if (rewardCount != null)
        {
            for (int i = 0; i < rewardCount.Length; i++)
            {
                rewardCount[i].MergeDirty();
            }
        }
    }

    public override void CacheAndResetDirty()
    {
        // Same order as MergeDirty, with the same null skips.
        base.CacheAndResetDirty();

        if (adCount != null)
        {
            for (int i = 0; i < adCount.Length; i++)
            {
                adCount[i].CacheAndResetDirty();
            }
        }

        if (rewardCount != null)
        {
            for (int i = 0; i < rewardCount.Length; i++)
            {
                rewardCount[i].CacheAndResetDirty();
            }
        }
    }
}

/// <summary>
/// 广告
/// </summary>
[Serializable]
public class StorageAdItem : StorageItem
{
    /// <summary>
    /// Each setter below sets IsDirty before storing the value, even when the new value equals the
    /// old one. Writing 5 over 5 still marks the item dirty.
    /// </summary>
    public int _id;
    public int _time;

    public int id
    {
        set
        {
            IsDirty = true;
            _id = value;
        }
        get
        {
            return _id;
        }
    }

    public int time
    {
        set
        {
            IsDirty = true;
            _time = value;
        }
        get
        {
            return _time;
        }
    }

    public override bool IsDirty
    {
        set
        {
            base.flag.isDirty = value;
        }
        get
        {
            if (base.flag.isDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override bool IsAutoDirty
    {
        set
        {
            base.flag.isAutoDirty = value;
        }
        get
        {
            if (base.flag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override void MergeDirty()
    {
        base.MergeDirty();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
    }
}

/// <summary>
/// 道具展示
/// </summary>
[Serializable]
public class StorageAvatar : StorageItem
{
    public int _clothes;
    public int _hair;
    /// <summary>
    /// The lists start empty. Only assigning a whole list through a property setter marks the
    /// avatar dirty. Add, Remove or Clear on the list returned by adorns, csowned, asowned or
    /// hsowned change the data without setting IsDirty.
    /// </summary>
    public List<int> _adorns = new List<int>();
    public List<int> _csowned = new List<int>();
    public List<int> _asowned = new List<int>();
    public List<int> _hsowned = new List<int>();

    public int clothes
    {
        set
        {
            IsDirty = true;
            _clothes = value;
        }
        get
        {
            return _clothes;
        }
    }

    public List<int> adorns
    {
        set
        {
            IsDirty = true;
            _adorns = value;
        }
        get
        {
            return _adorns;
        }
    }

    public int hair
    {
        set
        {
            IsDirty = true;
            _hair = value;
        }
        get
        {
            return _hair;
        }
    }

    public List<int> csowned
    {
        set
        {
            IsDirty = true;
            _csowned = value;
        }
        get
        {
            return _csowned;
        }
    }

    public List<int> asowned
    {
        set
        {
            IsDirty = true;
            _asowned = value;
        }
        get
        {
            return _asowned;
        }
    }

    public List<int> hsowned
    {
        set
        {
            IsDirty = true;
            _hsowned = value;
        }
        get
        {
            return _hsowned;
        }
    }

    /// <summary>
    /// There are no child items, so dirtiness comes from base.flag alone. In-place list edits are
    /// not seen here.
    /// </summary>
    public override bool IsDirty
    {
        set
        {
            base.flag.isDirty = value;
        }
        get
        {
            if (base.flag.isDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override bool IsAutoDirty
    {
        set
        {
            base.flag.isAutoDirty = value;
        }
        get
        {
            if (base.flag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override void MergeDirty()
    {
        base.MergeDirty();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
    }
}

/// <summary>
/// 基本信息
/// </summary>
[Serializable]
public class StorageBasic : StorageItem
{
    /// <summary>
    /// The string fields have no initializer, so they stay null until their setters assign them.
    /// </summary>
    public string _fbId;
    public string _fbName;
    public string _fbEmail;

    public string _deviceId;
    /// <summary>
    /// The friend counts start at 0; writing either one through its setter marks the whole basic
    /// section dirty.
    /// </summary>
    public int _inFriends;
    public int _outFriends;

    public string fbId
    {
        set
        {
            IsDirty = true;
            _fbId = value;
        }
        get
        {
            return _fbId;
        }
    }

    public string fbName
    {
        set
        {
            IsDirty = true;
            _fbName = value;
        }
        get
        {
            return _fbName;
        }
    }

    public string fbEmail
    {
        set
        {
            IsDirty = true;
            _fbEmail = value;
        }
        get
        {
            return _fbEmail;
        }
    }

    public string deviceId
    {
        set
        {
            IsDirty = true;
            _deviceId = value;
        }
        get
        {
            return _deviceId;
        }
    }

    public int inFriends
    {
        set
        {
            IsDirty = true;
            _inFriends = value;
        }
        get
        {
            return _inFriends;
        }
    }

    public int outFriends
    {
        set
        {
            IsDirty = true;
            _outFriends = value;
        }
        get
        {
            return _outFriends;
        }
    }

    /// <summary>
    /// The section is a leaf: both flags come from base.flag only, like the other single-object
    /// sections below.
    /// </summary>
    public override bool IsDirty
    {
        set
        {
            base.flag.isDirty = value;
        }
        get
        {
            if (base.flag.isDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override bool IsAutoDirty
    {
        set
        {
            base.flag.isAutoDirty = value;
        }
        get
        {
            if (base.flag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override void MergeDirty()
    {
        base.MergeDirty();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
    }
}

/// <summary>
/// 内容
/// </summary>
[Serializable]
public class StorageContent : StorageItem
{
    public int _id;
    /// <summary>
    /// _lv starts at 1, not 0, so a fresh item reports level 1 through lv without any setter call.
    /// The default alone therefore does not set IsDirty.
    /// </summary>
    public int _lv = 1;

    public int id
    {
        set
        {
            IsDirty = true;
            _id = value;
        }
        get
        {
            return _id;
        }
    }

    public int lv
    {
        set
        {
            IsDirty = true;
            _lv = value;
        }
        get
        {
            return _lv;
        }
    }

    public override bool IsDirty
    {
        set
        {
            base.flag.isDirty = value;
        }
        get
        {
            if (base.flag.isDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override bool IsAutoDirty
    {
        set
        {
            base.flag.isAutoDirty = value;
        }
        get
        {
            if (base.flag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override void MergeDirty()
    {
        base.MergeDirty();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
    }
}

/// <summary>
/// 每日登录
/// </summary>
[Serializable]
public class StorageDailyBouns : StorageItem
{
    /// <summary>
    /// All three fields start at 0. The section flag is set on any write through time, day or
    /// maxDay, whatever the value.
    /// </summary>
    public long _time;
    public int _day;
    public int _maxDay;

    public long time
    {
        set
        {
            IsDirty = true;
            _time = value;
        }
        get
        {
            return _time;
        }
    }

    public int day
    {
        set
        {
            IsDirty = true;
            _day = value;
        }
        get
        {
            return _day;
        }
    }

    public int maxDay
    {
        set
        {
            IsDirty = true;
            _maxDay = value;
        }
        get
        {
            return _maxDay;
        }
    }

    public override bool IsDirty
    {
        set
        {
            base.flag.isDirty = value;
        }
        get
        {
            if (base.flag.isDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override bool IsAutoDirty
    {
        set
        {
            base.flag.isAutoDirty = value;
        }
        get
        {
            if (base.flag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override void MergeDirty()
    {
        base.MergeDirty();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
    }
}

/// <summary>
/// 设备信息
/// </summary>
[Serializable]
public class StorageDevice : StorageItem
{
    public string _region;
    /// <summary>
    /// _mem is a long while _pt and _deviceType are ints; JsonUtility writes each under its field
    /// name.
    /// </summary>
    public long _mem;
    public string _model;
    public string _locale;
    public string _origlocale;
    public int _pt;
    public string _adid;
    public int _deviceType;
    /// <summary>
    /// _ispad starts at -1 rather than 0, so the unset default differs from an explicit 0 written
    /// through ispad.
    /// </summary>
    public int _ispad = -1;

    public string region
    {
        set
        {
            IsDirty = true;
            _region = value;
        }
        get
        {
            return _region;
        }
    }

    public long mem
    {
        set
        {
            IsDirty = true;
            _mem = value;
        }
        get
        {
            return _mem;
        }
    }

    public string model
    {
        set
        {
            IsDirty = true;
            _model = value;
        }
        get
        {
            return _model;
        }
    }

    public string locale
    {
        set
        {
            IsDirty = true;
            _locale = value;
        }
        get
        {
            return _locale;
        }
    }

    public string origlocale
    {
        set
        {
            IsDirty = true;
            _origlocale = value;
        }
        get
        {
            return _origlocale;
        }
    }

    public int pt
    {
        set
        {
            IsDirty = true;
            _pt = value;
        }
        get
        {
            return _pt;
        }
    }

    public string adid
    {
        set
        {
            IsDirty = true;
            _adid = value;
        }
        get
        {
            return _adid;
        }
    }

    public int deviceType
    {
        set
        {
            IsDirty = true;
            _deviceType = value;
        }
        get
        {
            return _deviceType;
        }
    }

    public int ispad
    {
        set
        {
            IsDirty = true;
            _ispad = value;
        }
        get
        {
            return _ispad;
        }
    }

    /// <summary>
    /// As in the other leaf sections, reading IsDirty reports base.flag only, and setting it writes
    /// that flag alone.
    /// </summary>
    public override bool IsDirty
    {
        set
        {
            base.flag.isDirty = value;
        }
        get
        {
            if (base.flag.isDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override bool IsAutoDirty
    {
        set
        {
            base.flag.isAutoDirty = value;
        }
        get
        {
            if (base.flag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override void MergeDirty()
    {
        base.MergeDirty();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
    }
}

/// <summary>
/// A single-value section: the reward setter marks it dirty, and as a leaf its flags come only from
/// base.flag.
/// </summary>
[Serializable]
public class StorageFbBind : StorageItem
{
    public int _reward;

    public int reward
    {
        set
        {
            IsDirty = true;
            _reward = value;
        }
        get
        {
            return _reward;
        }
    }

    public override bool IsDirty
    {
        set
        {
            base.flag.isDirty = value;
        }
        get
        {
            if (base.flag.isDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override bool IsAutoDirty
    {
        set
        {
            base.flag.isAutoDirty = value;
        }
        get
        {
            if (base.flag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override void MergeDirty()
    {
        base.MergeDirty();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
    }
}

/// <summary>
/// 食物
/// </summary>
[Serializable]
public class StorageFood : StorageItem
{
    public int _id;
    /// <summary>
    /// Same shape as StorageContent: _lv defaults to 1, and that default alone does not set IsDirty
    /// until lv is assigned.
    /// </summary>
    public int _lv = 1;

    public int id
    {
        set
        {
            IsDirty = true;
            _id = value;
        }
        get
        {
            return _id;
        }
    }

    public int lv
    {
        set
        {
            IsDirty = true;
            _lv = value;
        }
        get
        {
            return _lv;
        }
    }

    /// <summary>
    /// Leaf item: the getter and setter both go straight to base.flag, so nothing else can make it
    /// report dirty.
    /// </summary>
    public override bool IsDirty
    {
        set
        {
            base.flag.isDirty = value;
        }
        get
        {
            if (base.flag.isDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override bool IsAutoDirty
    {
        set
        {
            base.flag.isAutoDirty = value;
        }
        get
        {
            if (base.flag.isAutoDirty)
            {
                return true;
            }

            return false;
        }
    }

    public override void MergeDirty()
    {
        base.MergeDirty();
    }

    public override void CacheAndResetDirty()
    {
        base.CacheAndResetDirty();
    }
}
