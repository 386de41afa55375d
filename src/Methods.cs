/*
 * Models one cooking step run by a station (Content). Each Methods builds an ordered list of state
 * types from its MethodsType, and Update installs the pending state object, calling OnExit,
 * OnEnter and then OnExecute each frame. Waiters enter through BeginCook, which first hands out
 * finished output and otherwise checks inputs and advances to the next state. Inputs are stored on
 * the Content and matched against the required ids as a multiset. Finished food can be pushed into
 * another area's station through CheckNextMethods, and subclasses change how cooking starts, ends
 * and hands out output.
 */
using UnityEngine;
using System.Collections.Generic;
public class Methods
{
    //前半段数据
    public int id;
    public MethodsType type;
    /// <summary>
    /// Required input ids, or null when the table lists none or its first entry is -1.
    /// </summary>
    public List<int> InputsDataList ;
    public TableMethods methodsData;
    /// <summary>
    /// Ordered state types for this step. stateIndex points into this list.
    /// </summary>
    public List<MethodStateType> stateList = new List<MethodStateType>();

    /// <summary>
    /// Set by BeginCook once output runs out. CheckWaiterWait consumes it once.
    /// </summary>
    public bool m_NeedCheckWaiter = false;
    
    //后半段数据

    //出菜Id
    public int OutputId = -1;
    /// <summary>
    /// Portions waiting to be taken. The value is not clamped, so a negative count counts as no
    /// output.
    /// </summary>
    public int OutputCount = -1;
    //出菜数量
    public int CanOutputCount = 1;
    public int NextId = -1;
    //还需要操作的厨师
    public MethodState state;
    /// <summary>
    /// Pending state. Update makes it current on its next call.
    /// </summary>
    public MethodState nextState;
    public int stateIndex;
    /// <summary>
    /// Deferred reset flag, handled at the start of Update.
    /// </summary>
    private bool isResetState = false;

    public Content content;//该工序所属的厨台
    public Methods (TableMethods methodsData, Content ct)
	{

        this.methodsData = methodsData;
        id = methodsData.id;
        content = ct;
        type = (MethodsType)methodsData.type;

        Storage storage = SingletonPersistent<StorageManager>.Instance.GetStorage();

        //无论是否是全局升级，都需要计算面板属性与当前属性
        //计算当地方法数据等级
        UpgradeTableData gf = Singleton<MainDataManager>.Instance.GetUpgradeTableData(Singleton<MainDataManager>.Instance.CurrentMapId);
        // Upgrade row for the station's current level. A non-zero upgrade value replaces the
        // method table value, and zero falls back to the table. Example: upgrade cookTime 0 with
        // table cookTime 8 gives CookTime 8, while upgrade cookTime 6 gives 6.
        TableUpgrade data = gf.GetLevelDataByTargetId(ct.id, ct.Level,UpgradeType.Cook);
        int startCookTime     = 0;
        int burnTime  = 0;
        int outputCount         = 0;

        
        if (data != null)
        {
            startCookTime     = data.cookTime;
            burnTime = data.burnTime;
            outputCount         = data.outputCount;
        }

        //方法表中 <配置优先级大于升级表>
        CookTime    = startCookTime == 0 ? methodsData.cookTime : startCookTime;
        BurnTime = burnTime == 0 ? methodsData.burnTime : burnTime;
        CanOutputCount    = outputCount == 0 ? methodsData.outputCount : outputCount;


        // Inputs are copied only when the first entry is a real id, so a table list starting with
        // -1 means the step needs no inputs.
        if (methodsData.inputs != null && methodsData.inputs.Length > 0 && methodsData.inputs[0] != -1)
        {
            //比较费内存
            InputsDataList = new List<int>();
            for(int i = 0; i < methodsData.inputs.Length;i ++)
            {
                InputsDataList.Add(methodsData.inputs[i]);
            }
        }

        OutputId = methodsData.outputs;

        NextId = methodsData.nextId;

        // Must run after BurnTime is set, because the Cook and Manu types add a Burn state only
        // when BurnTime is above zero.
        InitStateList();
    }

