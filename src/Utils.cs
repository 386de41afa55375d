/*
 * Static helpers in five groups: time conversions between Unix counts and DateTime, null-tolerant
 * array helpers with a weighted random pick, level progress read from storage, reward packs, and
 * an Animator jump. Unix counts start at the UTC epoch, while day numbers and returned DateTimes
 * are local. A reward pack is drawn in full first. Then each prop is given and shown in its own
 * message box, and the next prop follows only after the box before it is confirmed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.U2D;

public static class Utils
{
    private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    #region time

    public static DateTime Now()
    {
        return DateTime.Now;
    }

    // Unix time.
    public static long TotalSeconds()
    {
        return (long)(DateTime.UtcNow - EPOCH).TotalSeconds;
    }

    public static long TotalMilliseconds()
    {
        return (long)(DateTime.UtcNow - EPOCH).TotalMilliseconds;
    }

    public static double PastTime(DateTime since)
    {
        // Measured against local DateTime.Now, so since is read as a local time; a since of one
        // minute ago gives about 60, and a future one gives a negative value.
        return (DateTime.Now - since).TotalSeconds;
    }

    public static double Countdown(DateTime until)
    {
        return (until - DateTime.Now).TotalSeconds;
    }

    public static DateTime ParseTimeFromNow(long seconds)
    {
        return DateTime.Now.AddSeconds(seconds);
    }

    public static DateTime ParseTimeMilliSecond(long milliseconds)
    {
        return EPOCH.AddMilliseconds(milliseconds).ToLocalTime();
    }

    public static string GetDateString()
    {
        return DateTime.Now.ToString("yyyyMMddHHmmss");
    }

    // Unix time of the coming local midnight.
    public static long GetTomorrowTimestamp()
    {
        // Local midnight tomorrow is turned to UTC and counted from the epoch; in a UTC+8 zone it
        // falls 8 hours before the UTC midnight of that date.
        return (long)(DateTime.Today.AddDays(1).ToUniversalTime() - EPOCH).TotalSeconds;
    }

    // Seconds of an ISO 8601 time as JavaScript writes it, e.g. "2018-05-04T08:30:00.000Z".
    public static long GetTimestampFromJSISOTime(string isoTime)
    {
        // AssumeUniversal reads a zoneless string as UTC, so the same seconds result with or
        // without the Z. The cast cuts off fractions of a second, and an unreadable string throws
        // from DateTime.Parse.
        DateTime time = DateTime.Parse(isoTime, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        return (long)(time - EPOCH).TotalSeconds;
    }

    // Days are counted in local time.
    public static int GetDayBySeconds(long seconds)
    {
        // Counts whole local days since the epoch date: in a UTC-5 zone, 3 hours after the epoch
        // is still the previous local day and gives -1. IsSameDay and GetDayInterval compare these
        // numbers.
        return (int)(EPOCH.AddSeconds(seconds).ToLocalTime().Date - EPOCH.Date).TotalDays;
    }

    public static int GetDayByMillSeconds(long milliseconds)
    {
        return GetDayBySeconds(milliseconds / 1000);
    }

    public static bool IsSameDay(long secondsA, long secondsB)
    {
        return GetDayBySeconds(secondsA) == GetDayBySeconds(secondsB);
    }

    public static bool IsSameDayByMillSeconds(long millisecondsA, long millisecondsB)
    {
        return GetDayByMillSeconds(millisecondsA) == GetDayByMillSeconds(millisecondsB);
    }

    public static int GetDayInterval(long secondsTo, long secondsFrom)
    {
        // Counts calendar days, not 24-hour spans: 23:59 and 00:01 of the next local day are 1
        // apart.
        return GetDayBySeconds(secondsTo) - GetDayBySeconds(secondsFrom);
    }

    // Fills "%hh", "%mm" and "%ss"; without "%hh" the minutes hold the whole hours too.
    public static string GetTimeString(string format, int seconds)
    {
        // A negative time shows as zeros.
        if (seconds < 0)
        {
            seconds = 0;
        }
        bool hasHours = format.Contains("%hh");
        // Example: 3725 seconds with "%hh:%mm:%ss" gives 01:02:05; with "%mm:%ss" it gives 62:05.
        int minutes = hasHours ? seconds / 60 % 60 : seconds / 60;
        return format.Replace("%hh", (seconds / 3600).ToString("00"))
            .Replace("%mm", minutes.ToString("00"))
            .Replace("%ss", (seconds % 60).ToString("00"));
    }

    #endregion

    #region array

    public static T ArrayFind<T>(T[] array, Predicate<T> match)
    {
        // A null array gives default(T) here and -1 below, where Array.Find and Array.FindIndex
        // would throw.
        return array == null ? default(T) : Array.Find(array, match);
    }

    public static int ArrayFindIndex<T>(T[] array, Predicate<T> match)
    {
        return array == null ? -1 : Array.FindIndex(array, match);
    }

    /// <summary>
    /// Always returns a new array one longer; the input is not changed, and a null array counts as
    /// empty.
    /// </summary>
    public static T[] ArrayAdd<T>(T[] array, T item)
    {
        int length = array == null ? 0 : array.Length;
        T[] result = new T[length + 1];
        if (length > 0)
        {
            Array.Copy(array, result, length);
        }
        result[length] = item;
        return result;
    }

    // The index picked with chances in proportion to the weights, or -1 when they add up to nothing.
    public static int RandomByWeight(int[] weights)
    {
        // Example: weights 1, 0 and 3 total 4; a draw of 0 picks index 0, draws 1 to 3 pick index
        // 2, and the zero weight is never picked.
        int total = 0;
        for (int i = 0; i < weights.Length; i++)
        {
            total += weights[i];
        }
        if (total <= 0)
        {
            return -1;
        }
        int value = UnityEngine.Random.Range(0, total);
        for (int i = 0; i < weights.Length; i++)
        {
            value -= weights[i];
            if (value < 0)
            {
                return i;
            }
        }
        return -1;
    }

    #endregion

    #region level

    // A level id is mapId * 100 + the level's number on its map.
    public static string GetLevelDisplay(int levelId)
    {
        // Only the number within the map is shown: 305 shows as "5".
        return (levelId % 100).ToString();
    }

    public static bool IsPassLevel(int levelId, bool includeReached = false)
    {
        return IsPassLevel(levelId / 100, levelId, includeReached);
    }

    // Passed: the level has a star. Reached: it has been played at all.
    public static bool IsPassLevel(int mapId, int levelId, bool includeReached)
    {
        Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        StorageMap map = storage != null ? storage.mapProxy.GetStorageMap(mapId) : null;
        StorageLevel level = map != null ? map.GetLevel(levelId) : null;
        // A missing storage, map or level entry counts as not passed; a stored level with 0 stars
        // counts only when includeReached is true.
        return level != null && (includeReached || level.star > 0);
    }

    // The highest level id passed on any map, or 0.
    public static int GetHighestLevelId()
    {
        int highest = 0;
        Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        if (storage == null)
        {
            return highest;
        }
        foreach (StorageMap map in storage.mapProxy.maps)
        {
            foreach (StorageLevel level in map.levs)
            {
                // Ids are compared across maps, so a later map wins: 401 beats 312.
                if (level.star > 0 && level.id > highest)
                {
                    highest = level.id;
                }
            }
        }
        return highest;
    }

    #endregion

    #region reward

    // The props of a reward table row (RewardPackType values are reward ids), each in its random amount.
    public static List<Props> RandomRewardPack(RewardPackType type)
    {
        List<Props> props = new List<Props>();
        TableReward table = TableManager.GetRewardByID((int)type);
        // An unknown reward id or a row without rewards gives an empty list, not null.
        if (table != null && table.rewards != null)
        {
            foreach (RewardProps reward in table.rewards)
            {
                props.Add(new Props { id = reward.id, amount = reward.RandomValue });
            }
        }
        return props;
    }

    // Gives a random reward pack and shows its props one box after another; onDone runs after the last.
    public static void ShowReward(RewardPackType type, string reason, Action onDone = null)
    {
        List<Props> props = RandomRewardPack(type);
        // The amounts are drawn before the atlas loads; a null atlas still shows every box, only
        // without a sprite.
        ResourceManager.LoadCommonAtlas(atlas => ShowRewardProps(props, 0, reason, atlas, onDone));
    }

    private static void ShowRewardProps(List<Props> props, int index, string reason, SpriteAtlas atlas, Action onDone)
    {
        // The chain ends here after the last box is confirmed, or at once for an empty pack;
        // onDone runs only here.
        if (index >= props.Count)
        {
            if (onDone != null)
            {
                onDone();
            }
            return;
        }
        Props prop = props[index];
        TableProps table = TableManager.GetPropsByID(prop.id);
        if (table == null)
        {
            // A prop with no table row is neither given nor shown.
            ShowRewardProps(props, index + 1, reason, atlas, onDone);
            return;
        }
        GiveProps(table, prop.amount, reason);
        Sprite sprite = atlas != null ? atlas.GetSprite(table.icon) : null;
        string description = string.IsNullOrEmpty(table.description) ? string.Empty : Singleton<LanguageManager>.Instance.GetStringByKey(table.description);
        Singleton<UIManager>.Instance.ShowTextureMsgBox(sprite, prop.amount, description, Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.common_ok),
            arg => ShowRewardProps(props, index + 1, reason, atlas, onDone));
    }

    // Prop types 5, 6 and 7 are diamonds, coins and energy; the rest are kept as props.
    private static void GiveProps(TableProps table, int amount, string reason)
    {
        switch (table.type)
        {
            case 5:
                Singleton<DiamondManager>.Instance.AddDiamond(amount, reason);
                break;
            case 6:
                Singleton<CoinManager>.Instance.AddCoin(amount, reason);
                break;
            case 7:
                Singleton<EnergyManager>.Instance.AddEnergy(amount, reason);
                break;
            default:
                SingletonPersistent<StorageManager>.Instance.GetStorage().currency.IncProps(table.id, amount, reason);
                break;
        }
    }

    #endregion

    #region animation

    public static void JumpToAnimation(Animator animator, string state, float normalizedTime, int layer = -1)
    {
        if (animator != null)
        {
            // Layer -1 makes Animator.Play use the first layer holding the state; a null animator
            // is ignored.
            animator.Play(state, layer, normalizedTime);
        }
    }

    #endregion
}
