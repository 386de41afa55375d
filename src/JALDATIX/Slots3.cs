/*
 * Offers two static text lookups that forward to LanguageManager, and a loading screen with a
 * progress bar, animated dots and rotating tips. DisplayLoadingScreen keeps one shared instance,
 * creating it from the LoadingUI prefab when needed, stops its running coroutines, installs the
 * caller's callbacks and starts two coroutines: one animating the dots, one optionally swapping
 * scenes through an empty scene and driving progress. The progress callback is called once per
 * frame with its own last return value until that value reaches 100. With a post-progress callback
 * the bar is split, the main phase filling 0–50 and the post phase 50–100; afterwards the instance
 * destroys itself unless autoDestroy was false.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

using System.Collections;
using System.Collections.Generic;



namespace JALDATIX
{
    public class Slots3
    {
        # region Language

        /// <summary>
        /// Both overloads pass straight through, so a missing key comes back as the key followed by
        /// " is not found".
        /// </summary>
        public static string L(EnumTextKey key)
        {	// 根据 key 获取词组
            return Singleton<LanguageManager>.Instance.GetStringByKey(key);
        }

        public static string L(string key)
        {	// 根据 key 获取词组
            return Singleton<LanguageManager>.Instance.GetStringByKey(key);

        }
        # endregion
    }
}
public class LoadingScreenManager : MonoBehaviour
{
    /// <summary>
    /// Seconds each dot step stays on screen, so one full blank-to-three-dots cycle takes four
    /// times this.
    /// </summary>
    public float m_periodLoading = 0.5f;
    private bool m_autoDestroy = true;
    public enum State{
        Loading = 0,
        Checking,
        Updating,
    }
    
    public Slider m_slider;	// 进度条
    public Text m_textProgress;	// 进度条百分数
    public Text m_textAppVersion;	// app version
    public Text[] m_textLoadings;	// 读取 "..."
    public GameObject[] m_objLoadings;	// 读取界面
    public Text m_textSize;	// This file size
    
    public Text m_textRandom;     // random tips prefab
    public Text m_textRandomLoading;  // random tips based on new backgrounds
    public string[]   m_randomTipKeys;
    private Text m_textLoading;	// 读取中
    
    //换场景
    private bool m_isChangeScene = false;
    private string m_nextScene = null;
    
    private AsyncOperation _async = null;
    
    Func<int, int> m_callbackProgress = null;	// 返回值是 0-99的整数, 下次调用时的入参就是上一次调用的返回值, 也为进度
    Action<bool> m_callbackFinished = null;	// 入参为 true;
    Func<int, int> m_callbackPostProgress = null;
    Action m_callbackPostFinished = null;
    
    private List<string> m_randomTips = null;

    /// <summary>
    /// Index of the next tip and the progress span each tip covers; with 4 tips the span is 25, so
    /// tips switch as progress passes 0, 25, 50 and 75.
    /// </summary>
    private int currentTipIdx;
    private int randomInterval;
    
    /// <summary>
    /// The one shared instance every static method works on; Start adopts a scene-placed copy when
    /// none is set yet.
    /// </summary>
    private static LoadingScreenManager g_loadingManager = null;

    private int _loadedProgress = 0;
    /// <summary>
    /// Setting it updates the percentage text and the slider (value / 100) and, while tips are
    /// shown and progress has passed the current tip's threshold, moves to the next tip; at most
    /// one tip advances per assignment.
    /// </summary>
    private int m_loadedProgress {
        get {
            return _loadedProgress;
        }
        set {
            _loadedProgress = value;
            m_textProgress.text = m_loadedProgress.ToString();
            m_slider.value = _loadedProgress / 100f;

            if(m_textRandom.gameObject.activeSelf && _loadedProgress > currentTipIdx * randomInterval)
            {
                NextRandomTip();
            }
        }
    }
	
	/// <summary>
	/// Hides the tip text, shows only the panel whose index equals the state's number and points
	/// the dot animation at that panel's text; only indices below the shorter of the two arrays are
	/// touched.
	/// </summary>
	private State LoadingState{
		set{
			m_textRandom.gameObject.SetActive(false);
            int indexLoading = (int)value;
            for (int i = 0; i < m_objLoadings.Length && i < m_textLoadings.Length; i++)
            {
                if (i == indexLoading)
                {
                    m_objLoadings[i].SetActive(true);
                    m_textLoading = m_textLoadings[i];
                    m_textLoading.text = string.Empty;
                }
                else
                {
                    m_objLoadings[i].SetActive(false);
                }
            }
		}
		
	}
    
    /// <summary>
    /// Ignored when no size label is assigned; otherwise it sets the text and re-enables the label
    /// if it had been hidden.
    /// </summary>
    private string TextSize{
        set{
            if(m_textSize)
            {
                m_textSize.text = value;
                if(!m_textSize.enabled)
                {
                    m_textSize.enabled = true;
                }
            }
        }
    }

    private bool TextSizeVisible
    {
        set
        {
            if (m_textSize)
            {
                m_textSize.enabled = value;
            }
        }
    }

	void Start() {
        if ( g_loadingManager == null ) {
            g_loadingManager = this;
        }

        m_textAppVersion.text = DeviceHelper.GetAppVersion();
	}
    
    void OnDestroy()
    {
        StopAllCoroutines();
    }
	
	/// <summary>
	/// The dot animation and the loading work run as separate coroutines on this object, so End or
	/// OnDestroy stops both together.
	/// </summary>
	void Begin() {
		StartCoroutine(LoadingEmptyScene());
		StartCoroutine(Loading());
	}

    void End() {

        StopAllCoroutines();
    }

    /// <summary>
    /// Display the specified loading screen.
    /// </summary>
    /// <param name="isShow">If set to <c>true</c> is show.</param>
    /// <param name="changeScene">If set to <c>true</c> change scene.</param>
    /// <param name="nextScene">Next scene.</param>
    /// <param name="callbackProgress">Call back progress.</param>
    /// <param name="callbackFinished">Call back finished.</param>
    public static void DisplayLoadingScreen(bool isShow, bool changeScene = false, string nextScene = null, Func<int, int> callbackProgress = null, Action<bool> callbackFinished = null, Func<int, int> callbackPostProgress = null, Action callbackPostFinished = null, bool autoDestroy = true, bool useRandomTip = false) {
		if (isShow) {
			if ( g_loadingManager == null ) {	//  如果打开, 创建
                GameObject go = Instantiate(Resources.Load("PreFab/LoadingUI", typeof(GameObject))) as GameObject;
                g_loadingManager = go.GetComponent<LoadingScreenManager>();
            }
            
            // Stopping first means a second call during a load abandons the previous run's
            // coroutines and replaces its callbacks.
            g_loadingManager.End();		//  如果已经打开, 则先关闭, 继续打开

			g_loadingManager.m_loadedProgress = 0;
            g_loadingManager.m_callbackProgress = callbackProgress;
            g_loadingManager.m_callbackFinished = callbackFinished;
            g_loadingManager.m_callbackPostProgress = callbackPostProgress;
            g_loadingManager.m_callbackPostFinished = callbackPostFinished;
            
            if (!changeScene || nextScene == null) {
                g_loadingManager.m_isChangeScene = false;
                g_loadingManager.m_nextScene = null;
            }else {
                DontDestroyOnLoad(g_loadingManager.gameObject);
                g_loadingManager.m_isChangeScene = true;
                g_loadingManager.m_nextScene = nextScene;
            }
			g_loadingManager.m_autoDestroy = autoDestroy;
			
            g_loadingManager.LoadingState = State.Loading;
			g_loadingManager.Begin();

			
		}else {
			if ( g_loadingManager != null ) {
				DestroyImmediate(g_loadingManager.gameObject);
                g_loadingManager = null;
			}
		}
        
        if(useRandomTip)
        {
            g_loadingManager.SetRandomText();
        }
	}
	
	public static void SetLoadingState(State ss){
		if(g_loadingManager){
			g_loadingManager.LoadingState = ss;
		}
	}

    public static void PlayRandomText()
    {
        if(g_loadingManager)
        {
            g_loadingManager.SetRandomText();
        }
    }

    /// <summary>
    /// Hides every loading panel, shows the tip label, moves the dot animation onto it and resets
    /// tip progress; the span divides 100 by the tip count with integer division, e.g. 3 tips give
    /// 33.
    /// </summary>
    private void SetRandomText()
    {
        for (int i = 0; i < m_objLoadings.Length; i++)
        {
            m_objLoadings[i].SetActive(false);
        }
        m_textRandom.gameObject.SetActive(true);
        m_textLoading = m_textRandomLoading;

        if (m_randomTips == null || m_randomTips.Count == 0)
        {
            InitRandomTips();
        }
        currentTipIdx = 0;
        randomInterval = 100 / m_randomTips.Count;
    }
    
    public static void UpdateSize(string textSize){
        if(g_loadingManager){
            g_loadingManager.TextSize = textSize;
        }
    }

    public static void SetTextSizeVisible(bool _enabled)
    {
        if (g_loadingManager)
        {
            g_loadingManager.TextSizeVisible = _enabled;
        }
    }

    public static void DoDestroy()
    {
        if (g_loadingManager)
        {
            Destroy(g_loadingManager.gameObject);
            g_loadingManager = null;
        }
    }

    /// <summary>
    /// Appends one localized string per key; with an empty key array the list gets a single
    /// "Loading" entry.
    /// </summary>
    private void InitRandomTips()
    {
        if (m_randomTips == null)
        {
             m_randomTips = new List<string>();
        }
        if (m_randomTipKeys == null || m_randomTipKeys.Length == 0)
        {
            m_randomTips.Add("Loading");
        }
        for(int i = 0; i < m_randomTipKeys.Length; i++)
        {
            m_randomTips.Add(Singleton<LanguageManager>.Instance.GetStringByKey(m_randomTipKeys[i]));
        }
    }

    /// <summary>
    /// Shows the tip at the current index and widens the label to its preferred width; the index
    /// still advances past the end, after which further calls change no text.
    /// </summary>
    private void NextRandomTip()
    {
        if (m_randomTips.Count > currentTipIdx)
        {
            m_textRandom.text = m_randomTips[currentTipIdx];
            m_textRandom.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_textRandom.preferredWidth);
        }
        ++currentTipIdx;
    } 

    /// <summary>
    /// Runs the whole load in order: finish any pending activation, optionally pass through the
    /// empty scene, run the progress phase, call the finished callback, run the post phase, call
    /// the post-finished callback, then self-destroy and set the drag threshold.
    /// </summary>
    private IEnumerator LoadingEmptyScene() {

		//切换到空场景时等待上个场景结束
		if (_async != null)
		{
            // A load left from a previous run is allowed to activate and awaited first, so it
            // completes before a new load starts.
            _async.allowSceneActivation = true;
			yield return _async;
			_async = null;
		}
		
		bool needChangeScene = false;
		bool hasPostEvent = m_callbackPostProgress != null;
        if ( m_isChangeScene && m_nextScene != null ) {
            needChangeScene = true;
        }
        
        if (needChangeScene ) {	// 先切换到空场景并释放资源, 再异步切换到目标场景
			_async = SceneManager.LoadSceneAsync("emptyScene");
			_async.allowSceneActivation = true;
			yield return _async;
			_async = null;

			// Bundle work is cancelled and cleaned and unused assets unloaded while only the empty
			// scene is active, so the previous scene's assets can be freed before the target scene
			// loads.
			SingletonPersistent<Fenvitec.BundleManager>.Instance.CancelAll(true);
			SingletonPersistent<Fenvitec.BundleManager>.Instance.Clean(true);
			Resources.UnloadUnusedAssets();

            _async = SceneManager.LoadSceneAsync(m_nextScene);	// 异步切换
            _async.allowSceneActivation = m_callbackProgress == null;	// 如果 progress 回调为null, 则立刻切换
        }

        m_loadedProgress = 0;
        
		int progress = 0;
		if ( m_callbackProgress != null ) {
			while(progress < 100)
			{
				progress = m_callbackProgress(progress);	// 回调, 加载资源, 更新界面等
				// With a post phase this half covers 0–50, so a callback return of 60 shows as 30.
				m_loadedProgress = hasPostEvent ? Mathf.RoundToInt(progress * 0.5f) :progress;
				yield return null;
			}
            m_loadedProgress = hasPostEvent ? 50 : 100;
            if(needChangeScene)
            {
                // Activation is held until the callback reports 100, so the scene switch waits for
                // the caller's work.
                _async.allowSceneActivation = true;
                yield return _async;
            }
		}else if(needChangeScene)
		{
			while(!_async.isDone)
			{	// 每次增加10 以假装有进度条(直接拉满进度条会觉得卡卡的)
				if(progress < 100)
				{
					progress += 10;
					m_loadedProgress = hasPostEvent ? Mathf.RoundToInt(progress * 0.5f) :progress;
				}
				yield return null;
			}

            m_loadedProgress = hasPostEvent ? 50 : 100;
		}
        _async = null;
        
        // The finished callback is cleared after its call only when the screen is going to destroy
        // itself.
        if (m_callbackFinished != null) {
            m_callbackFinished(true);
            if(m_autoDestroy)
            {
                m_callbackFinished = null;
            }
        }

        progress = 0;
        // The post phase adds half its own progress to where the main phase ended, e.g. 50 +
        // round(80 × 0.5) = 90.
        int loadedProgress = m_loadedProgress;
        if(m_callbackPostProgress != null)
        {
            while(progress < 100 && m_callbackPostProgress != null)
            {
                progress = m_callbackPostProgress(progress);
                m_loadedProgress = loadedProgress + Mathf.RoundToInt(progress * 0.5f);
                yield return null;
            }
            m_loadedProgress = 100;
        }
        if (m_callbackPostFinished != null) {
			m_callbackPostFinished();
			m_callbackPostFinished = null;
		}

		// 加载完成
		if (m_autoDestroy && g_loadingManager != null ) {
			Destroy(g_loadingManager.gameObject);
            g_loadingManager = null;
            m_isChangeScene = false;
            m_nextScene = null;
        }

		// The threshold is sensitivity × dpi / 2.54 pixels, about half a centimetre of finger
		// travel; at 326 dpi that is (int)(0.5 × 326 / 2.54) = 64 pixels.
		if (EventSystem.current)
		{
			//根据屏幕物理尺寸修改拖动敏感度(2.54cm)
			float visualMinDistance = 2.54f; //unit:cm
			float sensitivity = 0.5f;
			EventSystem.current.pixelDragThreshold = (int)(sensitivity * Screen.dpi / visualMinDistance);
		}
    }
    
    /// <summary>
    /// 读取文字: .., ..., ...
    /// </summary>
    private IEnumerator Loading()
    {
        // Cycles the active loading text through blank, one, two and three dots for as long as the
        // coroutine runs, skipping writes while no label is set.
        while(true)
        {
		if (m_textLoading) {
			m_textLoading.text = string.Empty;
		}
		yield return new WaitForSeconds(m_periodLoading);
		
		if (m_textLoading) {
			m_textLoading.text = ".";
		}
		yield return new WaitForSeconds(m_periodLoading);
		
		if (m_textLoading) {
			m_textLoading.text = "..";
		}
		yield return new WaitForSeconds(m_periodLoading);

		if (m_textLoading) {
			m_textLoading.text = "...";
		}
		yield return new WaitForSeconds(m_periodLoading);
        }
    }
}