    public int CookTime { get; set; } //烹饪时间
    public int BurnTime { get; set; } //烧焦时间
    public float ElapsedTime { get; set; } //进度条

    //更新工序数据
    public virtual void ReloadData(StorageMap storageMap)
    {
        //无论是否是全局升级，都需要计算面板属性与当前属性
        //计算当地方法数据等级
        int level = storageMap.GetContentLevel(content.id);
        // Uses the same override rule as the constructor, but takes the level from the given
        // storage map. Inputs, outputs and the state list are left unchanged.
        UpgradeTableData gf = Singleton<MainDataManager>.Instance.GetUpgradeTableData(Singleton<MainDataManager>.Instance.CurrentMapId);
        TableUpgrade data = gf.GetLevelDataByTargetId(content.id, level, UpgradeType.Cook);
        int startCookTime = 0;
        int burnTime = 0;
        int outputCount = 0;


        if (data != null)
        {
            startCookTime = data.cookTime;
            burnTime = data.burnTime;
            outputCount = data.outputCount;
        }

        //方法表中 <配置优先级大于升级表>
        CookTime = startCookTime == 0 ? methodsData.cookTime : startCookTime;
        BurnTime = burnTime == 0 ? methodsData.burnTime : burnTime;
        CanOutputCount = outputCount == 0 ? methodsData.outputCount : outputCount;
    }

    void InitStateList()
    {
        // Every type starts in Idle. Example: a Cook step with two inputs and BurnTime 5 gets
        // Idle, Prepare, Cooking, Done, Burn. Diamond, Warmer, Supper and Exchange keep only Idle.
        stateList.Add(MethodStateType.Idle);
        switch (type)
        {
           
            case MethodsType.Auto:
                stateList.Add(MethodStateType.Cooking);
                stateList.Add(MethodStateType.Done);
                break;
            case MethodsType.FastFood:
                stateList.Add(MethodStateType.Done);
                break;
            case MethodsType.Cook:
				if (methodsData.inputs.Length >= 2) {
					stateList.Add(MethodStateType.Prepare);
				}
                stateList.Add(MethodStateType.Cooking);
                stateList.Add(MethodStateType.Done);
                if (BurnTime > 0)
                {
                    stateList.Add(MethodStateType.Burn);
                }
                break;
            case MethodsType.Garbage:
                stateList.Add(MethodStateType.Done);
                break;
            case MethodsType.Manu:
            case MethodsType.Manu_Extra:
                stateList.Add(MethodStateType.Cooking);
                stateList.Add(MethodStateType.Done);
                if (BurnTime > 0)
                {
                    stateList.Add(MethodStateType.Burn);
                }
                break;
            case MethodsType.Multi:
                stateList.Add(MethodStateType.Done); 
                break;
            case MethodsType.Diamond:
            case MethodsType.Warmer:
            case MethodsType.Supper:
            case MethodsType.Exchange:
                break;
            
        }

        // The first state is not applied here; it is queued for the next Update.
        RestState();
    }

    public void ChangeState(MethodState st)
    {

        // Only records the request. Update performs OnExit and OnEnter on its next call.
        if (st != state)
        {
            nextState = st;
        }
    }
    public void ChangeToNextState()
    {
        // Past the end of the list nothing is queued and the current state stays. Only Reset
        // brings the index back to 0.
        stateIndex++;
        if (stateIndex < stateList.Count)
        {
            MethodStateType type = stateList[stateIndex];
            ChangeStateByStateType(type);
        }
    }


    protected void ChangeStateByStateType(MethodStateType type)
    {
        switch (type)
        {
            case MethodStateType.Idle:
                ChangeState(new MethodIdleState());
                break;
            case MethodStateType.Prepare:
                ChangeState(new MethodPrepareState());
                break;
            case MethodStateType.Cooking:
                ChangeState(new MethodCookingState());
                break;
            case MethodStateType.Done:
                ChangeState(new MethodDoneState());
                break;
            case MethodStateType.Burn:
                ChangeState(new MethodBurnState());
                break;
        }
    }
    public MethodStateType GetCurrentStateType()
    {
        // Invalid when no state has been entered yet, such as before the first Update.
        return state != null ? state.GetCurrentStateType() : MethodStateType.Invalid;
    }
    public virtual void Update(float dt)
    {
		// A pending reset runs before the state swap, so it overrides any state queued since the
		// last frame.
		if (isResetState) {
			Reset ();
			isResetState = false;
		}
        // The old state exits before the new one enters, and the new state executes in the same
        // frame.
        if(nextState != state)
        {
            if(state != null)
            {
                state.OnExit(this);
            }
            state = nextState;
            state.OnEnter(this);
        }

        if(state != null)
        {
            state.OnExecute(this, dt);
        }

    }

