/*
 * Serializable project settings: a resource version string, Facebook debug and release values, a
 * list of texture import ignores and Spine event lists for waiter and customer. Fields start with
 * values, so a newly built instance has empty lists and strings rather than nulls.
 */
using System.Collections.Generic;
using System;

/// 專案設定
[Serializable]
public class ProjectConfig
{
    /// 當前SDK本地資源版本號
    public string resVersion = "0.0.0";

    public ProjectFacebookConfig facebook = new ProjectFacebookConfig();

    /// 忽略Contexture
    public List<string> texturePostImportIgnores = new List<string>();

    /// Spine Event
    public SpineEventsConfig spineEvents = new SpineEventsConfig();
}

[Serializable]
public class ProjectFacebookConfig
{
    public string debug;
    public string release;
}

[Serializable]
public class SpineEventsConfig
{
    public string dir = string.Empty;
    public List<SpineEvent> waiter = new List<SpineEvent>();
    public List<SpineEvent> customer = new List<SpineEvent>();

    [Serializable]
    public class SpineEvent
    {
        public string clip = string.Empty;
        /// <summary>
        /// Not initialized, so it starts at 0.
        /// </summary>
        public float duration;
        public string evt = string.Empty;
    }
}
