/*
 * Runs one level scene. LevelManager loads the map data and preloads assets through a stepped
 * progress counter. It then drives each frame through the waiter, the mode-specific game behaviour
 * and the current level state. Touches are converted to world space and offered to map areas, and
 * a guide mask can filter them. It also tracks customer bills, combo streaks and celebration
 * effects, and on exit it switches to the island scene. LevelPreLoadPool caches hidden UI objects,
 * loaded one at a time, and LevelResult turns a final score and star thresholds into stars,
 * success and extra-chance checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Instance casts the shared GestureSingleton instance, so any caller of it assumes the active
/// gesture singleton is this class.
/// </summary>
public class LevelManager : GestureSingleton, IEventHandler<LevelCurrencyActiveEvent>
{
    public Canvas m_TemplateCanvas;
    public Map m_Map;
    public Waiter m_Waiter;
    /// <summary>
    /// These statics live across scene loads; m_MapId and m_LevelId must be set before Start,
    /// because -1 means no map is chosen and nothing is loaded.
    /// </summary>
    public static GameBehaviour m_GameBehaviour;
    public static int m_MapId = -1;
    public static int m_LevelId = -1;

    /// <summary>
    /// Preloaded at PreLoad step 13 and cleaned in OnDestroy.
    /// </summary>
    public CustomerPool customerPool = new CustomerPool();
    public LevelPreLoadPool levelPreLoader = new LevelPreLoadPool();
    /// <summary>
    /// While set, Update does nothing at all, so the waiter, behaviour and state all freeze
    /// together.
    /// </summary>
    bool m_GamePause;
    TableCombo combo = null;
    /// <summary>
    /// Id of the first combo row whose effect was shown; ShowComboEffect subtracts it from the
    /// combo level to number the displayed combo.
    /// </summary>
    int m_FirstComboId = -1;
    public GameLog.LevelEndInfo StatisticData = null;

    public int ComboLevel { get; set; }

    public int LastComboTime { get; set; }

    public int MaxComboLevel { get; set; }

    public int ServiceCunstomerCount { get; set; }

    public bool GestureEnable { get; set; }
    public bool IsEditor { get; set; }

    /// <summary>
    /// One cloned canvas per sorting order, created on demand by GetGameCanvas and destroyed in
    /// Reload.
    /// </summary>
    Dictionary<int, Canvas> m_GameCanvasMap = new Dictionary<int, Canvas>();
    /// <summary>
    /// Created only in InitGame; every bill method except GetFirstBill needs InitGame to have run
    /// first.
    /// </summary>
    List<CustomerBill> m_CustomerBills;

    protected bool m_GameExited = false;
    /// <summary>
    /// Recorded on finger down, so a release can be ignored when the press began over UI even if it
    /// ends off UI.
    /// </summary>
    private bool m_IsTouchOverUI;

    protected LevelState m_GameState;
    LevelGuider m_GuideController;

    public static new LevelManager Instance
    {
        get
        {
            return (LevelManager)GestureSingleton.instance;
        }
    }

    protected virtual void Start()
    {
        // Paired with the Unsubscribe in OnDestroy; without it the destroyed manager would keep
        // receiving currency events.
        EventManager.Instance.Subscribe<LevelCurrencyActiveEvent>(this);

        IsEditor = false;
        Singleton<BackgroundDataManager>.Instance.IsInIsland = false;
        // Loading starts only when a map was chosen beforehand.
        if (m_MapId != -1)
        {
            TryLoad();
        }
    }

    protected override void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<LevelCurrencyActiveEvent>(this);
        base.OnDestroy();
        customerPool.Clean();
    }

    protected virtual void Update()
    {
        // Per-frame order is waiter, then game behaviour, then level state, all with the same
        // delta time.
        if (m_GamePause || m_GameExited)
        {
            return;
        }

        float deltaTime = Time.deltaTime;

        if (m_Waiter != null)
        {
            m_Waiter.Update(deltaTime);
        }

        if (m_GameBehaviour != null)
        {
            m_GameBehaviour.OnGameRunning(deltaTime);
        }

        if (m_GameState != null)
        {
            m_GameState.OnExecute(deltaTime);
        }
    }

    /// <summary>
    /// Ticks the cook content of each map area that has one. Update does not call this, so another
    /// caller must drive it.
    /// </summary>
    public void ContentUpdate(float dt)
    {
        var list = m_Map.GetMapAreas();
        for (int i = 0; i < list.Count; i++)
        {
            var cookContent = list[i].CookContent;
            if (cookContent != null)
            {
                cookContent.Execute(dt);
            }
        }
    }

    void TryLoad()
    {
        // Loading is asynchronous: the Map component is taken from this object or added to it, and
        // mapId is set before Load so Init sees the right map.
        ResourceManager.LoadMapData(m_MapId, delegate(string txt){
            if (m_Map == null)
            {
                m_Map = GameObject_MonoBehaviour.GetOrCreateComponent<Map>(gameObject);
            }
            m_Map.mapId = m_MapId;
            Load(txt);
        });
    }

    /// <summary>
    /// The old state always gets OnExit before the new one gets OnEnter; passing null just leaves
    /// the current state and clears it.
    /// </summary>
    public void ChangeState(LevelState state)
    {
        if (m_GameState != null)
        {
            m_GameState.OnExit();
        }
        m_GameState = state;
        if (m_GameState != null)
        {
            m_GameState.OnEnter();
        }
    }

    public LevelState GetGameState()
    {
        return m_GameState;
    }

    public Map GetMap()
    {
        return m_Map;
    }

    public Waiter GetWaiter()
    {
        return m_Waiter;
    }

    public GameBehaviour GetGameBehaviour()
    {
        return m_GameBehaviour;
    }

    /// <summary>
    /// Returns an active copy of the template that the caller owns, or null when no template is
    /// assigned.
    /// </summary>
    public Canvas CloneGameCanvas()
    {
        if (m_TemplateCanvas == null)
        {
            Debug.LogError("Error: clone game canvas failed. template canvas is null.");
            return null;
        }

        GameObject canvas = GameObject.Instantiate(m_TemplateCanvas.gameObject) as GameObject;
        canvas.SetActive(true);
        Canvas comp = canvas.GetComponent<Canvas>();

        return comp;
    }

    /// <summary>
    /// Lazily creates one canvas per sorting order: the first call with order 12 clones and stores
    /// a canvas, and later calls with 12 return that same canvas.
    /// </summary>
    public Canvas GetGameCanvas(int order)
    {
        if (m_GameCanvasMap.ContainsKey(order))
        {
            return m_GameCanvasMap[order];
        }

        Canvas canvas = CloneGameCanvas();
        canvas.sortingOrder = order;
        m_GameCanvasMap.Add(order, canvas);

        return canvas;
    }

    /// <summary>
    /// The first load creates MapData; later loads refill the existing object. Either way the map
    /// is re-initialised and the view rebuilt.
    /// </summary>
    public void Load(string json)
    {
        if (m_Map.data == null)
        {
            m_Map.data = MapData.Create(json);
        }
        else
        {
            m_Map.data.Load(json);
        }

        m_Map.Init();
        Reload();
    }
    public virtual void Reload()
    {
        // Per-order canvases are dropped because GetGameCanvas recreates them when they are next
        // needed.
        foreach (var kvp in m_GameCanvasMap)
        {
            DestroyObject(kvp.Value.gameObject);
        }

        m_GameCanvasMap.Clear();

        m_Map.FixCameraPosition();

        m_Map.ReloadMapContents();
    }
    /// <summary>
    /// Resets combo tracking and statistics and makes a fresh bill list before entering the start
    /// story state. It runs from OnPreLoadFinished and from RestartGame.
    /// </summary>
    public void InitGame()
    {
        ComboLevel = 0;
        LastComboTime = 0;
        m_FirstComboId  = -1;
        combo = null;
        MaxComboLevel = 0;
        ServiceCunstomerCount = 0;
        StatisticData = null;
        StatisticData = new GameLog.LevelEndInfo(m_MapId, m_LevelId, "None");
        m_CustomerBills = new List<CustomerBill>();

        ChangeState(new LevelStoryState(this, LevelStoryState.StoryType.START));
    }

    /// <summary>
    /// Needs m_GameBehaviour to be set; the waiter is optional.
    /// </summary>
    public void PauseGame()
    {
        m_GamePause = true;
        m_GameBehaviour.OnGameTimeLinePause();
        m_GameBehaviour.OnGameCustomerPause(true);
        if (m_Waiter != null)
        {
            m_Waiter.Pause();
        }
    }
    public void ResumeGame()
    {
        m_GamePause = false;
        m_GameBehaviour.OnGameTimeLineResume();
        m_GameBehaviour.OnGameCustomerResume(true);
        if (m_Waiter != null)
        {
            m_Waiter.Resume();
        }
    }

    /// <summary>
    /// Logs the statistics with stars set to -1 before finishing the behaviour and leaving the
    /// level.
    /// </summary>
    public void AbortGame()
    {
        SingletonPersistent<SoundManager>.Instance.StopAllEffects();
        StatisticData.stars = -1;
        Singleton<LogMan>.Instance.LevelInfoRecord(StatisticData);
        m_GameBehaviour.OnFinishGame();
        ExitGame();
    }

    /// <summary>
    /// Marks the level exited first, so Update stops before the robots are cleaned and the island
    /// scene is requested with its own preload callbacks.
    /// </summary>
    public void ExitGame()
    {
        MarkExited();
        SingletonPersistent<JALDATIX.Robot.RobotManager>.Instance.Clean();
        SingletonPersistent<SceneMan>.Instance.ChangeNextScene(SceneMan.Scene.Island, null, null, IslandLoader.PreLoad, IslandLoader.OnPreLoadFinished);
    }

    /// <summary>
    /// Stops Update for good and clears the current map and timeline held by MainDataManager.
    /// </summary>
    public void MarkExited()
    {
        m_GameExited = true;

        // Clean current data
        Singleton<MainDataManager>.Instance.CurrentMap = null;
        Singleton<MainDataManager>.Instance.CurrentTimeLine = null;
    }

    /// <summary>
    /// Tears the round down in order: popups, sounds, robots, bills, the statistics log, then the
    /// behaviour. It then resets the map and calls InitGame. break_level is set only after
    /// InitGame, because InitGame replaces StatisticData and would discard the flag.
    /// </summary>
    public void RestartGame()
    {
        Singleton<UIManager>.Instance.ClearPopUpWindows();
        SingletonPersistent<SoundManager>.Instance.StopAllEffects();
        SingletonPersistent<JALDATIX.Robot.RobotManager>.Instance.Clean();

        AbortAllCustomerBill();

        StatisticData.stars = -1;
        Singleton<LogMan>.Instance.LevelInfoRecord(StatisticData);
        m_GameBehaviour.OnFinishGame();
        m_GameBehaviour = null;
        m_Map.ResetAllContent();
        InitGame();
        WaiterReset();
        StatisticData.break_level = true;
        ResumeGame();
    }

    public void RestarGameDebug()
    {
    }
    public bool IsPauseGame()
    {
        return m_GamePause;
    }

    /// <summary>
    /// False when no level state is active; otherwise the state decides.
    /// </summary>
    public bool IsGameRunning()
    {
        if (m_GameState != null)
        {
            return m_GameState.IsGameRunning();
        }
        return false;
    }

    /// <summary>
    /// True only while a guide controller exists and reports itself running.
    /// </summary>
    public bool IsNewGuide()
    {
        if (m_GuideController != null)
        {
            return m_GuideController.IsRunning;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Chooses the behaviour from the level's mode. For any other mode, or a level not found,
    /// m_GameBehaviour keeps its current value, which may be null, and is returned as it is.
    /// </summary>
    public GameBehaviour CreateGameBehaviour()
    {
        TableLevel level = Singleton<MainDataManager>.Instance.CurrentMapTableMan.GetLevelByID(m_LevelId);
        if (level != null)
        {
            switch ((GameMode)level.mode)
            {
                case GameMode.TimeLimit:
                    m_GameBehaviour = new GameBehaviourTimeLimit();
                    break;
                case GameMode.CountLimit:
                    m_GameBehaviour = new GameBehaviourCountLimit();
                    break;
                default:
                    break;
            }
        }

        if (m_GameBehaviour != null)
        {
            m_GameBehaviour.OnGameInit(level, m_LevelId);
        }
        return m_GameBehaviour;
    }

    /// <summary>
    /// Builds the Waiter from the waiter id on the current map's table row. The renderer arrives
    /// asynchronously, so m_Waiter exists before it has a renderer. onFinished runs only after the
    /// renderer is parented to the cook panel and placed at the map's prepare position.
    /// </summary>
    void CreatWaiter(Action onFinished)
    {
        TableMap map = TableManager.GetMapByID(m_MapId);
        TableWaiter waterPerso = TableManager.GetWaiterByID(map.waiter);
        m_Waiter = new Waiter(waterPerso);

        ResourceManager.LoadCharacter(waterPerso.assetsPah, delegate (RoleRenderer role)
        {
            m_Waiter.renderer = role;
            role.transform.SetParent(m_Map.m_CookPanel);
            m_Waiter.InitPosition(m_Map.data.prepare);

            if (onFinished != null)
            {
                onFinished.Invoke();
            }
        });
    }

    /// <summary>
    /// Clears the waiter, puts it in the idle state and queues a ResetTask; it does nothing when no
    /// waiter exists.
    /// </summary>
    public void WaiterReset()
    {
        if (m_Waiter != null)
        {
            m_Waiter.Clean();
            m_Waiter.ChangeState(new WaiterIdleState());
            ResetTask task = new ResetTask(m_Waiter);
            m_Waiter.AddTask(task);
        }
    }

    /// <summary>
    /// While a guide mask is shown, only touches inside the mask pass, and the GestureEnable and
    /// GUI checks are skipped. Otherwise gestures must be enabled and the touch must not be on GUI.
    /// Areas are tried in list order until one consumes the touch, and the behaviour then always
    /// receives it as well.
    /// </summary>
    public override void OnFingerDown(FingerDownEvent e)
    {
        // Stored before any early return, so OnFingerUp sees the state of every press.
        m_IsTouchOverUI = IsTouchedOnGUI();

        if (m_GuideController != null && m_GuideController.HasMask())
        {
            if (!m_GuideController.GMask.IsTouchMask(e.Position))
            {
                return;
            }
        }
        else if (GestureEnable == false || IsTouchedOnGUI())
        {
            return;
        }

        Vector3 worldPos = m_Map.m_GameCamera.ScreenToWorldPoint(e.Position);
        var list = m_Map.GetMapAreas();
        for (int i = 0; i < list.Count; i++)
        {
            var area = list[i];
            if (area.OnTouchBegan(worldPos))
            {
                break;
            }
        }

        if (m_GameBehaviour != null)
        {
            m_GameBehaviour.OnTouchBegan(worldPos);
        }
    }

    /// <summary>
    /// With a guide mask, every release raises TouchAny, and only a release inside the mask also
    /// raises TouchMask and reaches the map. Without a mask, a press that started over UI is
    /// ignored too.
    /// </summary>
    public override void OnFingerUp(FingerUpEvent e)
    {
        if (m_GuideController != null && m_GuideController.HasMask())
        {
            EventManager.Instance.Trigger<GuideEvent>().Data(GuideStepTriggerType.TouchAny).Trigger();
            if (!m_GuideController.GMask.IsTouchMask(e.Position))
            {
                return;
            }
            EventManager.Instance.Trigger<GuideEvent>().Data(GuideStepTriggerType.TouchMask).Trigger();
        }
        else if (GestureEnable == false || IsTouchedOnGUI() || m_IsTouchOverUI)
        {
            return;
        }

        Vector3 worldPos = m_Map.m_GameCamera.ScreenToWorldPoint(e.Position);
        var list = m_Map.GetMapAreas();
        for (int i = 0; i < list.Count; i++)
        {
            var area = list[i];
            if (area.OnTouchEnded(worldPos))
            {
                break;
            }
        }

        if (m_GameBehaviour != null)
        {
            m_GameBehaviour.OnTouchEnded(worldPos);
        }
    }

    public Tile2 GetTileByPosition(Vector3 worldPosition)
    {
        return m_Map.GetTileByPosition(worldPosition);
    }

    public Vector3 GetPostionByTile(Tile2 tile)
    {
        return m_Map.GetPostionByTile(tile);
    }

    public Vector2 GetTileSize()
    {
        return new Vector2(m_Map.data.tileWidth, m_Map.data.tileHeight);
    }

    /// <summary>
    /// The false argument keeps the UI's local position, rotation and scale when it is moved under
    /// the UI canvas.
    /// </summary>
    public void AddUI(Transform ui)
    {
        if (ui != null)
        {
            ui.SetParent(m_Map.m_CanvasUI.transform, false);
        }
    }

    /// <summary>
    /// When relativeTarget is given, the UI is moved to the target's world position plus offset
    /// after it is parented.
    /// </summary>
    public void AddUI(Transform ui, Transform relativeTarget, Vector3 offset)
    {
        if (ui != null)
        {
            ui.SetParent(m_Map.m_CanvasUI.transform, false);
            if (relativeTarget)
            {
                Vector3 position = relativeTarget.position + offset;
                ui.position = position;
            }
        }
    }

    public void AddCharacter(Transform role)
    {
        if (role != null)
        {
            role.SetParent(m_Map.m_CookPanel, false);
        }
    }

    public void AddCustomerBill(CustomerBill cb)
    {
        m_CustomerBills.Add(cb);
    }

    public void RemoveCustomerBill(CustomerBill cb)
    {
        m_CustomerBills.Remove(cb);
    }

    /// <summary>
    /// Closes each bill but leaves the list as it is; AbortAllCustomerBill, by contrast, empties
    /// it.
    /// </summary>
    public void RemoveAllCustomerBill()
    {
        for (int i = 0; i < m_CustomerBills.Count; i++)
        {
            m_CustomerBills[i].CloseBill();
        }
    }

    public void AbortAllCustomerBill()
    {
        for (int i = 0; i < m_CustomerBills.Count; i++)
        {
            m_CustomerBills[i].AbortBill();
        }
        m_CustomerBills.Clear();
    }

    /// <summary>
    /// True when no bill is left open in the list.
    /// </summary>
    public bool IsAllBillClaimed()
    {
        return m_CustomerBills.Count == 0;
    }

    public CustomerBill GetFirstBill()
    {
        if ((m_CustomerBills == null) || (m_CustomerBills.Count == 0))
        {
            return null;
        }

        return m_CustomerBills[0];
    }

    #region Guide

    /// <summary>
    /// Looks for the GameStart guide of this map and level and uses id 0 when none matches. An
    /// existing controller is re-initialised, and its mask is hidden when Init returns false;
    /// otherwise a new controller is created.
    /// </summary>
    public void StartGuide()
    {
        int guideId = 0;
        TableGuide tableGuide = TableManager.GetGuide(item=>
        item.mapID == m_MapId && item.level == m_LevelId && item.triggerType == (int)GuideStepTriggerType.GameStart);
        if (tableGuide != null)
        {
            guideId = tableGuide.id;
        }
        if (m_GuideController != null)
        {
            if (!m_GuideController.Init(guideId))
            {
                m_GuideController.GMask.Hide();
            }
        }
        else
        {
            m_GuideController = LevelGuider.CreateGuide(guideId, null);
        }
    }

    public void AbortGuide()
    {
        if (m_GuideController != null && m_GuideController.IsRunning)
        {
            m_GuideController.OnGuideEnded(true);
        }
    }

    /// <summary>
    /// Does nothing when no guide controller exists.
    /// </summary>
    public void CheckGuide()
    {
        if (m_GuideController == null)
        {
            return;
        }

        m_GuideController.GMask.ChangeTarget(UnityEngine.Vector2.zero, 0, true);
        return;
    }

    /// <summary>
    /// Destroys any current controller before loading, so m_GuideController stays null until the
    /// new one arrives in the callback.
    /// </summary>
    public void PreLoadGuide(Action onFinished)
    {
        if (m_GuideController != null)
        {
            GameObject.Destroy(m_GuideController.gameObject);
            m_GuideController = null;
        }
        LevelGuider.PreLoadGuide(delegate (LevelGuider controller){
            m_GuideController = controller;
            if (onFinished != null)
            {
                onFinished.Invoke();
            }
        });
    }

    #endregion

    #region PreLoad

    /// <summary>
    /// Shared between PreLoad and the load callbacks, which bump it when their work completes.
    /// </summary>
    static int _progress;
    /// <summary>
    /// Runs one preload step and returns the next. Odd steps 1 to 15 poll or start work, and even
    /// steps 8 to 16 wait while a load runs. Each load's callback adds one, so step 8 becomes 9
    /// when the waiter is ready. During a wait the value returned is _progress, not the argument.
    /// </summary>
    public static int PreLoad(int progress)
    {
        // Steps 1, 3 and 5 repeat until the instance exists, the map exists and all cookers have
        // loaded, then jump ahead to 2, 4 and 6.
        if (progress == 1)
        {
            if (LevelManager.Instance == null)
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
            if (LevelManager.Instance.m_Map == null)
            {
                _progress = progress;
            }
            else
            {
                _progress = 4;
            }
        }

        else if (progress == 5)
        {
            if (LevelManager.Instance.m_Map.IsAllCookerLoaded == false)
            {
                _progress = progress;
            }
            else
            {
                _progress = 6;
            }
        }

        else if (progress == 7)
        {
            // _progress moves to 8 before the load starts, so calls made while it runs only wait.
            // The check prefab is kept hidden, then the waiter is created, and its callback moves
            // 8 to 9.
            _progress = 8;
            ResourceManager.LoadPrefab("UI/Level/Prefabs/select_check", delegate (GameObject obj)
            {
                if (obj != null)
                {
                    LevelManager.Instance.m_CheckPrefab = obj.GetComponent<ContentCheck>();
                    obj.SetActive(false);
                }

                LevelManager.Instance.CreatWaiter(delegate ()
                {
                    _progress++;
                });
            });
        }
        else if (progress == 9)
        {
            // Collects each distinct resource group whose record has mapId 0 or matches the
            // current map, so a group is requested once even if listed many times.
            List<string> groupList = new List<string>();
            var recordList = TableManager.GetResourcesList();
            _progress = 10;
            for (int i = 0; i < recordList.Count; i++)
            {
                if (recordList[i].mapId == 0 || recordList[i].mapId == m_MapId)
                {
                    if (!groupList.Contains(recordList[i].group))
                    {
                        groupList.Add(recordList[i].group);
                    }
                }
            }

            ResourceManager.LoadGroupBundles(groupList, delegate ()
            {
                _progress++;
            });
        }
        else if (progress == 11)
        {
            // 12 becomes 13 once the guide controller is loaded.
            _progress = 12;
            LevelManager.Instance.PreLoadGuide(delegate ()
            {
                _progress++;
            });
        }

        else if (progress == 13)
        {
            _progress = 14;
            LevelManager.Instance.customerPool.Preload(delegate ()
            {
                _progress++;
            });
        }

        else if (progress == 15)
        {
            // The six level UI prefabs are preloaded hidden into levelPreLoader; 16 becomes 17
            // when the last one arrives.
            _progress = 16;
            List<string> assetPathList = new List<string>();
            assetPathList.Add("Level/Prefabs/main_left");
            assetPathList.Add("Level/Prefabs/main_right");
            assetPathList.Add("Level/Prefabs/goal");
            assetPathList.Add("Level/Prefabs/currencyui");
            assetPathList.Add("Level/Prefabs/OrderFrame");
            assetPathList.Add("Level/Prefabs/PayFrame");
            LevelManager.Instance.levelPreLoader.PreLoadLevelUI(assetPathList, delegate ()
            {
                _progress++;
            });
        }
        else if (progress == 8 || progress == 10 || progress == 12 || progress == 14 || progress == 16)
        {
            // waiting for the pending load to finish
        }
        else
        {
            // Covers steps 0, 2, 4, 6 and anything from 17 on, which advance without any work.
            if (progress < 17)
            {
                _progress = progress + 1;
            }
            else
            {
                // Past the last step the value jumps by ten, so 17 returns 27.
                _progress = progress + 10;
            }
        }

        return _progress;
    }

    /// <summary>
    /// Starts the round once preloading is done.
    /// </summary>
    public static void OnPreLoadFinished()
    {
        LevelManager.Instance.InitGame();
    }
    #endregion

    ContentCheck m_CheckPrefab;
    /// <summary>
    /// Returns an active copy of the check prefab, or null if PreLoad step 7 did not load it.
    /// </summary>
    public ContentCheck GetNewCheck()
    {
        ContentCheck obj = null;

        if (m_CheckPrefab != null)
        {
            obj = GameObject.Instantiate<ContentCheck>(m_CheckPrefab);
            obj.gameObject.SetActive(true);
        }
        return obj;
    }

    /// <summary>
    /// Called per serve. Level 0 just becomes 1 with no row lookup, so combo keeps its old row,
    /// which is null right after InitGame. Otherwise, with ComboLevel 2 and the row for 3 having
    /// time 5, a last combo at second 100 and a serve at 104 gives level 3. A serve at 106 instead
    /// resets the level to 1 and counts an interruption. Serving more than one food adds a further
    /// level: after 0.1 s when the row is displayed, or at once otherwise.
    /// </summary>
    public void CalculateCombo(int serverFoodCount, Customer customer)
    {
        if (ComboLevel == 0)
        {
            ComboLevel = 1;
            LastComboTime = (int)Utils.TotalSeconds();
        }
        else if (ComboLevel > 0)
        {
            combo = GetComboData(ComboLevel + 1);

            if (combo != null)
            {
                float time = combo.time;
                int total = (int)Utils.TotalSeconds();

                // Compares whole seconds, since both timestamps are truncated to int.
                if (total - LastComboTime <= time)
                {
                    ComboLevel ++;
                    LastComboTime = (int)Utils.TotalSeconds();
                }
                else
                {
                    ComboLevel = 1;
                    LastComboTime = (int)Utils.TotalSeconds();
                    StatisticData.combo_interrupt_count ++;
                    combo = TableManager.GetCombo(item => item.comboCount == ComboLevel);
                }

            }
            else
            {
                ComboLevel = 1;
                LastComboTime = (int)Utils.TotalSeconds();
                combo = TableManager.GetCombo(item => item.comboCount == ComboLevel);
            }
        }
        
        if (combo != null)
        {
            if (combo.display == 1)
            {
                // Only the first displayed combo id is kept for the rest of the round.
                if (m_FirstComboId == -1)
                {
                    m_FirstComboId = combo.id;
                }
                ShowComboEffect(ComboLevel, customer);

                if (serverFoodCount > 1)
                {
                    StartCoroutine(ShowNextCombo(customer));
                }
            }
            else
            {
                // When the current row is not displayed, the extra level is applied at once, and
                // an effect appears only if the new row is displayed.
                if (serverFoodCount > 1)
                {
                    ComboLevel++;
                    LastComboTime = (int)Utils.TotalSeconds();
                    combo = GetComboData(ComboLevel);
                    if (combo != null && combo.display == 1)
                    {
                        if (m_FirstComboId == -1)
                        {
                            m_FirstComboId = combo.id;
                        }
                        ShowComboEffect(ComboLevel, customer);
                    }
                }
            }
        }

        // Updated on every call, including calls where the streak restarted.
        MaxComboLevel = Mathf.Max(MaxComboLevel, ComboLevel);
    }

    /// <summary>
    /// Adds one level 0.1 s later and shows its effect without checking the new row's display flag.
    /// </summary>
    IEnumerator ShowNextCombo(Customer customer)
    {
        yield return new WaitForSeconds(0.1f);
        ComboLevel++;
        LastComboTime = (int)Utils.TotalSeconds();
        combo = GetComboData(ComboLevel);

        ShowComboEffect(ComboLevel, customer);

    }
    
    /// <summary>
    /// Clamps the level to the table size before matching on comboCount: with 5 rows, level 8 looks
    /// up the row with comboCount 5.
    /// </summary>
    public TableCombo GetComboData(int level)
    {
        int nextLevel = level;
        List<TableCombo> comboList = TableManager.GetComboList();
        if (nextLevel > comboList.Count)
        {
            nextLevel = comboList.Count;
        }
        return TableManager.GetCombo(item => item.comboCount == nextLevel);
    }

    /// <summary>
    /// Plays the current row's sound, then loads the combo text asynchronously. It places the text
    /// two tiles right and six tiles up from the customer, on a canvas eight orders above the
    /// customer's position order. With m_FirstComboId 3 and count 5, Play receives 3.
    /// </summary>
    void ShowComboEffect(int count, Customer customer)
    {
        if (combo != null && !string.IsNullOrEmpty(combo.audio))
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(combo.audio);
        }

        ResourceManager.LoadLevelUI("Combo_font", delegate (GameObject obj)
        {
            if (obj != null)
            {
                Vector3 offset = Vector3.zero;
                offset.y = m_Map.data.tileHeight * 6;
                offset.x = m_Map.data.tileWidth * 2;
                int order = m_Map.GetOrderByPosition(customer.renderer.transform.position) + 8;
                Vector3 position = customer.renderer.transform.position + offset;
                Canvas canvas = GetGameCanvas(order);

                ComboController comboCtl = obj.GetComponent<ComboController>();

                obj.transform.SetParent(canvas.transform);

                obj.transform.Reset();

                obj.transform.position = position;

                // Applied after the world position is set, so only the depth is reset.
                obj.transform.ResetPositionZ();

                comboCtl.Play(count - m_FirstComboId + 1, order);
            }
        });
    }

    /// <summary>
    /// Shows or hides the currency UI; the event is ignored while no behaviour exists.
    /// </summary>
    public void OnNotify(LevelCurrencyActiveEvent msg)
    {
        if (m_GameBehaviour != null)
        {
            if (msg.isActive)
            {
                m_GameBehaviour.ShowCurrencyUI();
            }
            else
            {
                m_GameBehaviour.HideCurrencyUI();
            }
        }
    }

    #region celebrate_Effect

    StateAnimatorController m_CelebrateEffect;
    /// <summary>
    /// Destroys any running fireworks before loading new ones, so only one effect is tracked at a
    /// time.
    /// </summary>
    public void PlayCelebrateEffect()
    {
        if (m_CelebrateEffect != null)
        {
            m_CelebrateEffect.DestroySelf();
            m_CelebrateEffect = null;
        }

        ResourceManager.LoadUI("Level/Prefabs/partical_fireworks", delegate(GameObject obj)
        {
            if (obj != null)
            {
                m_CelebrateEffect = obj.GetComponent<StateAnimatorController>();
                obj.transform.SetParent(UIRoot.Instance.m_Effect, false);
                obj.transform.Reset();
            }
        });
    }

    /// <summary>
    /// The field is cleared before the close animation runs, so a new effect can start at once; the
    /// old one destroys itself when its state change calls back.
    /// </summary>
    public void StopCelebrateEffect()
    {
        if (m_CelebrateEffect == null)
        {
            return;
        }

        StateAnimatorController closedEffect = m_CelebrateEffect;
        m_CelebrateEffect = null;
        closedEffect.ChangeState((int)ParticleState.CLOSE, delegate(int state){
            if (closedEffect != null)
            {
                closedEffect.DestroySelf();
                closedEffect = null;
            }
        });
    }
    #endregion

    #region play_Bgm

    /// <summary>
    /// Plays the map's background music only when the map row has a non-empty bgm.
    /// </summary>
    public void PlayBackgroundMusic()
    {
        TableMap map = TableManager.GetMapByID(m_MapId);
        if (map != null && !string.IsNullOrEmpty(map.bgm))
        {
            SingletonPersistent<SoundManager>.Instance.PlayBackgroundMusic(map.bgm);
        }
    }

    public void PlayDiamondMusic()
    {
        SingletonPersistent<SoundManager>.Instance.PlayBackgroundMusic(EnumAudioKey.snd_FranceCD_Player);
    }
    #endregion
}

/// <summary>
/// Keeps one hidden loaded object per asset path so GetLevelUI can clone it without another load.
/// </summary>
public class LevelPreLoadPool
{
    Dictionary<string, GameObject> pool = new Dictionary<string, GameObject>();

    public void Clean()
    {
        foreach (var kvp in pool)
        {
            if (kvp.Value != null)
            {
                GameObject.Destroy(kvp.Value);
            }
        }
        pool.Clear();
    }

    #region UI
    /// <summary>
    /// Loads paths one after another: each load callback stores its result and recurses with the
    /// rest of the list. The recursion stops only when Pop has emptied assetPathList, so the
    /// caller's list is consumed. An empty or null list calls onFinished at once.
    /// </summary>
    public void PreLoadLevelUI(List<string> assetPathList, Action onFinished)
    {
        if (assetPathList == null || assetPathList.Count == 0)
        {
            if (onFinished != null)
            {
                onFinished.Invoke();
            }
            return;
        }

        string assetPath = assetPathList.Pop();
        ResourceManager.LoadUI(assetPath, delegate(GameObject obj){
            // Null results are stored too, and a repeated path replaces its earlier entry.
            if (pool.ContainsKey(assetPath))
            {
                pool[assetPath] = obj;
            }
            else
            {
                pool.Add(assetPath, obj);
            }
            
            if (obj != null)
            {
                obj.SetActive(false);
            }

            PreLoadLevelUI(assetPathList, onFinished);

        });

    }

    /// <summary>
    /// A cached, non-null object is cloned active and handed back synchronously, but only when a
    /// callback is given. Anything else falls back to an ordinary load.
    /// </summary>
    public void GetLevelUI(string assetPath, Action<GameObject> onFinished)
    {
        if (pool.ContainsKey(assetPath) && pool[assetPath] != null)
        {
            if (onFinished != null)
            {
                GameObject obj = GameObject.Instantiate(pool[assetPath]) as GameObject;
                obj.SetActive(true);
                onFinished(obj);
            }
            return;
        }

        ResourceManager.LoadUI(assetPath, onFinished);
    }
    #endregion
}

/// <summary>
/// Holds one finished level's score, thresholds, rewards and failure counts for the result checks
/// below.
/// </summary>
public class LevelResult
{
    public int MapId { get; set; }
    public int LevelId { get; set; }

    public int TotalPoint { get; set; }
    public int Star1Point { get; set; }
    public int Star2Point { get; set; }
    public int Star3Point { get; set; }

    public int Exp { get; set; }
    public int Coin { get; set; }
    public int Tip { get; set; }
    public List<int> addCoinsStar = new List<int>();

    public GameMode Mode { get; set; }
    public TableLevelTarget Target { get; set; }
    public int BonusDiamond { get; set; }

    public int UnHappyCount { get; set; }
    public int GabageFoodCount { get; set; }
    public int BurnFoodCount { get; set; }

    public int TimeLimit { get; set; }
    public int CountLimit { get; set; }

    public bool IsNewScore { get; set; }
    public bool IsNewStar { get; set; }

    public Customer UnHappyCustomer;
    public Content BurnContent;

    public bool IsNeedBonusDiamond { get; set; }

    public int Diamond { get; set; }

    public int Energy { get; set; }
    public int NextLevelId { get; set; }

    public bool IsFirstSuccess { get; set; }
    public bool IsVipServed;

    /// <summary>
    /// Star numbers other than 1 to 3 are never lit.
    /// </summary>
    public bool IsStarLight(int star)
    {
        bool isLight = false;
        switch (star)
        {
            case 1:
                isLight = TotalPoint >= Star1Point;
                break;
            case 2:
                isLight = TotalPoint >= Star2Point;
                break;
            case 3:
                isLight = TotalPoint >= Star3Point;
                break;
        }

        return isLight;
    }

    /// <summary>
    /// Returns the highest lit star: with thresholds 100, 200 and 300, a total of 250 gives 2, and
    /// 90 gives 0.
    /// </summary>
    public int GetStar()
    {
        int star = 0;

        if (IsStarLight(3))
        {
            star = 3;
        }
        else if (IsStarLight(2))
        {
            star = 2;
        }
        else if (IsStarLight(1))
        {
            star = 1;
        }

        return star;
    }

    /// <summary>
    /// Returns true when the level's extra target was broken; the target is matched by enum name,
    /// and an unknown or missing target never fails.
    /// </summary>
    public bool CheckGameTargetFalse()
    {
        if (Target == null)
        {
            return false;
        }
        else if (Target.levelTarget == EnumLevelTarget.AllHappy.ToString())
        {
            return UnHappyCount > 0;
        }
        else if (Target.levelTarget == EnumLevelTarget.NoGarbage.ToString())
        {
            return GabageFoodCount > 0;
        }
        else if (Target.levelTarget == EnumLevelTarget.NoBurn.ToString())
        {
            return BurnFoodCount > 0;
        }
        return false;
    }
    /// <summary>
    /// Needs the first star threshold and an unbroken target.
    /// </summary>
    public bool IsSuccess
    {
        get
        {
            return
                TotalPoint >= Star1Point && CheckGameTargetFalse() == false;
        }
    }

    /// <summary>
    /// With thresholds 100, 200 and 300 and a total of 185, the target is 200, and 185 is at least
    /// 180, so an extra is offered; 170 would not be. At 300 or above it is never offered.
    /// </summary>
    public bool NeedExtra
    {
        get
        {
            bool need = false;
            if (TotalPoint >= Star3Point)
            {
                need = false;
            }
            else
            {
                int point = TargetPoint;
                need = TotalPoint >= point * 0.9f;
            }
            return need;
        }
    }

    /// <summary>
    /// Returns the next unreached threshold; once the score reaches Star2Point it is always
    /// Star3Point, even if that is also reached.
    /// </summary>
    public int TargetPoint
    {
        get
        {
            int point =
                TotalPoint < Star1Point ? Star1Point :
                TotalPoint < Star2Point ? Star2Point : Star3Point;
            return point;
        }
    }
}