    public void RestState(bool immediately = false)
    {
        // An immediate reset runs now. Otherwise it waits for the next Update, so the current
        // frame's state logic can finish first.
        if (immediately)
        {
            Reset();
        }
        else
        {
            isResetState = true;
        }
    }


    //重置回合计数
    public void Reset()
    {
        // Returns to the first state type, clears the station's inputs and the output count,
        // restores the table output id and resets the station. It then queues the first state.
        stateIndex = 0;
        if(state != null)
        {
            state.OnExit(this);
        }
        state = null;
        nextState = null;
        content.InputsList.Clear();
        OutputId = methodsData.outputs;
        OutputCount = 0;
        content.Reset();
        if (stateIndex < stateList.Count)
        {
            MethodStateType type = stateList[stateIndex];
            ChangeStateByStateType(type);
        }
    }

    //请求厨师关联操作
    public void CheckWaiterWait ()
    {
        // Runs at most once per time the flag is set, asking the station to start its next cook
        // with the level's waiter.
        if (m_NeedCheckWaiter)
        {
            m_NeedCheckWaiter = false;

            content.BeginCook(LevelManager.Instance.GetWaiter());
            return;            
        }
    }

    //检测INPUT是否满足
    public bool CheckInputComplate()
    {

        // Matches placed inputs against required ids as a multiset and stops at the first placed
        // id that is no longer needed. Example: required 3,3,7 with 3,7 placed leaves 3 and fails,
        // while 3,7,3 placed passes. Extra inputs after a full match do not fail the check. A step
        // with no requirement always passes.
        if (InputsDataList == null||InputsDataList.Count == 0)
        {
            return true;
        }
        
        if(content.InputsList.Count == 0)
        {
            return false;
        }

        List<int> inputList = new List<int>(InputsDataList);
        for(int i = 0; i < content.InputsList.Count;i ++)
        {
            if(inputList.Contains(content.InputsList[i]) == false)
            {
                break;
            }
            else
            {
                inputList.Remove(content.InputsList[i]);
            }
        }

        if(inputList.Count == 0)
        {
            return true;
        }

        return false;
    }

    //增加备料
    public bool CanAddInput(int inpudId, bool addInput = true)
    {

        // Unlike the completeness check, a step with no requirements accepts nothing.
        if (InputsDataList == null || InputsDataList.Count == 0)
        {
            return false;
        }


        // Example: required 3,7 with 3 already placed accepts 7 and rejects a second 3. Any placed
        // id outside the remaining needs blocks all additions. With addInput false the call only
        // checks and adds nothing.
        List<int> inputList = new List<int>(InputsDataList);
        

        bool flag = true;

        for (int i = 0; i < content.InputsList.Count; i++)
        {
            if (inputList.Contains(content.InputsList[i]) == false)
            {
                flag = false;
                break;
            }
            else
            {
                inputList.Remove(content.InputsList[i]);
            }
        }

        if(flag == true && inputList.Contains(inpudId))
        {
            if(addInput == true)
            {
                AddInput(inpudId);
            }

            return true;
        }
        return false;
    }

    public bool CanWaiterAddFood(Waiter executer, Food food, bool addInput = true)
    {
        // Scorched food is never accepted. On success the food is removed from the waiter.
        if(food == null || food.Scorched)
        {
            return false;
        }
        int foodId = food.data.id;

        if (CanAddInput(foodId, addInput))
        {
            executer.RemoveFood(food);
            return true;
        }

        return false;
    }

