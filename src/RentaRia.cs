/*
 * Sets up the Drarevex SDK and owns the ads and in-app purchase components, each on its own
 * GameObject kept across scene loads. A repeat Initialize clears the SDK and destroys the previous
 * ads and IAP objects before building a fresh ads manager. InitializeIAP runs separately and
 * creates the IAP center only for a non-empty product list when none exists.
 */
using System.Linq;
using Drarevex;
using PluginStructs = Drarevex.PluginStructs;
using Drarevex.Json;

using UnityEngine;
using UnityEngine.UI;


public class RentaRia : Singleton<RentaRia>
{
    public IAPCenter iap
    {
        get;
        private set;
    }

    public AdsManager ads
    {
        get;
        private set;
    }

    private bool m_Inited = false;

    public void Initialize(DrarevexSetting setting)
    {
        if (m_Inited)
        {
            SDK.GetInstance().Clear();
            UnityEngine.Object.DestroyImmediate(ads.gameObject);
            if (iap != null)
            {
                UnityEngine.Object.DestroyImmediate(iap.gameObject);
            }
        }

        SDK.GetInstance().Initialize(setting.settingJson);

        var go = new GameObject("__Drarevex_AdsManager__");
        ads = go.AddComponent<AdsManager>();
        ads.Initialize(setting.adsSettinJson);
        GameObject.DontDestroyOnLoad(go);

        m_Inited = true;
    }

    public void InitializeIAP(PluginStructs.ProductInfo[] productInfos)
    {
        // Unity's == treats a destroyed component as null, so after a repeat Initialize destroys
        // the old IAP object, this check lets a new one be created.
        if (iap == null && productInfos != null && productInfos.Length > 0)
        {
            var go = new GameObject("__Drarevex_IAPCenter__");
            iap = go.AddComponent<IAPCenter>();
            iap.Intialize(productInfos.ToList());
            GameObject.DontDestroyOnLoad(go);
        }
    }
}
