/*
 * Loads a UI asset bundle from the local data path in a coroutine started on Awake, instantiates
 * its "update" prefab and keeps it across scenes, then hands control to the Updating scene and
 * initialises the game.
 */
using UnityEngine;
using System.Collections;
using Fenvitec;
using System.IO;

public class AppLoader : MonoBehaviour
{
    public string m_Group = "ui_login";

    void Awake()
    {
        StartCoroutine(PreLoad());
    }

    private void Start()
    {
       
    }

    public IEnumerator PreLoad()
    {
        GameObject updateObj = null;
        // With the default group this gives "ui_login/ui_login.bdl".
        string assetPath = string.Format("{0}/{1}{2}", m_Group, m_Group, ".bdl");
        string url = Path.Combine(Fenvitec.Const.LocalUrl, assetPath);
        WWW www = new WWW(url);
        yield return www;
        AssetBundle bundle = www.assetBundle;
        GameObject updatePrefab = bundle.LoadAsset<GameObject>("update");
        updateObj = Instantiate(updatePrefab);
        // Passing false frees the bundle but keeps assets already loaded, so the instantiated
        // object stays intact.
        bundle.Unload(false);
        www.Dispose();
        Resources.UnloadUnusedAssets();

        DontDestroyOnLoad(updateObj);
        //新流程打开Update场景
        SingletonPersistent<SceneMan>.Instance.ChangeNextSceneDirect(SceneMan.Scene.Updating);
        SingletonPersistent<GameManager>.Instance.InitGame();
       
        yield break;
    }    
}