    //是否合法的交换当前food
    public bool CanWaiterSwapFood(Waiter executer, Food food)
    {
        if (food == null || food.Scorched)
        {
            return false;
        }
        int foodId = food.data.id;

        // Only checks that the food's id is among the required ids, without looking at what is
        // already placed.
        if(InputsDataList != null && InputsDataList.Contains(foodId))
        {
            return true;
        }

        return false;
    }


    //厨师点击或者自动点击
    public virtual bool BeginCook(Waiter executer, Food food)
    {
        bool flag = false;
        //优先处理出菜
        m_NeedCheckWaiter = false;
        // Output is served first. A waiter with no free slot is refused unless the station allows
        // it to swap the held food.
        if (HaveOutput())
        {
            if (executer != null && executer.HasAvailableFoodPos() == false && content.CanWaiterSwapFood(executer, food) == false)
            {
                flag = false;
            }
            else
            {
                TakeOutput(executer);
                // Emptying the output queues a reset and sets the flag for CheckWaiterWait, so the
                // same station can start its next step.
                if (HaveOutput() == false)
                {
                    RestState();
                    //执行下一个工序会占用厨师
                    m_NeedCheckWaiter = true;
                }
                flag = true;
            }
        }
        else if (CanStart(executer, food))
        {
            // With no output, the subclass's CanStart decides, and a successful start advances one
            // state.
            flag = true;
            ChangeToNextState();
        }
        return flag;
    }

    public virtual bool StartFromMethod(int inputId, int inputCount)
    {
        bool flag = false;
        // Runs on a downstream station. It accepts the incoming id only when there is no pending
        // output and the step is in Idle or Prepare.
        if(HaveOutput() == false)
        {
            if (GetCurrentStateType() == MethodStateType.Idle || GetCurrentStateType() == MethodStateType.Prepare)
            {
                if (CanAddInput(inputId, true))
                {
                    flag = true;
                }
            }
        }
        return flag;
    }

    public virtual void StartFromPreCookDoneEnd()
    {
        // Advances once the forwarded inputs complete the requirement. NextContentStart calls
        // this.
        if(CheckInputComplate())
        {
            ChangeToNextState();
        }
    }

    /// <summary>
    /// Stations that accepted output during the last CheckNextMethods.
    /// </summary>
    private List<Content> nextContents = new List<Content>();
    //检测接下来的方法.只有存在时才可开始输出
    public bool CheckNextMethods()
    {
        bool flag = false;
        
        // A NextId of 0 or less, or equal to this id, means there is no chained step, which counts
        // as success. Otherwise OutputId is offered to every map area's cook station that lists
        // NextId, and every station that accepts is recorded. CanOutputCount is subtracted once,
        // however many stations accepted.
        if(NextId > 0 && NextId != id)
        {
            Content result = null;
            nextContents.Clear();
            foreach (AreaBase area in LevelManager.Instance.GetMap().GetMapAreas())
            {
                result = area.CookContent;

                if (area.CookContent.MethodsId.Contains(NextId) && result && result.StartFromMethod(OutputId, CanOutputCount))
                {
                    nextContents.Add(result);
                    flag = true;
                }
            }

            //检测完成,菜品进入下一环节。扣去当前份数
            if(flag)
            {
                MinusOutput(CanOutputCount);
            }
        }
        else
        {
            flag = true;
        }
        
        return flag;
    }

    public void NextContentStart()
    {
        // Starts each station recorded by the last CheckNextMethods, so that check must run first.
        foreach(Content content in nextContents)
        {
            content.currentMethod.StartFromPreCookDoneEnd();
        }
    }

    //准备阶段
    public virtual void CookPrepare()
    {

    }
    public virtual void CookStart()
    {

    }

    //烹饪
    public virtual void Cooking(float dt)
    {

    }

    //烹饪结束,返回是否可位移，烹饪流程结束
    public virtual void CookingDone()
    {

    }

    //烧焦
    public virtual void Burning(float dt)
    {

    }

    //烧焦结束
    public virtual void BurnDone()
    {

    }


