/*
 * Locale returned by IOSUtility.GetLocale.
 */
using System;

namespace Drarevex.PluginStructs
{
    [Serializable]
    public class RETLocaleInfo
    {
        public string language;
        public string region;
        public string currency;
        public string script;    

        public override string ToString()
        {
            // Language "en" and region "US" give "en_US", and a null region gives "en_".
            return string.Format("{0}_{1}", language, region);
        }
    }
}
