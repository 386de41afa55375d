/*
 * Preload step function for the login scene. Each call maps the caller's progress to the next
 * value, and step 3 starts loading the login UI prefab, whose callback bumps the counter and
 * parents the prefab under the LoginLoader instance. OnPreLoadFinished destroys the updating scene
 * and notifies GameManager.
 */
using UnityEngine;

public class LoginLoader : SingletonOnce<LoginLoader>
{
    private static int _progress = 0;

    void Start()
    {
    }

    /// <summary>
    /// Trace: 1 gives 1 with no instance, else 2. 2 gives 3. 3 gives 4, then 5 once the prefab
    /// loads. 4 returns the stored value unchanged. 5 or more adds 10.
    /// </summary>
    public static int PreLoad(int progress)
    {
        if (progress == 1)
        {
            if (Instance == null)
            {
                _progress = progress;
            }
            else
            {
                _progress = 2;
            }
        }
        else if (progress == 3)
        {
            _progress = 4;
            ResourceManager.LoadUI("login/Prefabs/login", (GameObject obj) =>
            {
                _progress++;
                if (obj)
                {
                    obj.transform.SetParent(Instance.transform, false);
                }
            });
        }
        else if (progress != 4)
        {
            if (progress < 5)
            {
                _progress = progress + 1;
            }
            else
            {
                _progress = progress + 10;
            }
        }

        return _progress;
    }

    public static void OnPreLoadFinished()
    {
        Debug.Log("Login: LoginLoader.OnPreLoadFinished...");
        if (UpdatingScene.instance != null && UpdatingScene.instance.gameObject != null)
        {
            MonoBehaviour.Destroy(UpdatingScene.instance.gameObject);
        }

        SingletonPersistent<GameManager>.Instance.OnLoginEnd();
    }
}