    //该工序是否开始
    public virtual bool CanStart(Waiter executer, Food food)
    {
        // Base steps never start from a waiter click.
        return false;
    }
    //该工序是否是自动开始的工序
    public virtual bool IsAutoStart()
    {
        return false;
    }

    public virtual bool IsMenuExtra()
    {
        return false;
    }


    public virtual bool IsDefaultMethod()
    {
        return false;
    }
    //领取输出
    public virtual void TakeOutput(Waiter executer)
    {
        // Builds one Food from OutputId, marked scorched when taken in the Burn state, and gives
        // it to the waiter. The output count is left to the subclass. The executer must not be
        // null.
        Food food = new Food();
        food.data = Singleton<MainDataManager>.Instance.CurrentMapTableMan.GetFoodByID(OutputId);
        food.Scorched = GetCurrentStateType() == MethodStateType.Burn;
        food.IsOrder = true;
        executer.AddFood(food);
        if (content != null)
        {
            content.IsGuide = false;
            content.GuideFood = -1;
        }
    }

    //是否有输出
    public virtual bool HaveOutput()
    {
        return OutputCount > 0;
    }

    //增加备料点击
    public void AddInput(int inputId)
    {
        content.InputsList.Add(inputId);
    }

    public virtual void AddOutput(int addCount)
    {
        OutputCount += addCount;
    }

    public void MinusOutput(int minusCount)
    {
        OutputCount -= minusCount;
    }
}


/// <summary>
/// 自动类型	上菜进度百分之者，同时开启计时器，时间结束后可收取餐品，收取后计时器清零，等待下一次开启
/// </summary>
public class MethodsAuto : Methods
{
    public MethodsAuto(TableMethods methodsData, Content ct) : base(methodsData, ct)
    {
        // Registers itself as the station's current method when constructed.
        ct.currentMethod = this;
    }

    public override bool BeginCook(Waiter executer, Food food)
    {
        bool flag = false;
        // A chained auto step never serves waiters. Its output leaves through CheckNextMethods in
        // CookingDone.
        if(NextId > 0 && NextId != id)
        {
            return flag;
        }
        if (HaveOutput())
        {
            // Serves one portion per click. Once empty, the counter is hidden and a reset is
            // queued.
            flag = true;
            TakeOutput(executer);
            if(HaveOutput() == false)
            {
                content.HideFoodsNumber();
                RestState();
            }
        }
        return flag;
    }

    public override bool IsAutoStart()
    {
        return true;
    }

     public override bool IsDefaultMethod()
    {
        return true;
    }

    

    public override void CookStart()
    {
        content.StartWork();
    }

    public override void Cooking(float dt)
    {
    }


    public override void CookingDone()
    {
        //检测输出不为0，则返回

        if (HaveOutput())
        {
            return;
        }

        // A new batch is added only when the previous one is gone, so output never stacks.
        // Example: CanOutputCount 3 shows 3, then each take leaves 2, 1, 0.
        content.StartCookDone();
        AddOutput(CanOutputCount);
        if(CanOutputCount > 1)
        {
            content.ShowFoodsNumber(OutputCount, 99);
        }
        // If the step is chained and a station accepts, the batch is subtracted again right away.
        CheckNextMethods();
    }

    public override void TakeOutput(Waiter executer)
    {
        //对于厨师与垃圾桶需要先获取并判定能否获取
        if (executer != null && executer.HasAvailableFoodPos() == true)
        {
            // Only a waiter with a free food slot gets a portion. Otherwise the count is
            // unchanged.
            MinusOutput(1);
            if (CanOutputCount > 1)
            {
                content.ShowFoodsNumber(OutputCount, 99);
            }
            base.TakeOutput(executer);
        }
    }
}

/// <summary>
/// 烹饪类型  每次上一个菜
/// 负责自动类型,耗时8秒	菜品烹饪中，不可点击		--这个环节称之为  【烹饪状态】
///                              8秒烹饪结束后可点击，且直接上菜    --点击修改为 【完成状态】  ---【完成状态】后也可重新由空的烹饪区重新开启
/// </summary>
public class MethodsCook : Methods
{
    
    public MethodsCook(TableMethods methodsData, Content ct) : base(methodsData, ct)
    {
    } 

