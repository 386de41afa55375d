/*
 * Switches Unity scenes for the whole game. ChangeScene only queues a scene, which Update then
 * loads by build index. ChangeNextScene instead runs a coroutine that passes through EmptyScene,
 * frees memory, loads the target by name asynchronously and drives an optional loading bar from
 * caller callbacks. _async carries a pending load from one coroutine run to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneMan : SingletonPersistent<SceneMan> {
	/// <summary>
	/// Update loads by the enum's integer value and the coroutine by its name. The values must
	/// therefore match the build-settings order, and the names must match the scene names.
	/// </summary>
	public enum Scene
	{
		Invalid = -1,
		AppLoader,
		Updating,
		Login,
		Island, 
		MapUpdating, 
		Level,
		EmptyScene,
	}

	Scene scene = Scene.Invalid;
	Scene nextScene = Scene.Invalid;

	AsyncOperation _async = null;

	void Start() {
	}

	void Update() {
		// The switch happens on the next frame, and a later ChangeScene in the same frame replaces
		// an earlier one.
		if (nextScene != Scene.Invalid) {
			scene = nextScene;
			nextScene = Scene.Invalid;
            Singleton<UIManager>.Instance.ClearAllWindows();
			SceneManager.LoadScene((int)scene);
            UIRoot.Instance.ResetWorldCamera();
		}
	}

	public void ChangeScene(Scene next)
	{
		nextScene = next;        
	}

	public void ChangeToLevelScene(int mapId, int levelId)
	{
		LevelManager.m_MapId = mapId;
		LevelManager.m_LevelId = levelId;
		MapUpdatingScene.Create();
	}

	public void ChangeNextSceneDirect(Scene nextSceneId)
	{
		SceneManager.LoadScene(nextSceneId.ToString());
		UIRoot.Instance.ResetWorldCamera();
	}
    
    public void ChangeNextScene(Scene nextSceneId, Func<int, int> onProgress, Action onFinished = null, Func<int, int> onPostProgress = null, Action onPostFinished = null, bool showLoading = true)
    {
		if(showLoading) {
			Singleton<UIManager>.Instance.ShowIndicator();
			ResourceManager.LoadUI("loading/Prefabs/loading", (GameObject obj) => {
				Singleton<UIManager>.Instance.HideIndicator();
				if(obj) {
					// The loading UI is kept across the scene loads below, and the coroutine
					// destroys it at the end. If the prefab fails to load, the switch goes ahead
					// without a bar.
					GameObject.DontDestroyOnLoad(obj);
					LoadingController lc = obj.GetComponent<LoadingController>();
					StartCoroutine(OnChangeNextScene(lc, nextSceneId, onProgress, onFinished, onPostProgress, onPostFinished));
				} else {
					StartCoroutine(OnChangeNextScene(null, nextSceneId, onProgress, onFinished, onPostProgress, onPostFinished));
				}
			});
		} else {
			StartCoroutine(OnChangeNextScene(null, nextSceneId, onProgress, onFinished, onPostProgress, onPostFinished));
		}
    }
    
    IEnumerator OnChangeNextScene(LoadingController loadingController, Scene nextSceneId, Func<int, int> onProgress, Action onFinished, Func<int, int> onPostProgress, Action onPostFinished)
    {
        // A load left pending by an earlier run, held with activation off, is allowed to finish
        // first.
        if (_async != null) {
            _async.allowSceneActivation = true;
            yield return _async;
            _async = null;
        }

        if (nextSceneId != Scene.Invalid) {
			Singleton<UIManager>.Instance.ClearAllWindows();
            // Going through EmptyScene first lets the old scene's assets become unused, so
            // UnloadUnusedAssets and GC.Collect can free them before the target loads.
            _async = SceneManager.LoadSceneAsync(Scene.EmptyScene.ToString());
            _async.allowSceneActivation = true;

            yield return _async;

            _async = null;
            UIRoot.Instance.ResetWorldCamera();
			LocalStorage.Save();
			Resources.UnloadUnusedAssets();
			GC.Collect();
            _async = SceneManager.LoadSceneAsync(nextSceneId.ToString());
            // When onProgress is given, activation is held until the caller reports 100.
            _async.allowSceneActivation = (onProgress == null);
        }

        int progress = 0;
        float pp = 0.0f;
        if (onProgress != null) {
            while (progress < 100) {
                // onProgress takes the current value and returns the new one; the loop ends only
                // once it reaches 100.
                progress = onProgress(progress);
                if (loadingController != null) {
                    pp = progress / 100f;
                    if (onPostProgress != null) {
                        // A post phase takes the second half of the bar, so this phase fills only
                        // 0 to 0.5.
                        pp *= 0.5f;
                    }
                    loadingController.SetProgress(pp);
                }
                yield return null;
            }
            
            if (_async != null) {
                _async.allowSceneActivation = true;
                yield return _async;
            }
        }
        else if (_async != null)
        {
            while (_async != null && !_async.isDone)
            {
                // asyc progress 有时候跳跃...
                if (progress < 100)
                {
                    // Without caller progress, the bar advances 10 per frame up to 100, e.g. 30
                    // after three frames. It jumps to full, or to half, once the load is done.
                    progress += 10;
                }

                if (loadingController != null)
                {
                    pp = progress / 100f;
                    if (onPostProgress != null)
                    {
                        pp *= 0.5f;
                    }
                    loadingController.SetProgress(pp);
                }
                yield return null;
            }

            if (loadingController != null)
            {
                pp = 1;
                if (onPostProgress != null)
                {
                    pp = 0.5f;
                }
                loadingController.SetProgress(pp);
            }
        }

        _async = null;
        UIRoot.Instance.ResetWorldCamera();

        if (onFinished != null) {
            onFinished();
        }

        progress = 0;

        if (onPostProgress != null) {
            while (progress < 100) {
                progress = onPostProgress(progress);
                if (loadingController != null) {
                    // Maps the post phase onto the upper half of the bar, so 60 gives 0.5 + 0.3 =
                    // 0.8.
                    loadingController.SetProgress(0.5f + progress / 200f);
                }
                yield return null;
            }
            
            if (loadingController != null) {
                loadingController.SetProgress(1f);
            }
        }

        if (loadingController != null) {
            GameObject.DestroyObject(loadingController.gameObject);
            loadingController = null;
        }

        // Waits one frame after removing the bar before onPostFinished runs.
        yield return null;
        
        if (onPostFinished != null) {
            onPostFinished();
        }

        if (UnityEngine.EventSystems.EventSystem.current) {
            float inchToCm = 2.54f;
            float DragThresholdCM = 0.5f;
            // Sets the drag threshold to 0.5 cm in pixels: at 326 dpi, 0.5 * 326 / 2.54 ≈ 64.2,
            // truncated to 64.
            UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = (int)(DragThresholdCM * Screen.dpi / inchToCm);
        }
    }
}
