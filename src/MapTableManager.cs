/*
 * Builds a MapTableManager holding six lists of table rows (cooker, methods, food, upgrade,
 * timeline, level) by having each row type load its own JSON from one source: an asset bundle, a
 * Resources path prefix, or a dictionary of file name to text. The same suffix goes to every
 * loader, and each loader falls back to its plain file name when the suffixed one is missing. A
 * table that cannot be found is logged by its loader and stored as null. For that reason the
 * lookup methods in the other partial files check for null before use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public partial class MapTableManager
{
    /// <summary>
    /// Starts as an empty list, but each factory overwrites it, possibly with null.
    /// </summary>
    private List<TableCooker> m_Cooker = new List<TableCooker>();
    private List<TableMethods> m_Methods = new List<TableMethods>();
    private List<TableFood> m_Food = new List<TableFood>();
    private List<TableUpgrade> m_Upgrade = new List<TableUpgrade>();
    private List<TableTimeline> m_Timeline = new List<TableTimeline>();
    private List<TableLevel> m_Level = new List<TableLevel>();
    public static MapTableManager LoadTables(AssetBundle bundle, string ABTestSuffix = "")
    {
        var instance = new MapTableManager();

        instance.m_Cooker = TableCooker.LoadTable(bundle, ABTestSuffix);
        instance.m_Methods = TableMethods.LoadTable(bundle, ABTestSuffix);
        instance.m_Food = TableFood.LoadTable(bundle, ABTestSuffix);
        instance.m_Upgrade = TableUpgrade.LoadTable(bundle, ABTestSuffix);
        instance.m_Timeline = TableTimeline.LoadTable(bundle, ABTestSuffix);
        instance.m_Level = TableLevel.LoadTable(bundle, ABTestSuffix);
        
        return instance;
    }

    /// <summary>
    /// filePath is joined to the file name with no separator, so "Tables/" yields "Tables/cooker"
    /// while "Tables" yields "Tablescooker".
    /// </summary>
    public static MapTableManager LoadTablesInEditor(string filePath, string ABTestSuffix = "")
    {
        var instance = new MapTableManager();

        instance.m_Cooker = TableCooker.LoadTable(filePath, ABTestSuffix);
        instance.m_Methods = TableMethods.LoadTable(filePath, ABTestSuffix);
        instance.m_Food = TableFood.LoadTable(filePath, ABTestSuffix);
        instance.m_Upgrade = TableUpgrade.LoadTable(filePath, ABTestSuffix);
        instance.m_Timeline = TableTimeline.LoadTable(filePath, ABTestSuffix);
        instance.m_Level = TableLevel.LoadTable(filePath, ABTestSuffix);

        return instance;
    }

    public static MapTableManager LoadTables(Dictionary<string, string> assets, string ABTestSuffix = "")
    {
        var instance = new MapTableManager();

        instance.m_Cooker = TableCooker.LoadTable(assets, ABTestSuffix);
        instance.m_Methods = TableMethods.LoadTable(assets, ABTestSuffix);
        instance.m_Food = TableFood.LoadTable(assets, ABTestSuffix);
        instance.m_Upgrade = TableUpgrade.LoadTable(assets, ABTestSuffix);
        instance.m_Timeline = TableTimeline.LoadTable(assets, ABTestSuffix);
        instance.m_Level = TableLevel.LoadTable(assets, ABTestSuffix);
        return instance;
    }

    /// <summary>
    /// Plain names only, without any suffix, in the same order the factories load them.
    /// </summary>
    public static List<string> GetTableList()
    {
        List<string> list = new List<string>();
        list.Add(TableCooker.GetInstanceFile());
        list.Add(TableMethods.GetInstanceFile());
        list.Add(TableFood.GetInstanceFile());
        list.Add(TableUpgrade.GetInstanceFile());
        list.Add(TableTimeline.GetInstanceFile());
        list.Add(TableLevel.GetInstanceFile());
        return list;
    }
}