    public override bool CanStart(Waiter executer, Food food)
    {

        //烹饪中不会开启
        if (GetCurrentStateType() == MethodStateType.Cooking)
        {
            return false;
        }

        // With a waiter, the held food is offered first. Whether or not it was taken, the start
        // then depends only on whether all inputs are placed.
        if(executer != null)
        {
            CanWaiterAddFood(executer, food);
        }
        if (CheckInputComplate())
        {
            return true;
        }
        return false;
    }

    public override void CookStart()
    {
        content.StartWork();
    }

    public override void Cooking(float dt)
    {
    }

    public override void CookingDone()
    {
        //CheckNextMethods需要检测输出，如果输出数量不为0，则不进行扣除输出
        if (CheckNextMethods())
        {
            // After a successful forward, CheckNextMethods has already subtracted CanOutputCount,
            // so adding it back leaves the station empty. Example: with CanOutputCount 2 the count
            // goes 0, -2, 0. Without a chained step it goes from 0 to 2. A failed forward resets
            // the step at once.
            content.StartCookDone();
            AddOutput(CanOutputCount);
        }
        else
        {
            Reset();
        }
    }

    public override void Burning(float dt)
    {

    }

    public override void BurnDone()
    {
        //废弃
        content.StartBurn();
    }
    

    public override void TakeOutput(Waiter executer)
    {
        // One take removes the whole batch but gives the waiter a single food. A reset is queued
        // once the count is empty.
        MinusOutput(CanOutputCount);
        //添加食物到厨师
        base.TakeOutput(executer);
        if (HaveOutput() == false)
        {
            RestState();
        }
    }
}

public class MethodsCookPanel : MethodsCook
{
    public MethodsCookPanel(TableMethods methodsData, Content ct) : base(methodsData, ct)
    {

    }

    public override bool BeginCook(Waiter executer, Food food)
    {
        bool flag = false;
        //优先处理出菜
        if (HaveOutput())
        {
            // Here output needs only a free slot; no swap is offered.
            if (executer != null && executer.HasAvailableFoodPos() == false) //没有背包位置不收垃圾
            {
                flag = false;
            }
            else
            {
                TakeOutput(executer);
                flag = true;
            }
        }
        else
        {
            //当前状态为空闲
            if (GetCurrentStateType() == MethodStateType.Idle)
            {
                //接受玩家手中食物
                if (executer != null)
                {
                    // In Idle, a food accepted from a waiter moves to the next state at once, even
                    // if more inputs are still needed. Without a waiter, the step starts only when
                    // the inputs are complete.
                    flag = CanWaiterAddFood(executer, food);
                    //如果接取后完成则跳转
                    if (flag)
                    {
                        ChangeToNextState();
                    }
                }
                else
                {
                    if (CheckInputComplate())
                    {
                        flag = true;
                        ChangeToNextState();
                    }
                }
            }
            else if (GetCurrentStateType() == MethodStateType.Prepare)
            {
                //接受玩家手中食物
                if (executer != null)
                {
                    // In Prepare, accepting a food reports success, but only complete inputs
                    // advance the state.
                    flag = CanWaiterAddFood(executer, food);
                }


                if (CheckInputComplate())
                {
                    flag = true;
                    ChangeToNextState();
                }
            }
        }
        return flag;
    }

    public override bool StartFromMethod(int inputId, int inputCount)
    {
        bool flag = false;
        // A forwarded input moves the step on from Idle straight away. In Prepare it advances only
        // once all inputs are placed.
        if (HaveOutput() == false)
        {
            if (GetCurrentStateType() == MethodStateType.Idle || GetCurrentStateType() == MethodStateType.Prepare)
            {
                if (CanAddInput(inputId, true))
                {
                    flag = true;
                    //没有备料则开始该状态
                    if (GetCurrentStateType() == MethodStateType.Idle)
                    {
                        ChangeToNextState();
                    }
                    //如果存在备料满了则运行该状态的最后一帧
                    else if (CheckInputComplate() && GetCurrentStateType() == MethodStateType.Prepare)
                    {
                        ChangeToNextState();
                    }
                    ChangeContent();
                }
            }
        }
        return flag;
    }

