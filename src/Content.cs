/*
 * Runs one cooking station in a level: it loads the station's table data by id, shows the visual
 * level child that matches stored progress, and builds the cooking methods the station offers.
 * Init must run first. It calls RefreshShape, which sets currentLevelContent; the food-mount and
 * UI helpers rely on that field. Init then starts an asynchronous load of the progress slider and
 * calls InitMethods, which fills MethodsList. Waiter requests try currentMethod first and then the
 * other methods, and whichever accepts becomes currentMethod. StartWork, StartCookDone and
 * StartBurn pass each phase to the active level and play the matching sounds from CookData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;


public class Content:MonoBehaviour
{
    /// <summary>
    /// Key used to look up this station's TableCooker and its stored level in
    /// StorageMap.GetContentLevel.
    /// </summary>
    public int id;
    public List<int> MethodsId = null;
    public GameObject[] contentLevels;
    public GameObject locked;
    public GameObject check;
    /// <summary>
    /// Only RefreshShape sets this field, and the food-mount methods dereference it, so
    /// RefreshShape must have run before any food is shown.
    /// </summary>
    private ContentLevel currentLevelContent = null;

    public Collider2D collider2d = null;
    public SpriteRenderer warmerNode = null;
    protected ColorProgressController m_Progress = null;
    protected ContentCheck m_ClickCheck = null;
    /// <summary>
    /// Set by SetClickCheck and cleared by RemoveClickCheck; only IsCkicked reads it, and only for
    /// Diamond methods.
    /// </summary>
    bool m_IsClicked = false;
    protected FoodsNumberController m_FoodsNumber = null;
    public int state = -1;
    public List<int> InputsList = new List<int>();
    public List<Methods> MethodsList = new List<Methods>();
    public int stateIndex = 0;
    /// <summary>
    /// sortingOrder is the logical value assigned through SortedOrder; sortingOrderReal is the
    /// SortingGroup's resulting order, which also keeps any offset the group already had, and it
    /// places the progress slider's canvas.
    /// </summary>
    protected int sortingOrder = 0;
    protected int sortingOrderReal = 0;
    public int groupOrder = 0;
    public Methods currentMethod;
    public Methods nextMethod;
    /// <summary>
    /// Set when CreateMethods builds a Supper method; InitSupperContent does nothing unless it is
    /// set.
    /// </summary>
    bool m_isSupperContent = false;

    public void Awake()
    {
        // Fallback when no collider is assigned in the inspector; RefreshShape may later swap in
        // the active level's own collider.
        if (collider2d == null) {
            collider2d = GetComponentInChildren<Collider2D> ();
        }
    }

    void Start()
    {
        
    }


    public TableCooker CookData {
        get;
        set;
    }

    public AreaBase Area { get; set;}
    public AreaBase AreaFrom { get; set;}


    public virtual bool IsSupperState { get; set; }
    public virtual bool IsGuide { get; set; }
    public int GuideFood { get; set; }

    public int Level { get; set; }
    public bool IsLocked { get; set; }


    public virtual bool IsContentGroup
    {
        get { return false; }
    }

    /// <summary>
    /// Shows the current output on the mount indexed by the number of collected inputs minus one,
    /// e.g. three inputs use mount 2, clamped by GetFoodHangNode.
    /// </summary>
    void SetCookFoodPrefab()
    {
        if (currentMethod == null)
        {
            return;
        }
        if (InputsList.Count == 0)
        {
            return;
        }
        FoodMount foodGo = GetFoodHangNode(InputsList.Count - 1);
        foodGo.AddFood(currentMethod.OutputId);
    }

    public void RefreshAllCookedFoodPrefab()
    {
        if (currentMethod == null)
        {
            return;
        }
        // Fills mounts 0 to OutputCount-1 and hides the rest, e.g. OutputCount 2 with 4 mounts
        // shows mounts 0 and 1 and hides 2 and 3; counts beyond the mount count all clamp onto the
        // last mount.
        for (int i = 0; i < currentMethod.OutputCount; i++)
        {
            FoodMount foodGo = GetFoodHangNode(i);
            foodGo.AddFood(currentMethod.OutputId);
        }
        for (int i = currentMethod.OutputCount; i < currentLevelContent.foodMounts.Length; i++)
        {
            currentLevelContent.foodMounts[i].HideFood();
        }
    }

    public void AddCookedFoodPrefab()
    {
        if (currentMethod == null)
        {
            return;
        }
        // With no output yet, only auto-start and menu-extra methods go on; for them OutputCount-1
        // can be -1, which GetFoodHangNode clamps to mount 0.
        if (currentMethod.OutputCount <= 0
            && !currentMethod.IsAutoStart() && !currentMethod.IsMenuExtra())
        {
            return;
        }
        FoodMount foodGo = GetFoodHangNode(currentMethod.OutputCount - 1);
        foodGo.AddFood(currentMethod.OutputId);
    }

    /// <summary>
    /// Clamps idx into the mount array, e.g. idx 5 with 3 mounts returns mounts[2] and idx -1
    /// returns mounts[0]; if the level has no mounts, it logs an error and creates a single "food1"
    /// mount under the level so callers still get one.
    /// </summary>
    FoodMount GetFoodHangNode(int idx)
    {
        if (currentLevelContent.foodMounts == null || currentLevelContent.foodMounts.Length <= 0)
        {
            Debug.LogError("Error: food hang node NOT found. prefab = " + this.name);
            FoodMount food1 = new GameObject("food1").AddComponent<FoodMount>();
            food1.transform.SetParent(currentLevelContent.transform, false);
            currentLevelContent.foodMounts = new FoodMount[] {food1};
        }
        idx = Mathf.Min(idx, currentLevelContent.foodMounts.Length - 1);
        idx = Mathf.Max(idx, 0);
        return currentLevelContent.foodMounts[idx];
    }

    public void StartWork()
    {
        // Auto-start and menu-extra methods place food by output count; the others place it by how
        // many inputs have been collected.
        if (currentMethod != null 
            && (currentMethod.IsAutoStart() || currentMethod.IsMenuExtra()))
        {
            AddCookedFoodPrefab();
        }
        else
        {
            SetCookFoodPrefab();
        }
        if (currentLevelContent != null)
        {
            currentLevelContent.StartWork();
        }
        //cook
        if (CookData != null && !string.IsNullOrEmpty(CookData.soundBegan))
        {
            SoundManager.Instance.PlayEffectMusic(CookData.soundBegan);
        }

        // The working sound is played with the extra true argument; StartCookDone stops it by the
        // same name.
        if (CookData != null && !string.IsNullOrEmpty(CookData.soundWorking))
        {
            SoundManager.Instance.PlayEffectMusic(CookData.soundWorking, true);
        }
    }

    public void StartCookDone()
    {
        if (currentLevelContent != null)
        {
            currentLevelContent.StartCookDone();
        }
        //cook
        if (CookData != null && !string.IsNullOrEmpty(CookData.soundWorking))
        {
            SoundManager.Instance.StopMusic(false, CookData.soundWorking);
        }

        if (CookData != null && !string.IsNullOrEmpty(CookData.soundEnded))
        {
            SoundManager.Instance.PlayEffectMusic(CookData.soundEnded);
        }
    }

    public void StartBurn()
    {
        if (currentLevelContent != null)
        {
            currentLevelContent.StartBurn();
        }

        if (CookData != null && !string.IsNullOrEmpty(CookData.soundBurnt))
        {
            SoundManager.Instance.PlayEffectMusic(CookData.soundBurnt);
        }
    }

    public void Reset()
    {
        ProgressActive = false;
        if (currentLevelContent != null)
        {
            currentLevelContent.Reset();
        }
    }

    /// <summary>
    /// Reloads every method's data from map storage, then resets the current method and keeps it
    /// only if it is auto-start or default, so the next request chooses a method afresh. It then
    /// re-applies the shape, removes the click marker and hides the food count.
    /// </summary>
    public virtual void ResetAllState(StorageMap mapData)
    {
        for (var i = 0; i < this.MethodsList.Count; i++)
        {
            if (this.MethodsList[i] != null) {
                this.MethodsList[i].ReloadData(mapData);
            }
        }
        if (currentMethod != null) {
            currentMethod.Reset ();
            if (!currentMethod.IsAutoStart() && !currentMethod.IsDefaultMethod())
            {
                currentMethod = null;
            }
        }
        RefreshShape (CookData, mapData);
        RemoveClickCheck ();
        // A Diamond current method keeps its food count visible; every other case hides it.
        if (currentMethod != null && currentMethod.type == MethodsType.Diamond) {
        } else {
            HideFoodsNumber ();
        }
    }

    public void Done()
    {
        StartCookDone();
    }

    /// <summary>
    /// The current method first triggers the next content, then resets itself.
    /// </summary>
    public void CookDoneAnimationEnd()
    {
        if (currentMethod != null)
        {
            currentMethod.NextContentStart();
            currentMethod.Reset();
        }
    }

    public virtual bool IsTouched(Vector3 position)
    {
        if(collider2d != null){
            return collider2d.OverlapPoint(position);
        }
        return false;
    }

    /// <summary>
    /// True only while the current method is Diamond and a click marker has been set.
    /// </summary>
    public bool IsCkicked()
    {
        if (currentMethod != null 
            && currentMethod.type == MethodsType.Diamond 
            && m_IsClicked)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Creates the marker at most once until RemoveClickCheck clears it. It is drawn one order
    /// above the tile under Area, so Area and its data must be set. It turns red if any method is
    /// Garbage and green otherwise. The click sound plays on every call, even when the marker
    /// already exists.
    /// </summary>
    public virtual void SetClickCheck(Content content)
    {
        m_IsClicked = true;
        if (m_ClickCheck == null && LevelManager.Instance != null)
        {
            m_ClickCheck = LevelManager.Instance.GetNewCheck();
            if (m_ClickCheck != null)
            {
                m_ClickCheck.SortedOrder = LevelManager.Instance.GetMap().GetOrderByTile(Area.data.p) + 1;
                m_ClickCheck.IsRed = false;
                if (MethodsList != null)
                {
                    for (int i = 0; i < MethodsList.Count; i++)
                    {
                        var method = MethodsList[i];
                        if (method != null 
                            && method.type == MethodsType.Garbage)
                        {
                            m_ClickCheck.IsRed = true;
                            break;
                        }
                    }
                }

                // The marker goes under the check node when one is assigned, and otherwise under
                // the content passed in.
                if(check != null) {
                    m_ClickCheck.transform.SetParent(check.transform);
                    m_ClickCheck.transform.position = check.transform.position;
                } else {
                    m_ClickCheck.transform.SetParent(content.transform);
                    m_ClickCheck.transform.position = content.transform.position;
                }
            }
        }
        SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_FoodClick);
    }

    public virtual void RemoveClickCheck()
    {
        m_IsClicked = false;
        if (m_ClickCheck != null)
        {
            GameObject.Destroy(m_ClickCheck.gameObject);
            m_ClickCheck = null;
        }
    }

    public float ElapsedTime { get; set; }


    public virtual int SortedOrder
    {
        get
        {
            return sortingOrder;
        }
        set
        {
            // Applies the change as a delta to the SortingGroup, so an offset already on the group
            // survives, e.g. old 0, group 5, new 10 gives a group order of 15 and sortingOrderReal
            // 15.
            int delta = value - sortingOrder;
            sortingOrder = value;
            SortingGroup group = GetComponent<SortingGroup>();
            if(group == null) {
                group = base.gameObject.AddComponent<SortingGroup>();
            }

            group.sortingOrder += delta;
            sortingOrderReal = group.sortingOrder;
        }
    }

    /// <summary>
    /// Ticks every method each frame, not only the current one.
    /// </summary>
    public virtual void Execute(float dt)
    {
        for (int i = 0; i < MethodsList.Count; i++)
        {
            MethodsList[i].Update(dt);
        }
    }

    /// <summary>
    /// Does nothing in editor mode. The station counts as locked while its unlock level id is above
    /// the current level id; the level children are hidden only if a locked object exists.
    /// Otherwise Level comes from storage, defaulting to 1, and one level child is shown.
    /// </summary>
    public void RefreshShape(TableCooker cookData, StorageMap storageMap) {
        if (!LevelManager.Instance.IsEditor) {
            int unlockLevelId = cookData.unlocklevelId;

            int curLevelId = LevelManager.m_LevelId;
            Level = 1;
            if (unlockLevelId > curLevelId) {
                IsLocked = true;
                if (locked != null) {
                    locked.SetActive(true);
                    for (int i = 0; i < contentLevels.Length; i++) {
                        contentLevels[i].SetActive(false);
                    }
                }
            } else {
                IsLocked = false;
                if (locked != null) {
                    locked.SetActive(false);    
                }
                if (storageMap != null) {
                    Level = storageMap.GetContentLevel(id);
                }
                int showIdx = 0;
                for (int i = 0; i < contentLevels.Length; i++) {
                    GameObject go = contentLevels[i];
                    if (go != null) {
                        // Reads the last character of the child's name as its level digit, so the
                        // last child whose digit is at or below Level wins, e.g. children ending
                        // 1, 2 and 3 with Level 2 give showIdx 1; a non-digit parses to 0 and is
                        // never picked, which leaves the default index 0.
                        string levelStr = go.name.Substring(go.name.Length - 1, 1);
                        int levelValue = 0;
                        int.TryParse(levelStr, out levelValue);
                        if (levelValue != 0 && Level >= levelValue) {
                            showIdx = i;
                        }
                    }
                }
                for (int i = 0; i < contentLevels.Length; i++) {
                    if (i == showIdx) {
                        GameObject go = contentLevels[i];
                        if (go != null) {
                            currentLevelContent = go.GetComponent<ContentLevel>();
                            currentLevelContent.content = this;

                            go.SetActive(true);
                            if(currentLevelContent == null) {
                                DebugUtil.LogError("Content currentLevel content is null");
                            }

                            // Uses the level's own collider if it has one; otherwise a collider
                            // that sits on a child is looked up again among active children, so it
                            // does not point into a hidden level.
                            var c  = currentLevelContent.GetComponent<Collider2D>();
                            if (c != null) {
                                collider2d = c;
                            } else if (collider2d != null) {
                                if (collider2d.gameObject != this.gameObject) {
                                    collider2d = this.GetComponentInChildren<Collider2D>();
                                }
                            } else {
                                Debug.LogErrorFormat("Error: collider NOT found. content name = {0}, level index = {1}", name, showIdx);
                            }
                        }
                    } else {
                        contentLevels[i].SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// RefreshShape receives cookData before the CookData property is set. Group items skip the
    /// area re-sort. The slider loads only when progress is not -1 and no slider exists yet, and it
    /// arrives through a callback, so m_Progress can stay null for a while; the progress setters
    /// check for that. InitMethods relies on CookData being set.
    /// </summary>
    public virtual void Init(StorageMap storageMap, bool isGroupItem = false)
    {
        TableCooker cookData = Singleton<MainDataManager>.Instance.CurrentMapTableMan.GetCookerByID(id);
        RefreshShape(cookData, storageMap);
        CookData = cookData;
        if(!isGroupItem && Area != null)
        {
            Area.RefreshSortedOrder();
        }

        if (cookData != null && Area != null && cookData.progress != -1 && m_Progress == null)
        {
            ResourceManager.LoadLevelUI("main_slider", delegate (GameObject obj) {
                if (obj != null)
                {
                    Transform target = this.transform;
                    if (this.currentLevelContent != null && this.currentLevelContent.progress)
                    {
                        target = this.currentLevelContent.progress.transform;
                    }
                    // Puts the slider's canvas one order above this station's real sorting order
                    // plus its group offset.
                    int sortOrder = this.sortingOrderReal + this.groupOrder + 1;
                    var canvas = LevelManager.Instance.GetGameCanvas(sortOrder);
                    obj.transform.SetParent(canvas.transform);
                    obj.transform.Reset();
                    m_Progress = obj.GetComponent<ColorProgressController>();
                    m_Progress.Follow(target, Vector3.zero);
                    // The slider starts hidden until ProgressActive turns it on.
                    obj.SetActive(false);
                }
            });
        }

        InitMethods();
    }

    /// <summary>
    /// A number at or above maxCount is shown as -1, e.g. 120 with the default 99. The first
    /// display loads the UI asynchronously and sets the number in the callback; later calls reuse
    /// it.
    /// </summary>
    public void ShowFoodsNumber(int number, int maxCount = 99)
    {
        if(number >= maxCount) {
            number = -1;
        }
        if (m_FoodsNumber == null)
        {
            ResourceManager.LoadLevelUI("main_number", delegate (GameObject obj) {
                if (obj != null)
                {
                    Transform target = this.transform;
                    if (this.currentLevelContent != null && this.currentLevelContent.foodsNumber) {
                        target = this.currentLevelContent.foodsNumber.transform;
                    }
                    // Reads the SortingGroup, which the SortedOrder setter adds when missing.
                    int sortOrder = this.GetComponent<SortingGroup>().sortingOrder + 1;
                    var canvas = LevelManager.Instance.GetGameCanvas(sortOrder);
                    obj.transform.SetParent(canvas.transform);
                    obj.transform.Reset();
                    m_FoodsNumber = obj.GetComponent<FoodsNumberController>();
                    m_FoodsNumber.gameObject.SetActive(true);
                    m_FoodsNumber.Follow(target, Vector3.zero);
                    m_FoodsNumber.SetNumber(number);
                }
            });
        } else {
            m_FoodsNumber.gameObject.SetActive(true);
            m_FoodsNumber.SetNumber(number);
        }

    }

    public void HideFoodsNumber()
    {
        if (m_FoodsNumber != null)
        {
            m_FoodsNumber.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Refuses while the current method is locked or cooking; with no current method it always
    /// allows a start.
    /// </summary>
    public virtual bool CanStart()
    {
        if (currentMethod != null)
        {
            if (currentMethod.GetCurrentStateType() == MethodStateType.Lock
                || currentMethod.GetCurrentStateType() == MethodStateType.Cooking)
            {
                return false;
            }
        }
        return true;
    }

    public virtual bool IsWeightDrived() {
        if (CookData != null && CookData.weights != null 
            && CookData.weights.Length > 0) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Locked stations refuse. Stations whose cook data has weights pick a method at random by
    /// weight; the rest match the waiter's foods against methods.
    /// </summary>
    public virtual bool BeginCook(Waiter executer)
    {
        if (IsLocked) {
            return false;
        }
        if (CookData != null && CookData.weights != null && CookData.weights.Length > 0) {
            return BeginCookByWeights(executer);
        } else {
            return BeginCookByInputs(executer);
        }
    }

    /// <summary>
    /// Tries the waiter's foods from last to first; an empty list gives a single pass with a null
    /// food. For each food the current method goes first. If it refuses while busy, meaning not
    /// None, Idle or Prepare, the other methods are not tried, so a busy method is never replaced.
    /// Otherwise the first other method that accepts becomes current.
    /// </summary>
    protected bool BeginCookByInputs(Waiter executer) {
        bool bResult = false;
        int foodIdx = executer.foodList.Count - 1;
        do {
            Food food = null;
            if (foodIdx >= 0 && foodIdx < executer.foodList.Count) {
                food = executer.foodList[foodIdx];
            }

            foodIdx--;
            if (currentMethod != null)
            {
                bResult = currentMethod.BeginCook(executer, food);
                if (!bResult && (currentMethod.GetCurrentStateType() != MethodStateType.None
                    && currentMethod.GetCurrentStateType() != MethodStateType.Idle
                    && currentMethod.GetCurrentStateType() != MethodStateType.Prepare))
                {
                    // In a do-while, continue jumps to the loop condition, so the next food is
                    // tried or the loop ends.
                    continue;
                }
            }
            if (!bResult)
            {
                for (int i = 0; i < MethodsList.Count; i++)
                {
                    if (currentMethod == MethodsList[i])
                    {
                        continue;
                    }
                    bResult = MethodsList[i].BeginCook(executer, food);
                    if (bResult)
                    {
                        currentMethod = MethodsList[i];
                        break;
                    }
                }
            }
            if (bResult)
            {
                break;
            }
        } while (foodIdx >= 0);
        return bResult;
    }
    /// <summary>
    /// A guide food forces the method whose output matches it, falling back to the first method.
    /// Otherwise the method chosen beforehand is used and the next one is drawn at once, so
    /// nextMethod always holds the upcoming choice. No specific food is passed.
    /// </summary>
    protected bool BeginCookByWeights(Waiter executer) {
        if (GuideFood > 0) {
            currentMethod = MethodsList.Find((Methods item) => {
                return item.OutputId == GuideFood;
            });
            if (currentMethod == null) {
                Debug.LogErrorFormat("Error: BeginCookByWeights guide food method NOT found. foodId = {0}", GuideFood);
                currentMethod = MethodsList[0];
            }
        } else {
            if (nextMethod == null) {
                MakeMethodByWeight();
            }
            currentMethod = nextMethod;
            MakeMethodByWeight();
        }
    
        return currentMethod.BeginCook(executer, null);
    }

    public void MakeMethodByWeight() {
        if (IsWeightDrived()) {
            // Any index outside MethodsList is logged and replaced with 0.
            int idx = Utils.RandomByWeight(CookData.weights);
            if (idx < 0 || idx >= MethodsList.Count) {
                Debug.LogErrorFormat("Error: BeginCookByWeights random invalid idx[{0}]. cooker id = {1}", idx, CookData.id);
                idx = 0;
            }
            nextMethod = MethodsList[idx];
        }
    }
    /// <summary>
    /// Follows the same order as BeginCookByInputs but without the busy check; even as a query, it
    /// makes whichever method accepts the current one.
    /// </summary>
    public bool CanWaiterSwapFood(Waiter executer, Food food)
    {
        bool bResult = false;
        if (currentMethod != null)
        {
            bResult = currentMethod.CanWaiterSwapFood(executer, food);
        }
        if (!bResult)
        {
            for (int i = 0; i < MethodsList.Count; i++)
            {
                if (currentMethod == MethodsList[i])
                {
                    continue;
                }
                bResult = MethodsList[i].CanWaiterSwapFood(executer, food);
                if (bResult)
                {
                    currentMethod = MethodsList[i];
                    break;
                }
            }
        }
        return bResult;
    }

    /// <summary>
    /// If the current method is neither Idle nor Prepare, its result is returned as is, even false;
    /// only an idle or preparing method lets the others be tried.
    /// </summary>
    public bool StartFromMethod(int inputId, int inputCount)
    {
        var bResult = false;
        if (currentMethod != null)
        {
            bResult = currentMethod.StartFromMethod(inputId, inputCount);
            if (currentMethod.GetCurrentStateType() != MethodStateType.Idle &&
                currentMethod.GetCurrentStateType() != MethodStateType.Prepare)
            {
                return bResult;
            }
        }
        if (!bResult)
        {
            for (int i = 0; i < MethodsList.Count; i++)
            {
                if (currentMethod == MethodsList[i])
                {
                    continue;
                }
                bResult = MethodsList[i].StartFromMethod(inputId, inputCount);
                if (bResult)
                {
                    currentMethod = MethodsList[i];
                    break;
                }
            }
        }
        return bResult;
    }


    /// <summary>
    /// MethodsId is replaced only when the table lists methods. A method is added only when the map
    /// id is positive, the station is unlocked and the method's open level is at or below the
    /// newest stored level, so locked stations or map id 0 end with an empty list.
    /// </summary>
    public void InitMethods()
    {
        if (CookData.methods != null && CookData.methods.Length > 0) {
            this.MethodsId = new List<int>(CookData.methods);
        }

        MethodsList.Clear();
        var methods = CookData.methods;
        if(methods != null)
        {
            for (int i = 0; i < methods.Length; i++)
            {
                TableMethods data = Singleton<MainDataManager>.Instance.CurrentMapTableMan.GetMethodsByID(methods[i]);
                if (data != null)
                {
                    if(LevelManager.m_MapId > 0) {
                        int methodLevel = data.OpenLevel;
                        var storage = SingletonPersistent<StorageManager>.Instance.GetStorage();
                        StorageMap storageMap = storage.mapProxy.GetStorageMap(LevelManager.m_MapId);
                        int storageLevel = storageMap.GetNewestLevel();
                        if(!IsLocked && methodLevel <= storageLevel) {
                            MethodsList.Add(CreateMethods((MethodsType)data.type, data));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A Cook method with two or more inputs uses the panel variant. Diamond and Supper methods
    /// become current as soon as they are built, and Supper also enables InitSupperContent. Unknown
    /// types fall back to the base Methods.
    /// </summary>
    Methods CreateMethods(MethodsType methodsType, TableMethods methodsData)
    {
        Methods method = null;
        switch (methodsType)
        {
            case MethodsType.Auto:
                method = new MethodsAuto(methodsData, this);
                break;
            case MethodsType.Manu:
                method = new MethodsManu(methodsData, this);
                break;
            case MethodsType.Manu_Extra:
                method = new MethodsManu_Extra(methodsData, this);
                break;
            case MethodsType.FastFood:
                method = new MethodsFast(methodsData, this);
                break;
            case MethodsType.Cook:
                if (methodsData.inputs.Length >= 2)
                {
                    method = new MethodsCookPanel(methodsData, this);
                }
                else
                {
                    method = new MethodsCook(methodsData, this);
                }
                break;
            case MethodsType.Garbage:
                method = new MethodsGarbage(methodsData, this);
                break;
            case MethodsType.Diamond:
                method = new MethodsDiamond(methodsData, this);
                currentMethod = method;
                break;
            case MethodsType.Warmer:
                method = new MethodsWarmer(methodsData, this);
                break;
            case MethodsType.Multi:
                method = new MethodsMulti(methodsData, this, false);
                break;
            case MethodsType.MultiTiled:
				method = new MethodsMulti(methodsData, this, true);
                break;
            case MethodsType.Supper:
				method = new MethodsSupper(methodsData, this);
                currentMethod = method;
                m_isSupperContent = true;
                break;
            case MethodsType.Exchange:
                method = new MethodsExchange(methodsData, this);
                break;
            default:
                method = new Methods(methodsData, this);
                break;
        }
        return method;
    }

    public virtual bool HaveMethods()
    {
        return MethodsList.Count > 0;
    }

    public bool IsDiamondCooker()
    {
        if (MethodsList != null)
        {
            for (int i = 0; i < MethodsList.Count; i++)
            {
                if (MethodsList[i] != null && MethodsList[i].type == MethodsType.Diamond)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Works on the Supper method that CreateMethods made current.
    /// </summary>
    public void InitSupperContent()
    { 
        if(m_isSupperContent == true && currentMethod != null){
            var supper = currentMethod as MethodsSupper;
			supper.InitSuper ();
        }
    }

    /// <summary>
    /// A single station returns itself when unlocked and null when locked.
    /// </summary>
    public virtual Content GetUnlockedContent() {
        return IsLocked ? null : this;
    }

    public virtual List<Content> GetAllUnlockedContents() {
        List<Content> res = new List<Content>();
        if (!IsLocked ) {
            res.Add (this);
        }
        return res;
    }

    public virtual bool HaveMethods(int methodId) {
        foreach (var method in this.MethodsList) {
            if (method != null && method.id == methodId) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// This setter and the two after it do nothing until the asynchronous slider load has finished.
    /// </summary>
    public Color ProgressColor
    {
        set{
            if (m_Progress)
            {
                m_Progress.Color = value;
            }
        }
    }

    public float ProgressValue
    {
        set
        {
            if (m_Progress)
            {
                m_Progress.Progress = value;
            }
        }
    }
        
    public bool ProgressActive
    {
        set
        {
            if (m_Progress)
            {
                m_Progress.gameObject.SetActive(value);
            }
        }
    }

    /// <summary>
    /// The slider and number UI are parented under a game canvas, not under this object, so they
    /// are destroyed separately before this object.
    /// </summary>
    public void Destory()
    {
        if (m_Progress)
        {
            GameObject.DestroyObject(m_Progress.gameObject);
        }
        if (m_FoodsNumber)
        {
            GameObject.DestroyObject(m_FoodsNumber.gameObject);
        }
        GameObject.DestroyObject(gameObject);
    }
}

/// <summary>
/// Click marker with a green and a red sprite: IsRed shows exactly one of them, and SortedOrder
/// gives both the same order, so either one draws at the same layer.
/// </summary>
public class ContentCheck:MonoBehaviour
{
    public SpriteRenderer m_GreenRenderer;
    public SpriteRenderer m_RedRenderer;

    public bool IsRed
    {
        set
        {
            m_GreenRenderer.gameObject.SetActive(!value);
            m_RedRenderer.gameObject.SetActive(value);
        }
    }

    public int SortedOrder
    {
        set
        {
            m_GreenRenderer.sortingOrder = value;
            m_RedRenderer.sortingOrder = value;
        }
    }

}
