/*
 * Keeps the current UI language and turns text keys into strings from the language table. Init
 * picks the language and then loads the table; before that, every key lookup falls back. A key
 * maps to a row index, and that row's English or Simplified Chinese column is returned, English
 * for any other language. ResetLanguage saves a new choice and raises LanguageChangedEvent on the
 * main thread.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageChangedEvent : Subject<LanguageChangedEvent>
{
	public LanguageChangedEvent Data() { return this; }
}

public class LanguageManager : Singleton<LanguageManager> {
    private static readonly string STORAGE_KEY = "key_language";	// 本地存储 Key
    private SystemLanguage currentLanguage;	// 当前语言
    private List<TableLanguage> languageList = new List<TableLanguage>();
    private Dictionary<string, int> indexMap = new Dictionary<string, int>();
    
    public void Init() {
        SetLanguageBySystem();
        ResetTexts();
    }
    
    public void ResetTexts() {
        indexMap.Clear();
        languageList.Clear();
        
        languageList.AddRange(TableManager.GetLanguageList());
        for ( int i = 0; i < languageList.Count; ++i ) {
            // Dictionary.Add throws on a duplicate textKey, so the table's keys must be unique.
            indexMap.Add(languageList[i].textKey, i);
        }
    }
    
    public SystemLanguage CurrentLanguage	//当前语言
    { 
        get{ return currentLanguage;}
    }
    
    public string CurrentLanguageName() {
            switch ( currentLanguage ) {
                case SystemLanguage.English:
                    return "en";
                case SystemLanguage.ChineseSimplified:
                    return "cn";
                case SystemLanguage.German://德语
                case SystemLanguage.Spanish:
                case SystemLanguage.Portuguese:
                default:
                    return "en";
            }
    }

    public void SetLanguageBySystem() {	// 根据设备语言设置语言
        // A stored -1 (nothing saved) or any unsupported value falls back to the device language,
        // which Validate then turns into English if that is unsupported too.
        currentLanguage = (SystemLanguage)LocalStorage.GetInt(STORAGE_KEY, -1);
        if (!Supported(currentLanguage)) 
        {
            currentLanguage = Application.systemLanguage;
        }

        Validate();
    }

    public void ResetLanguage( SystemLanguage language ) 
    {	// 重置语言
        if ( currentLanguage == language ) {
            return;
        }
        
        currentLanguage = language;		// 设置语言
        Validate();
        
        // Listeners are notified before the new value is written to LocalStorage.
        EventManager.Instance.Trigger<LanguageChangedEvent>().TriggerInMainThread();

        LocalStorage.SetInt(STORAGE_KEY, (int)currentLanguage);
    }

    public string GetStringByKey( EnumTextKey key, string defaultString = null ) 
    {	// 根据 key 获取词组
        return GetStringByKey(key.ToString(), defaultString);
    }

    /// <summary>
    /// Null, empty or unknown keys return defaultString, or "&lt;key&gt; is not found" when it is
    /// null; GetStringByIndex treats an empty default as missing as well.
    /// </summary>
    public string GetStringByKey(string key, string defaultString = null)
    {	// 根据 key 获取词组
        if ( !string.IsNullOrEmpty(key) && indexMap.ContainsKey(key) ) {
            return GetFinialString(indexMap[key]);
        }
        
        if (defaultString == null) {
            return key + " is not found";
        }
        return defaultString;
    }

    public string GetStringByIndex( int index, string defaultString = null) {
        if ( languageList != null && index >= 0 && index < languageList.Count) {
            return GetFinialString(index);
        }
        if ( string.IsNullOrEmpty(defaultString) ) {
            return index.ToString() + " is not found";
        }
        return defaultString;
    }
    

    # region 内部函数
    
    private string GetFinialString( int index ) 
    {	// 根据当前语言和 索引, 获取最终词组
        switch ( currentLanguage ) {
            case SystemLanguage.English:
                return languageList[index].en;
            case SystemLanguage.ChineseSimplified:
                return languageList[index].cn;
            case SystemLanguage.German://德语
            case SystemLanguage.Spanish:
            case SystemLanguage.Portuguese:
            default:
                    return languageList[index].en;
        }
    }

    private void Validate() {	// 语言检查, 不支持就设置为英语

        if ( !Supported(currentLanguage) ) {
            currentLanguage = SystemLanguage.English;
        }
    }

    private bool Supported( SystemLanguage language ) 
    {	// 当前语言是否支持
        switch ( language ) {
            case SystemLanguage.English:
            case SystemLanguage.ChineseSimplified:
                return true;
            default:
                return false;
        }
    }
    # endregion
}