    void ChangeContent()
    {
    }

    public override void CookPrepare()
    {

    }

    public override void Cooking(float dt)
    {

    }

    public override void Burning(float dt)
    {

    }

    public override void BurnDone()
    {

    }

    public override void TakeOutput(Waiter executer)
    {
        MinusOutput(CanOutputCount);
        base.TakeOutput(executer);
    
        if (HaveOutput() == false)
        {
            RestState();
        }
    }
}


    /// <summary>
    /// 钻石食物  每次上一个菜
    /// 点击后上菜 进度条持续8秒，时间结束之后进度条回到没有的状态      ---进度条持续这段时间称为 【使用时间】
    /// 点击后无论在食物使用时间倒计时是否结束，依然增加一份食物，但是增加后也是要经过这个统一的时间轴才会结束
    /// 在【使用时间】点击时弹出购买界面
    /// 正常的钻石数量刷新
    /// </summary>
    public class MethodsDiamond : Methods
    {
         /// <summary>
         /// Prop entry that TableManager.GetProps returns for a predicate on the current map id.
         /// When it is null, the step never uses or sells props.
         /// </summary>
         private TableProps props;
         /// <summary>
         /// Shared by every diamond step so only one store window is open at a time. PropsStoreBack
         /// clears it.
         /// </summary>
         private static bool isPoped = false;

         private bool m_Playing = false;
         /// <summary>
         /// Seconds left of the active diamond effect.
         /// </summary>
         private float m_Duration = 0;

         public MethodsDiamond(TableMethods methodsData, Content ct) : base(methodsData, ct)
        {

            //道具ID在菜单里面配
            props = TableManager.GetProps(
            (TableProps item)=>{
                    return item.mapId == Singleton<MainDataManager>.Instance.CurrentMapId;
            }
            );

            content = ct;
            RefreshNumber();
        }

        public override bool BeginCook(Waiter executer, Food food)
        {
            // HaveOutput here means the player holds the prop, so a click uses one. With none
            // held, the game pauses, the store opens and the click returns false.
            if (HaveOutput())
            {
                TakeOutput(executer);
                return true;
            }
            else
            {
                if (props != null)
                {
                    if (isPoped == false)
                    {
                        isPoped = true;
                        LevelManager.Instance.PauseGame();
                        PropsStoreController.PropsStorePara data = new PropsStoreController.PropsStorePara();
                        data.m_propId = props.id;
                        data.m_CallBack = PropsStoreBack;


                        Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/Buy_buff", (System.Action<UIPopWindow>)null,
                        data,
                            () =>{ LevelManager.Instance.StatisticData.diamondFood.buyCount++; }
                        );
                    }
                }
            }
            return false;
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            // Counts the effect down by frame time. At zero the effect stops once and the timer
            // stays off.
            if (m_Playing)
            {
                m_Duration -= dt;
                if (m_Duration <= 0)
                {
                    m_Duration = 0;
                    m_Playing = false;
                    StopEffect();
                }
            }
        }

        void PropsStoreBack()
        {
            // Store callback: allows the store to open again, resumes the game, clears the
            // waiter's diamond task and redraws the count.
            isPoped = false;
            LevelManager.Instance.ResumeGame();
            //由于钻石功能界面可被刷新，需要重置刷新状态。
            LevelManager.Instance.GetWaiter().ClearDiamondTask();
			RefreshNumber ();
        }

        public override void TakeOutput(Waiter executer)
        {
            // With no customers in the level, no prop is used, and the game stays paused until the
            // message box is dismissed.
            if (LevelManager.Instance.GetGameBehaviour().GetCustomerManager().GetCustomerList().Count == 0)
            {
                LevelManager.Instance.PauseGame();
                Singleton<UIManager>.Instance.ShowMsgBox(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.key_props_nocustomer), "OK", (arg) =>
                {
                    LevelManager.Instance.ResumeGame();
                });
                return;
            }
            //扣除道具
            if (props != null)
            {
                SingletonPersistent<StorageManager>.Instance.GetStorage().currency.DecProps(props.id, 1, "use_item");

                //普通关卡
                Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().DiamondCookId = props.id;
                Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().UseDiamondCookCount++;
                LevelManager.Instance.GetGameBehaviour().GetCustomerManager().PatientFullCustomer();
                LevelManager.Instance.StatisticData.diamond_food_used++;
                EventManager.Instance.Trigger<TaskEvent>().Data(EnumTaskType.usePropsD, 1, -1, -1).Trigger();
                content.StartWork();
                RefreshNumber();

                if (LevelManager.Instance != null)
                {
                    LevelManager.Instance.PlayDiamondMusic();
                }
                // Starts the effect timer from the global duration. Update stops the effect when
                // it runs out.
                m_Playing = true;
                m_Duration = Singleton<Globals>.Instance.V.dFoodDuration;
            }

        }

        void RefreshNumber()
        {
            int num = GetPropsNum();
            // The count is shown only when it is positive and the station is unlocked.
            if (num > 0 && content.IsLocked == false)
            {
                content.ShowFoodsNumber(num, 99);
            }
            else
            {
                content.HideFoodsNumber();
            }
        }

        int GetPropsNum()
        {
            int playerCount = 0;
            if (props != null)
            {
                playerCount = SingletonPersistent<StorageManager>.Instance.GetStorage().currency.GetProps(props.id);
            }
            return playerCount;
        }

        public override bool HaveOutput()
        {
            int num = GetPropsNum();
            return num > 0;
        }

        public override bool IsDefaultMethod()
        {
            return true;
        }

        public void StopEffect()
        {
            // Ends the effect by resetting the station and switching back to background music.
            content.Reset();
            if (LevelManager.Instance != null)
            {
                LevelManager.Instance.PlayBackgroundMusic();
            }
        }
    }

