/// <summary>
/// Reads the A/B test group and its version from the global block of persistent storage and turns
/// them into a file-name suffix. A version above zero marks the test as open. Only then, and only
/// with a non-empty group, is "-" plus the group appended, so "level" with group "b" becomes
/// "level-b". Without storage the version reads 0 and the group is empty, so no suffix is added.
/// </summary>
public class ABTestManager : Singleton<ABTestManager>
{
    public int GetABTestGroupVersion()
    {
        Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        if (storage != null)
        {
            StorageGlobal global = storage.global;
            return global.gv;
        }
        return 0;
    }

    public string GetABTestGroup()
    {
        Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
        if (storage != null)
        {
            StorageGlobal global = storage.global;
            return global.g;
        }
        return string.Empty;
    }

    public bool GetABTestIsOpen()
    {
        return GetABTestGroupVersion() > 0;
    }

    public string GetABTestSuffix()
    {
        string suffix = string.Empty;
        if (GetABTestIsOpen())
        {
            string group = GetABTestGroup();
            if (!string.IsNullOrEmpty(group))
            {
                suffix = "-" + group;
            }
        }
        return suffix;
    }

    public string AddABTestSuffix(string fileName)
    {
        return fileName + GetABTestSuffix();
    }
}
