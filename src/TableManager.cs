/*
 * Keeps one static in-memory list of rows for each configuration table and gives the rest of the
 * game the same way to read every table. One of three loaders fills all the lists from a source:
 * an opened AssetBundle, a file path, or a dictionary of string entries. Each loader hands the
 * parsing to the row type's own static LoadTable and stores whatever that returns. The path and
 * dictionary loaders empty the current lists first; the bundle loader does not. After loading,
 * each table has four readers over the same private field: the whole list, a bounds-checked index
 * lookup, a first-match lookup on id, and a first-match lookup on a caller's predicate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every member is static, so the whole game shares a single set of tables, and an instance of this
/// class holds no data of its own.
/// </summary>
[Serializable]
public class TableManager
{
    /// <summary>
    /// Loads every table from an already opened AssetBundle and passes the suffix on to each row
    /// type. Each assignment replaces the field with whatever LoadTable returns, so a list that a
    /// caller got earlier through a Get...List method keeps its old rows and no longer matches the
    /// manager. Unlike the other two loaders, nothing is cleared first.
    /// </summary>
    public static void LoadTables(AssetBundle bundle, string ABTestSuffix="")
    {
        // The table order here matches GetTableList and the field declarations. Keep all three in
        // step when a table is added, or a table may be loaded but not listed, or listed but never
        // loaded.
        g_Achievement = TableAchievement.LoadTable(bundle, ABTestSuffix);
        g_AdConfig = TableAdConfig.LoadTable(bundle, ABTestSuffix);
        g_Audio = TableAudio.LoadTable(bundle, ABTestSuffix);
        g_AvatarClothes = TableAvatarClothes.LoadTable(bundle, ABTestSuffix);
        g_AvatarAdornment = TableAvatarAdornment.LoadTable(bundle, ABTestSuffix);
        g_AvatarHairStyle = TableAvatarHairStyle.LoadTable(bundle, ABTestSuffix);
        g_ChefLevel = TableChefLevel.LoadTable(bundle, ABTestSuffix);
        g_Combo = TableCombo.LoadTable(bundle, ABTestSuffix);
        g_Customer = TableCustomer.LoadTable(bundle, ABTestSuffix);
        g_CustomerAvatar = TableCustomerAvatar.LoadTable(bundle, ABTestSuffix);
        g_DailyBonus = TableDailyBonus.LoadTable(bundle, ABTestSuffix);
        g_Globals = TableGlobals.LoadTable(bundle, ABTestSuffix);
        g_Guide = TableGuide.LoadTable(bundle, ABTestSuffix);
        g_GuideStep = TableGuideStep.LoadTable(bundle, ABTestSuffix);
        g_HttpErrorCode = TableHttpErrorCode.LoadTable(bundle, ABTestSuffix);
        g_Language = TableLanguage.LoadTable(bundle, ABTestSuffix);
        g_LevelTarget = TableLevelTarget.LoadTable(bundle, ABTestSuffix);
        g_Map = TableMap.LoadTable(bundle, ABTestSuffix);
        g_Promotion = TablePromotion.LoadTable(bundle, ABTestSuffix);
        g_Props = TableProps.LoadTable(bundle, ABTestSuffix);
        g_Resources = TableResources.LoadTable(bundle, ABTestSuffix);
        g_Reward = TableReward.LoadTable(bundle, ABTestSuffix);
        g_Shop = TableShop.LoadTable(bundle, ABTestSuffix);
        g_Story = TableStory.LoadTable(bundle, ABTestSuffix);
        g_Task = TableTask.LoadTable(bundle, ABTestSuffix);
        g_TaskRule = TableTaskRule.LoadTable(bundle, ABTestSuffix);
        g_Waiter = TableWaiter.LoadTable(bundle, ABTestSuffix);
    }

    /// <summary>
    /// Loads every table from a path instead of a bundle. It always passes string.Empty as the
    /// suffix, so a suffix given to the other loaders has no effect on this route.
    /// </summary>
    public static void LoadTablesInEditor(string filePath)
    {
        // Empties the current lists before replacing them. The Get...List methods return the field
        // itself, so a list a caller kept from the previous load is now empty rather than stale.
        // Rows the caller already pulled out of it stay alive as separate objects.
        ClearTablesInEditor();

        // From here on, each field points to the list LoadTable returned, not to the one just
        // cleared. The next clear therefore acts on these new lists.
        g_Achievement = TableAchievement.LoadTable(filePath, string.Empty);
        g_AdConfig = TableAdConfig.LoadTable(filePath, string.Empty);
        g_Audio = TableAudio.LoadTable(filePath, string.Empty);
        g_AvatarClothes = TableAvatarClothes.LoadTable(filePath, string.Empty);
        g_AvatarAdornment = TableAvatarAdornment.LoadTable(filePath, string.Empty);
        g_AvatarHairStyle = TableAvatarHairStyle.LoadTable(filePath, string.Empty);
        g_ChefLevel = TableChefLevel.LoadTable(filePath, string.Empty);
        g_Combo = TableCombo.LoadTable(filePath, string.Empty);
        g_Customer = TableCustomer.LoadTable(filePath, string.Empty);
        g_CustomerAvatar = TableCustomerAvatar.LoadTable(filePath, string.Empty);
        g_DailyBonus = TableDailyBonus.LoadTable(filePath, string.Empty);
        g_Globals = TableGlobals.LoadTable(filePath, string.Empty);
        g_Guide = TableGuide.LoadTable(filePath, string.Empty);
        g_GuideStep = TableGuideStep.LoadTable(filePath, string.Empty);
        g_HttpErrorCode = TableHttpErrorCode.LoadTable(filePath, string.Empty);
        g_Language = TableLanguage.LoadTable(filePath, string.Empty);
        g_LevelTarget = TableLevelTarget.LoadTable(filePath, string.Empty);
        g_Map = TableMap.LoadTable(filePath, string.Empty);
        g_Promotion = TablePromotion.LoadTable(filePath, string.Empty);
        g_Props = TableProps.LoadTable(filePath, string.Empty);
        g_Resources = TableResources.LoadTable(filePath, string.Empty);
        g_Reward = TableReward.LoadTable(filePath, string.Empty);
        g_Shop = TableShop.LoadTable(filePath, string.Empty);
        g_Story = TableStory.LoadTable(filePath, string.Empty);
        g_Task = TableTask.LoadTable(filePath, string.Empty);
        g_TaskRule = TableTaskRule.LoadTable(filePath, string.Empty);
        g_Waiter = TableWaiter.LoadTable(filePath, string.Empty);
    }

    /// <summary>
    /// Loads every table from a dictionary of string entries, passing the whole dictionary to each
    /// row type's LoadTable. Like the path loader it clears first, and like the bundle loader it
    /// forwards the caller's suffix.
    /// </summary>
    public static void LoadTables(Dictionary<string, string> assets, string ABTestSuffix="")
    {
        // The same clear runs here as in the path loader. Lists handed out by an earlier load of
        // any kind are emptied before the new ones are stored, even if that earlier load came from
        // a bundle.
        ClearTablesInEditor();

        g_Achievement = TableAchievement.LoadTable(assets, ABTestSuffix);
        g_AdConfig = TableAdConfig.LoadTable(assets, ABTestSuffix);
        g_Audio = TableAudio.LoadTable(assets, ABTestSuffix);
        g_AvatarClothes = TableAvatarClothes.LoadTable(assets, ABTestSuffix);
        g_AvatarAdornment = TableAvatarAdornment.LoadTable(assets, ABTestSuffix);
        g_AvatarHairStyle = TableAvatarHairStyle.LoadTable(assets, ABTestSuffix);
        g_ChefLevel = TableChefLevel.LoadTable(assets, ABTestSuffix);
        g_Combo = TableCombo.LoadTable(assets, ABTestSuffix);
        g_Customer = TableCustomer.LoadTable(assets, ABTestSuffix);
        g_CustomerAvatar = TableCustomerAvatar.LoadTable(assets, ABTestSuffix);
        g_DailyBonus = TableDailyBonus.LoadTable(assets, ABTestSuffix);
        g_Globals = TableGlobals.LoadTable(assets, ABTestSuffix);
        g_Guide = TableGuide.LoadTable(assets, ABTestSuffix);
        g_GuideStep = TableGuideStep.LoadTable(assets, ABTestSuffix);
        g_HttpErrorCode = TableHttpErrorCode.LoadTable(assets, ABTestSuffix);
        g_Language = TableLanguage.LoadTable(assets, ABTestSuffix);
        g_LevelTarget = TableLevelTarget.LoadTable(assets, ABTestSuffix);
        g_Map = TableMap.LoadTable(assets, ABTestSuffix);
        g_Promotion = TablePromotion.LoadTable(assets, ABTestSuffix);
        g_Props = TableProps.LoadTable(assets, ABTestSuffix);
        g_Resources = TableResources.LoadTable(assets, ABTestSuffix);
        g_Reward = TableReward.LoadTable(assets, ABTestSuffix);
        g_Shop = TableShop.LoadTable(assets, ABTestSuffix);
        g_Story = TableStory.LoadTable(assets, ABTestSuffix);
        g_Task = TableTask.LoadTable(assets, ABTestSuffix);
        g_TaskRule = TableTaskRule.LoadTable(assets, ABTestSuffix);
        g_Waiter = TableWaiter.LoadTable(assets, ABTestSuffix);
    }

    /// <summary>
    /// Builds a new list on every call with 27 entries in loader order: index 0 comes from the
    /// achievement type and index 26 from the waiter type. Callers may change it without touching
    /// the manager. It reads none of the loaded lists, so it gives the same result whether or not a
    /// loader has run.
    /// </summary>
    public static List<string> GetTableList()
    {
        var tableList = new List<string>();

        tableList.Add(TableAchievement.GetInstanceFile());
        tableList.Add(TableAdConfig.GetInstanceFile());
        tableList.Add(TableAudio.GetInstanceFile());
        tableList.Add(TableAvatarClothes.GetInstanceFile());
        tableList.Add(TableAvatarAdornment.GetInstanceFile());
        tableList.Add(TableAvatarHairStyle.GetInstanceFile());
        tableList.Add(TableChefLevel.GetInstanceFile());
        tableList.Add(TableCombo.GetInstanceFile());
        tableList.Add(TableCustomer.GetInstanceFile());
        tableList.Add(TableCustomerAvatar.GetInstanceFile());
        tableList.Add(TableDailyBonus.GetInstanceFile());
        tableList.Add(TableGlobals.GetInstanceFile());
        tableList.Add(TableGuide.GetInstanceFile());
        tableList.Add(TableGuideStep.GetInstanceFile());
        tableList.Add(TableHttpErrorCode.GetInstanceFile());
        tableList.Add(TableLanguage.GetInstanceFile());
        tableList.Add(TableLevelTarget.GetInstanceFile());
        tableList.Add(TableMap.GetInstanceFile());
        tableList.Add(TablePromotion.GetInstanceFile());
        tableList.Add(TableProps.GetInstanceFile());
        tableList.Add(TableResources.GetInstanceFile());
        tableList.Add(TableReward.GetInstanceFile());
        tableList.Add(TableShop.GetInstanceFile());
        tableList.Add(TableStory.GetInstanceFile());
        tableList.Add(TableTask.GetInstanceFile());
        tableList.Add(TableTaskRule.GetInstanceFile());
        tableList.Add(TableWaiter.GetInstanceFile());

        // The list is not cached, so two calls return two separate lists with equal contents.
        return tableList;
    }

    /// <summary>
    /// Empties each list in place with List.Clear, which sets Count to 0 and keeps the existing
    /// capacity. It is private and is called only at the start of the path and dictionary loaders.
    /// </summary>
    private static void ClearTablesInEditor()
    {
        // Every field must be non-null here. Unlike the getters, this method makes no null test,
        // so a null field would raise NullReferenceException at that line, and the lists below it
        // would not be cleared.
        g_Achievement.Clear();
        g_AdConfig.Clear();
        g_Audio.Clear();
        g_AvatarClothes.Clear();
        g_AvatarAdornment.Clear();
        g_AvatarHairStyle.Clear();
        g_ChefLevel.Clear();
        g_Combo.Clear();
        g_Customer.Clear();
        g_CustomerAvatar.Clear();
        g_DailyBonus.Clear();
        g_Globals.Clear();
        g_Guide.Clear();
        g_GuideStep.Clear();
        g_HttpErrorCode.Clear();
        g_Language.Clear();
        g_LevelTarget.Clear();
        g_Map.Clear();
        g_Promotion.Clear();
        g_Props.Clear();
        g_Resources.Clear();
        g_Reward.Clear();
        g_Shop.Clear();
        g_Story.Clear();
        g_Task.Clear();
        g_TaskRule.Clear();
        g_Waiter.Clear();
    }

    /// <summary>
    /// Returns the live field, not a copy. Adding, removing or sorting through the returned list
    /// changes what the index and id lookups see, and the next path or dictionary load empties it.
    /// Before any load it is the empty list from the field initializer.
    /// </summary>
    public static List<TableAchievement> GetAchievementList()
    {
        return g_Achievement;
    }

    /// <summary>
    /// Positional lookup that returns null instead of throwing. With three rows loaded, idx 0 to 2
    /// return rows, while idx 3 and idx -1 both return null, as does any idx on an empty list.
    /// Positions follow the order LoadTable produced.
    /// </summary>
    public static TableAchievement GetAchievementByIndex(int idx)
    {
        // The && chain short-circuits from left to right, so Count is never read on a null list.
        // The two bounds tests together mean 0 <= idx < Count.
        if (g_Achievement != null && g_Achievement.Count > idx && idx >= 0)
        {
            return g_Achievement[idx];
        }

        return null;
    }

    /// <summary>
    /// Searches in list order with List.Find, which stops at the first row whose id equals the
    /// argument. If two rows share id 7, the earlier one is returned and the later one can never be
    /// reached through this method. If no row matches, Find returns null.
    /// </summary>
    public static TableAchievement GetAchievementByID(int id)
    {
        // Starts as null, so a missing list and a missing id give the same result, and callers
        // cannot tell the two apart.
        TableAchievement data = null;
        if (g_Achievement != null)
        {
            // Each call scans the list from the start. The cost grows with the row count, and
            // repeated lookups of one id repeat the scan.
            data = g_Achievement.Find((TableAchievement table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    /// <summary>
    /// Generic first-match search for conditions other than id. For example, GetAchievement(a =&gt;
    /// a.id &gt; 100) returns the first row in list order whose id is above 100. A null condition
    /// reaches List.Find, which throws ArgumentNullException, unless the list itself is null, in
    /// which case null is returned and the condition is never looked at.
    /// </summary>
    public static TableAchievement GetAchievement(Predicate<TableAchievement> condition)
    {
        TableAchievement data = null;
        if (g_Achievement != null)
        {
            // Find tests the condition against rows one by one and stops at the first true result,
            // so a condition with side effects runs only on the rows up to and including the
            // match.
            data = g_Achievement.Find(condition);
        }

        return data;
    }

    /// <summary>
    /// Same live reference as the other list getters. An empty list here can mean no load has run
    /// yet, or that a path or dictionary load has cleared it and LoadTable returned no rows.
    /// </summary>
    public static List<TableAdConfig> GetAdConfigList()
    {
        return g_AdConfig;
    }

    public static TableAdConfig GetAdConfigByIndex(int idx)
    {
        if (g_AdConfig != null && g_AdConfig.Count > idx && idx >= 0)
        {
            return g_AdConfig[idx];
        }

        return null;
    }

    /// <summary>
    /// Index and id are separate keys. With rows whose ids are 10, 20 and 30, GetAdConfigByID(20)
    /// and GetAdConfigByIndex(1) return the same row, while GetAdConfigByIndex(20) returns null.
    /// </summary>
    public static TableAdConfig GetAdConfigByID(int id)
    {
        TableAdConfig data = null;
        if (g_AdConfig != null)
        {
            data = g_AdConfig.Find((TableAdConfig table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableAdConfig GetAdConfig(Predicate<TableAdConfig> condition)
    {
        TableAdConfig data = null;
        if (g_AdConfig != null)
        {
            data = g_AdConfig.Find(condition);
        }

        return data;
    }

    /// <summary>
    /// A caller who needs the rows to survive a reload should copy them first, for example new
    /// List&lt;TableAudio&gt;(GetAudioList()), because the path and dictionary loaders clear this
    /// very list.
    /// </summary>
    public static List<TableAudio> GetAudioList()
    {
        return g_Audio;
    }

    public static TableAudio GetAudioByIndex(int idx)
    {
        if (g_Audio != null && g_Audio.Count > idx && idx >= 0)
        {
            return g_Audio[idx];
        }

        return null;
    }

    /// <summary>
    /// The returned row is the element stored in the list. Clearing the list later does not null
    /// out a row a caller already holds, and changes made to that row are seen by every later
    /// lookup until the next load.
    /// </summary>
    public static TableAudio GetAudioByID(int id)
    {
        TableAudio data = null;
        if (g_Audio != null)
        {
            data = g_Audio.Find((TableAudio table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableAudio GetAudio(Predicate<TableAudio> condition)
    {
        TableAudio data = null;
        if (g_Audio != null)
        {
            data = g_Audio.Find(condition);
        }

        return data;
    }

    public static List<TableAvatarClothes> GetAvatarClothesList()
    {
        return g_AvatarClothes;
    }

    /// <summary>
    /// An index kept across a load may name a different clothes row afterwards, because positions
    /// come from the newly loaded order.
    /// </summary>
    public static TableAvatarClothes GetAvatarClothesByIndex(int idx)
    {
        if (g_AvatarClothes != null && g_AvatarClothes.Count > idx && idx >= 0)
        {
            return g_AvatarClothes[idx];
        }

        return null;
    }

    public static TableAvatarClothes GetAvatarClothesByID(int id)
    {
        TableAvatarClothes data = null;
        if (g_AvatarClothes != null)
        {
            data = g_AvatarClothes.Find((TableAvatarClothes table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    /// <summary>
    /// Returns only the first match. To collect every matching row, use
    /// GetAvatarClothesList().FindAll(condition) on the live list.
    /// </summary>
    public static TableAvatarClothes GetAvatarClothes(Predicate<TableAvatarClothes> condition)
    {
        TableAvatarClothes data = null;
        if (g_AvatarClothes != null)
        {
            data = g_AvatarClothes.Find(condition);
        }

        return data;
    }

    public static List<TableAvatarAdornment> GetAvatarAdornmentList()
    {
        return g_AvatarAdornment;
    }

    public static TableAvatarAdornment GetAvatarAdornmentByIndex(int idx)
    {
        // The upper bound is checked before the lower one, but both must hold. With Count 0, every
        // idx fails the first bound test and the method returns null.
        if (g_AvatarAdornment != null && g_AvatarAdornment.Count > idx && idx >= 0)
        {
            return g_AvatarAdornment[idx];
        }

        return null;
    }

    public static TableAvatarAdornment GetAvatarAdornmentByID(int id)
    {
        TableAvatarAdornment data = null;
        if (g_AvatarAdornment != null)
        {
            data = g_AvatarAdornment.Find((TableAvatarAdornment table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    /// <summary>
    /// A condition that matches nothing returns null, the same result as a null list. A caller who
    /// must tell these apart can check GetAvatarAdornmentList() for null first.
    /// </summary>
    public static TableAvatarAdornment GetAvatarAdornment(Predicate<TableAvatarAdornment> condition)
    {
        TableAvatarAdornment data = null;
        if (g_AvatarAdornment != null)
        {
            data = g_AvatarAdornment.Find(condition);
        }

        return data;
    }

    public static List<TableAvatarHairStyle> GetAvatarHairStyleList()
    {
        return g_AvatarHairStyle;
    }

    public static TableAvatarHairStyle GetAvatarHairStyleByIndex(int idx)
    {
        if (g_AvatarHairStyle != null && g_AvatarHairStyle.Count > idx && idx >= 0)
        {
            return g_AvatarHairStyle[idx];
        }

        return null;
    }

    /// <summary>
    /// Ids are compared with ==, so there is no range to respect. A negative or zero id is searched
    /// like any other and returns null unless a row carries it.
    /// </summary>
    public static TableAvatarHairStyle GetAvatarHairStyleByID(int id)
    {
        TableAvatarHairStyle data = null;
        if (g_AvatarHairStyle != null)
        {
            data = g_AvatarHairStyle.Find((TableAvatarHairStyle table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableAvatarHairStyle GetAvatarHairStyle(Predicate<TableAvatarHairStyle> condition)
    {
        TableAvatarHairStyle data = null;
        if (g_AvatarHairStyle != null)
        {
            data = g_AvatarHairStyle.Find(condition);
        }

        return data;
    }

    public static List<TableChefLevel> GetChefLevelList()
    {
        return g_ChefLevel;
    }

    /// <summary>
    /// With, say, ten chef level rows loaded, GetChefLevelByIndex(9) returns the last row and
    /// GetChefLevelByIndex(10) returns null. The position says nothing about the row's id.
    /// </summary>
    public static TableChefLevel GetChefLevelByIndex(int idx)
    {
        if (g_ChefLevel != null && g_ChefLevel.Count > idx && idx >= 0)
        {
            return g_ChefLevel[idx];
        }

        return null;
    }

    public static TableChefLevel GetChefLevelByID(int id)
    {
        TableChefLevel data = null;
        if (g_ChefLevel != null)
        {
            data = g_ChefLevel.Find((TableChefLevel table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableChefLevel GetChefLevel(Predicate<TableChefLevel> condition)
    {
        TableChefLevel data = null;
        if (g_ChefLevel != null)
        {
            data = g_ChefLevel.Find(condition);
        }

        return data;
    }

    /// <summary>
    /// Returns the list held right now. After the bundle loader runs, a list obtained before that
    /// call is a different object from the one returned now.
    /// </summary>
    public static List<TableCombo> GetComboList()
    {
        return g_Combo;
    }

    public static TableCombo GetComboByIndex(int idx)
    {
        if (g_Combo != null && g_Combo.Count > idx && idx >= 0)
        {
            return g_Combo[idx];
        }

        return null;
    }

    public static TableCombo GetComboByID(int id)
    {
        TableCombo data = null;
        if (g_Combo != null)
        {
            data = g_Combo.Find((TableCombo table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableCombo GetCombo(Predicate<TableCombo> condition)
    {
        TableCombo data = null;
        if (g_Combo != null)
        {
            data = g_Combo.Find(condition);
        }

        return data;
    }

    public static List<TableCustomer> GetCustomerList()
    {
        return g_Customer;
    }

    public static TableCustomer GetCustomerByIndex(int idx)
    {
        if (g_Customer != null && g_Customer.Count > idx && idx >= 0)
        {
            return g_Customer[idx];
        }

        return null;
    }

    /// <summary>
    /// When customer rows are loaded with repeated ids, only the first one in load order is
    /// reachable here. The others still appear in GetCustomerList and by index.
    /// </summary>
    public static TableCustomer GetCustomerByID(int id)
    {
        TableCustomer data = null;
        if (g_Customer != null)
        {
            data = g_Customer.Find((TableCustomer table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableCustomer GetCustomer(Predicate<TableCustomer> condition)
    {
        TableCustomer data = null;
        if (g_Customer != null)
        {
            data = g_Customer.Find(condition);
        }

        return data;
    }

    public static List<TableCustomerAvatar> GetCustomerAvatarList()
    {
        return g_CustomerAvatar;
    }

    public static TableCustomerAvatar GetCustomerAvatarByIndex(int idx)
    {
        if (g_CustomerAvatar != null && g_CustomerAvatar.Count > idx && idx >= 0)
        {
            return g_CustomerAvatar[idx];
        }

        return null;
    }

    public static TableCustomerAvatar GetCustomerAvatarByID(int id)
    {
        TableCustomerAvatar data = null;
        if (g_CustomerAvatar != null)
        {
            data = g_CustomerAvatar.Find((TableCustomerAvatar table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    /// <summary>
    /// The condition receives each row in turn, including any null element the loader may have
    /// stored. A condition that dereferences its argument would then throw.
    /// </summary>
    public static TableCustomerAvatar GetCustomerAvatar(Predicate<TableCustomerAvatar> condition)
    {
        TableCustomerAvatar data = null;
        if (g_CustomerAvatar != null)
        {
            data = g_CustomerAvatar.Find(condition);
        }

        return data;
    }

    public static List<TableDailyBonus> GetDailyBonusList()
    {
        return g_DailyBonus;
    }

    public static TableDailyBonus GetDailyBonusByIndex(int idx)
    {
        if (g_DailyBonus != null && g_DailyBonus.Count > idx && idx >= 0)
        {
            return g_DailyBonus[idx];
        }

        return null;
    }

    /// <summary>
    /// Same first-match scan as the other id lookups. A missing daily bonus id gives null, not an
    /// exception, so callers must test the result before use.
    /// </summary>
    public static TableDailyBonus GetDailyBonusByID(int id)
    {
        TableDailyBonus data = null;
        if (g_DailyBonus != null)
        {
            data = g_DailyBonus.Find((TableDailyBonus table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableDailyBonus GetDailyBonus(Predicate<TableDailyBonus> condition)
    {
        TableDailyBonus data = null;
        if (g_DailyBonus != null)
        {
            data = g_DailyBonus.Find(condition);
        }

        return data;
    }

    public static List<TableGlobals> GetGlobalsList()
    {
        return g_Globals;
    }

    public static TableGlobals GetGlobalsByIndex(int idx)
    {
        if (g_Globals != null && g_Globals.Count > idx && idx >= 0)
        {
            return g_Globals[idx];
        }

        return null;
    }

    /// <summary>
    /// The scan has no special fast path for small tables: every call walks the list from index 0
    /// until a row's id matches, however few rows there are.
    /// </summary>
    public static TableGlobals GetGlobalsByID(int id)
    {
        TableGlobals data = null;
        if (g_Globals != null)
        {
            data = g_Globals.Find((TableGlobals table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableGlobals GetGlobals(Predicate<TableGlobals> condition)
    {
        TableGlobals data = null;
        if (g_Globals != null)
        {
            data = g_Globals.Find(condition);
        }

        return data;
    }

    public static List<TableGuide> GetGuideList()
    {
        return g_Guide;
    }

    /// <summary>
    /// On a null guide list, the first test fails and null is returned at once, so this never
    /// throws, whatever idx is.
    /// </summary>
    public static TableGuide GetGuideByIndex(int idx)
    {
        if (g_Guide != null && g_Guide.Count > idx && idx >= 0)
        {
            return g_Guide[idx];
        }

        return null;
    }

    public static TableGuide GetGuideByID(int id)
    {
        TableGuide data = null;
        if (g_Guide != null)
        {
            data = g_Guide.Find((TableGuide table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableGuide GetGuide(Predicate<TableGuide> condition)
    {
        TableGuide data = null;
        if (g_Guide != null)
        {
            data = g_Guide.Find(condition);
        }

        return data;
    }

    public static List<TableGuideStep> GetGuideStepList()
    {
        return g_GuideStep;
    }

    /// <summary>
    /// For a guide step list of five rows, idx 4 is the last valid position and idx 5 or any
    /// negative idx returns null.
    /// </summary>
    public static TableGuideStep GetGuideStepByIndex(int idx)
    {
        if (g_GuideStep != null && g_GuideStep.Count > idx && idx >= 0)
        {
            return g_GuideStep[idx];
        }

        return null;
    }

    public static TableGuideStep GetGuideStepByID(int id)
    {
        TableGuideStep data = null;
        if (g_GuideStep != null)
        {
            data = g_GuideStep.Find((TableGuideStep table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableGuideStep GetGuideStep(Predicate<TableGuideStep> condition)
    {
        TableGuideStep data = null;
        if (g_GuideStep != null)
        {
            data = g_GuideStep.Find(condition);
        }

        return data;
    }

    public static List<TableHttpErrorCode> GetHttpErrorCodeList()
    {
        return g_HttpErrorCode;
    }

    public static TableHttpErrorCode GetHttpErrorCodeByIndex(int idx)
    {
        if (g_HttpErrorCode != null && g_HttpErrorCode.Count > idx && idx >= 0)
        {
            return g_HttpErrorCode[idx];
        }

        return null;
    }

    /// <summary>
    /// Gives the first error-code row whose id equals the argument. An id that appears in no row
    /// returns null, so a caller has to deal with codes the table lacks.
    /// </summary>
    public static TableHttpErrorCode GetHttpErrorCodeByID(int id)
    {
        TableHttpErrorCode data = null;
        if (g_HttpErrorCode != null)
        {
            data = g_HttpErrorCode.Find((TableHttpErrorCode table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableHttpErrorCode GetHttpErrorCode(Predicate<TableHttpErrorCode> condition)
    {
        TableHttpErrorCode data = null;
        if (g_HttpErrorCode != null)
        {
            data = g_HttpErrorCode.Find(condition);
        }

        return data;
    }

    public static List<TableLanguage> GetLanguageList()
    {
        return g_Language;
    }

    public static TableLanguage GetLanguageByIndex(int idx)
    {
        if (g_Language != null && g_Language.Count > idx && idx >= 0)
        {
            return g_Language[idx];
        }

        return null;
    }

    /// <summary>
    /// Language rows are found by id through the same linear Find. A missing id returns null, so
    /// callers reading a field from the result must test it first.
    /// </summary>
    public static TableLanguage GetLanguageByID(int id)
    {
        TableLanguage data = null;
        if (g_Language != null)
        {
            data = g_Language.Find((TableLanguage table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableLanguage GetLanguage(Predicate<TableLanguage> condition)
    {
        TableLanguage data = null;
        if (g_Language != null)
        {
            data = g_Language.Find(condition);
        }

        return data;
    }

    public static List<TableLevelTarget> GetLevelTargetList()
    {
        return g_LevelTarget;
    }

    public static TableLevelTarget GetLevelTargetByIndex(int idx)
    {
        if (g_LevelTarget != null && g_LevelTarget.Count > idx && idx >= 0)
        {
            return g_LevelTarget[idx];
        }

        return null;
    }

    public static TableLevelTarget GetLevelTargetByID(int id)
    {
        TableLevelTarget data = null;
        if (g_LevelTarget != null)
        {
            data = g_LevelTarget.Find((TableLevelTarget table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    /// <summary>
    /// Useful for keys other than id. For example, a condition on another column returns the first
    /// level target row where it holds, in load order.
    /// </summary>
    public static TableLevelTarget GetLevelTarget(Predicate<TableLevelTarget> condition)
    {
        TableLevelTarget data = null;
        if (g_LevelTarget != null)
        {
            data = g_LevelTarget.Find(condition);
        }

        return data;
    }

    public static List<TableMap> GetMapList()
    {
        return g_Map;
    }

    public static TableMap GetMapByIndex(int idx)
    {
        if (g_Map != null && g_Map.Count > idx && idx >= 0)
        {
            return g_Map[idx];
        }

        return null;
    }

    /// <summary>
    /// Each map lookup scans g_Map afresh. A row replaced by a reload is not returned again,
    /// because the field then points to the new list.
    /// </summary>
    public static TableMap GetMapByID(int id)
    {
        TableMap data = null;
        if (g_Map != null)
        {
            data = g_Map.Find((TableMap table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableMap GetMap(Predicate<TableMap> condition)
    {
        TableMap data = null;
        if (g_Map != null)
        {
            data = g_Map.Find(condition);
        }

        return data;
    }

    public static List<TablePromotion> GetPromotionList()
    {
        return g_Promotion;
    }

    public static TablePromotion GetPromotionByIndex(int idx)
    {
        if (g_Promotion != null && g_Promotion.Count > idx && idx >= 0)
        {
            // Reached only when both bounds hold, so the list indexer cannot throw
            // ArgumentOutOfRangeException here.
            return g_Promotion[idx];
        }

        return null;
    }

    public static TablePromotion GetPromotionByID(int id)
    {
        TablePromotion data = null;
        if (g_Promotion != null)
        {
            data = g_Promotion.Find((TablePromotion table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    /// <summary>
    /// When the list is null, the condition is never called, so a condition that counts its calls
    /// or has side effects sees zero calls.
    /// </summary>
    public static TablePromotion GetPromotion(Predicate<TablePromotion> condition)
    {
        TablePromotion data = null;
        if (g_Promotion != null)
        {
            data = g_Promotion.Find(condition);
        }

        return data;
    }

    public static List<TableProps> GetPropsList()
    {
        return g_Props;
    }

    public static TableProps GetPropsByIndex(int idx)
    {
        if (g_Props != null && g_Props.Count > idx && idx >= 0)
        {
            return g_Props[idx];
        }

        return null;
    }

    public static TableProps GetPropsByID(int id)
    {
        TableProps data = null;
        if (g_Props != null)
        {
            // The lambda captures the id parameter, so each call builds a new delegate for its own
            // id.
            data = g_Props.Find((TableProps table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableProps GetProps(Predicate<TableProps> condition)
    {
        TableProps data = null;
        if (g_Props != null)
        {
            data = g_Props.Find(condition);
        }

        return data;
    }

    public static List<TableResources> GetResourcesList()
    {
        return g_Resources;
    }

    public static TableResources GetResourcesByIndex(int idx)
    {
        if (g_Resources != null && g_Resources.Count > idx && idx >= 0)
        {
            return g_Resources[idx];
        }

        return null;
    }

    /// <summary>
    /// Same pattern: null when the list is null, when it is empty, or when no row carries the id.
    /// </summary>
    public static TableResources GetResourcesByID(int id)
    {
        TableResources data = null;
        if (g_Resources != null)
        {
            data = g_Resources.Find((TableResources table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableResources GetResources(Predicate<TableResources> condition)
    {
        TableResources data = null;
        if (g_Resources != null)
        {
            data = g_Resources.Find(condition);
        }

        return data;
    }

    public static List<TableReward> GetRewardList()
    {
        return g_Reward;
    }

    public static TableReward GetRewardByIndex(int idx)
    {
        if (g_Reward != null && g_Reward.Count > idx && idx >= 0)
        {
            return g_Reward[idx];
        }

        return null;
    }

    /// <summary>
    /// If reward ids repeat, which row is returned depends on load order alone. Reordering the
    /// source data changes the result even though the id is the same.
    /// </summary>
    public static TableReward GetRewardByID(int id)
    {
        TableReward data = null;
        if (g_Reward != null)
        {
            data = g_Reward.Find((TableReward table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableReward GetReward(Predicate<TableReward> condition)
    {
        TableReward data = null;
        if (g_Reward != null)
        {
            data = g_Reward.Find(condition);
        }

        return data;
    }

    public static List<TableShop> GetShopList()
    {
        return g_Shop;
    }

    /// <summary>
    /// With shop rows numbered by position 0 to Count - 1, GetShopByIndex(Count) is the first
    /// position that returns null.
    /// </summary>
    public static TableShop GetShopByIndex(int idx)
    {
        if (g_Shop != null && g_Shop.Count > idx && idx >= 0)
        {
            return g_Shop[idx];
        }

        return null;
    }

    public static TableShop GetShopByID(int id)
    {
        TableShop data = null;
        if (g_Shop != null)
        {
            data = g_Shop.Find((TableShop table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableShop GetShop(Predicate<TableShop> condition)
    {
        TableShop data = null;
        if (g_Shop != null)
        {
            data = g_Shop.Find(condition);
        }

        return data;
    }

    public static List<TableStory> GetStoryList()
    {
        return g_Story;
    }

    public static TableStory GetStoryByIndex(int idx)
    {
        if (g_Story != null && g_Story.Count > idx && idx >= 0)
        {
            return g_Story[idx];
        }

        return null;
    }

    /// <summary>
    /// Story rows are matched on id equality only. No other column is consulted, so two stories
    /// with the same id cannot be told apart here.
    /// </summary>
    public static TableStory GetStoryByID(int id)
    {
        TableStory data = null;
        if (g_Story != null)
        {
            data = g_Story.Find((TableStory table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableStory GetStory(Predicate<TableStory> condition)
    {
        TableStory data = null;
        if (g_Story != null)
        {
            data = g_Story.Find(condition);
        }

        return data;
    }

    public static List<TableTask> GetTaskList()
    {
        return g_Task;
    }

    public static TableTask GetTaskByIndex(int idx)
    {
        if (g_Task != null && g_Task.Count > idx && idx >= 0)
        {
            return g_Task[idx];
        }

        return null;
    }

    /// <summary>
    /// Each call scans the task list linearly. Callers that check many task ids in a loop make one
    /// full scan per miss and a partial scan per hit.
    /// </summary>
    public static TableTask GetTaskByID(int id)
    {
        TableTask data = null;
        if (g_Task != null)
        {
            data = g_Task.Find((TableTask table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableTask GetTask(Predicate<TableTask> condition)
    {
        TableTask data = null;
        if (g_Task != null)
        {
            data = g_Task.Find(condition);
        }

        return data;
    }

    public static List<TableTaskRule> GetTaskRuleList()
    {
        return g_TaskRule;
    }

    public static TableTaskRule GetTaskRuleByIndex(int idx)
    {
        if (g_TaskRule != null && g_TaskRule.Count > idx && idx >= 0)
        {
            return g_TaskRule[idx];
        }

        return null;
    }

    /// <summary>
    /// Same first-match search as the other id lookups. A caller must not assume that id equals
    /// position, because this method and GetTaskRuleByIndex use different keys.
    /// </summary>
    public static TableTaskRule GetTaskRuleByID(int id)
    {
        TableTaskRule data = null;
        if (g_TaskRule != null)
        {
            data = g_TaskRule.Find((TableTaskRule table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    public static TableTaskRule GetTaskRule(Predicate<TableTaskRule> condition)
    {
        TableTaskRule data = null;
        if (g_TaskRule != null)
        {
            data = g_TaskRule.Find(condition);
        }

        return data;
    }

    public static List<TableWaiter> GetWaiterList()
    {
        return g_Waiter;
    }

    public static TableWaiter GetWaiterByIndex(int idx)
    {
        if (g_Waiter != null && g_Waiter.Count > idx && idx >= 0)
        {
            return g_Waiter[idx];
        }

        return null;
    }

    /// <summary>
    /// Returns the first waiter row with the matching id. A null result covers a null list, an
    /// empty list and a missing id alike.
    /// </summary>
    public static TableWaiter GetWaiterByID(int id)
    {
        TableWaiter data = null;
        if (g_Waiter != null)
        {
            data = g_Waiter.Find((TableWaiter table)=>
            {
                return table.id == id;
            });
        }

        return data;
    }

    /// <summary>
    /// Last of the per-table readers. Like the rest, it returns the first row in load order for
    /// which the condition is true, or null.
    /// </summary>
    public static TableWaiter GetWaiter(Predicate<TableWaiter> condition)
    {
        TableWaiter data = null;
        if (g_Waiter != null)
        {
            data = g_Waiter.Find(condition);
        }

        return data;
    }

    /// <summary>
    /// Each field starts as an empty list, so before any loader runs the list getters return empty
    /// lists and every lookup returns null instead of throwing. A loader then replaces the
    /// reference with whatever the row type's LoadTable returns.
    /// </summary>
    private static List<TableAchievement> g_Achievement = new List<TableAchievement>();
    private static List<TableAdConfig> g_AdConfig = new List<TableAdConfig>();
    private static List<TableAudio> g_Audio = new List<TableAudio>();
    private static List<TableAvatarClothes> g_AvatarClothes = new List<TableAvatarClothes>();
    private static List<TableAvatarAdornment> g_AvatarAdornment = new List<TableAvatarAdornment>();
    private static List<TableAvatarHairStyle> g_AvatarHairStyle = new List<TableAvatarHairStyle>();
    private static List<TableChefLevel> g_ChefLevel = new List<TableChefLevel>();
    private static List<TableCombo> g_Combo = new List<TableCombo>();
    private static List<TableCustomer> g_Customer = new List<TableCustomer>();
    private static List<TableCustomerAvatar> g_CustomerAvatar = new List<TableCustomerAvatar>();
    private static List<TableDailyBonus> g_DailyBonus = new List<TableDailyBonus>();
    private static List<TableGlobals> g_Globals = new List<TableGlobals>();
    private static List<TableGuide> g_Guide = new List<TableGuide>();
    private static List<TableGuideStep> g_GuideStep = new List<TableGuideStep>();
    private static List<TableHttpErrorCode> g_HttpErrorCode = new List<TableHttpErrorCode>();
    private static List<TableLanguage> g_Language = new List<TableLanguage>();
    private static List<TableLevelTarget> g_LevelTarget = new List<TableLevelTarget>();
    private static List<TableMap> g_Map = new List<TableMap>();
    private static List<TablePromotion> g_Promotion = new List<TablePromotion>();
    private static List<TableProps> g_Props = new List<TableProps>();
    private static List<TableResources> g_Resources = new List<TableResources>();
    private static List<TableReward> g_Reward = new List<TableReward>();
    private static List<TableShop> g_Shop = new List<TableShop>();
    private static List<TableStory> g_Story = new List<TableStory>();
    private static List<TableTask> g_Task = new List<TableTask>();
    private static List<TableTaskRule> g_TaskRule = new List<TableTaskRule>();
    private static List<TableWaiter> g_Waiter = new List<TableWaiter>();
}