public class MethodsExchange : MethodsCook
{
    private Waiter m_executer;

    public MethodsExchange(TableMethods methodsData, Content ct) : base(methodsData, ct)
    {
    }

    public override bool CanStart(Waiter executer, Food food)
    {
        // When inputs are complete and a waiter is present, the output is handed over at once
        // through MethodsCook.TakeOutput. That call subtracts CanOutputCount from the empty
        // counter and therefore also queues a reset.
        bool flag = base.CanStart(executer, food);
        if (flag)
        {
            m_executer = executer;
            if(m_executer != null)
            {
                TakeOutput(m_executer);
                m_executer = null;
            }
        }
        return flag;
    }

    public override void Cooking(float dt)
    {

    }

    public override void CookingDone()
    {
        // Unlike MethodsCook, no forwarding to a next step is attempted.
        content.StartCookDone();
        AddOutput(CanOutputCount);

        if (m_executer != null)
        {
            TakeOutput(m_executer);
            m_executer = null;
        }
    }

    public override void Burning(float dt)
    {

    }

    public override void BurnDone()
    {
        content.StartBurn();
    }
}

/// <summary>
/// 上一个菜减一份，下一个菜加一份，点击后可立刻收到餐品
/// </summary>
public class MethodsFast : Methods
{
    

    public MethodsFast(TableMethods methodsData,Content ct) :base(methodsData,ct)
    {
    }

    public override bool BeginCook(Waiter executer, Food food)
    {
        bool flag = false;
        // A chained fast step only forwards to the next stations and gives the waiter nothing.
        if (NextId > 0 && NextId != id)
        {
            flag = CheckNextMethods();
        }
        else if (executer != null && executer.HasAvailableFoodPos() == true) //没有背包位置不收垃圾
        {
            // Output never runs out, so every click by a waiter with a free slot gets a food.
            TakeOutput(executer);
            flag = true;
            // Deactivating and then reactivating the station's GameObject runs the OnDisable and
            // OnEnable callbacks of its components.
            content.gameObject.SetActive(false);
            content.gameObject.SetActive(true);
        }
        return flag;
    }

    public override void CookingDone()
    {

    }

    public override void TakeOutput(Waiter executer)
    {
        base.TakeOutput(executer);
    }

    public override bool HaveOutput()
    {
        return true;
    }
}
