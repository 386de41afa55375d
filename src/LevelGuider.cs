/*
 * Runs an in-level tutorial as a sequence of GuideStepRunner steps on top of BaseGuider. It
 * listens through the event manager for guide taps, food burns and skip presses: taps go to the
 * current runner, a burn can start the burn guide, and a skip ends the guide. While a guide runs,
 * customers and the customer timeline are paused, and burn guides raise the waiter's food limit to
 * 3. OnGuideEnded restores both and records completion in storage. CreateGuide and PreLoadGuide
 * put the guider on a fresh GameObject and run their callbacks once PreLoad finishes.
 */
using UnityEngine;
using System;

public class LevelGuider : BaseGuider, IEventHandler<GuideEvent>, IEventHandler<FoodBurnEvent>, IEventHandler<GuideSkipEvent>
{
    /// <summary>
    /// Customer spawned by a Customer step; later steps read it, and it is cleared when the guide
    /// ends.
    /// </summary>
    public AICustomer AI { get; set; }
    /// <summary>
    /// Burn that started the current guide, or null; when set, runners take the burn targets and
    /// the food limit is changed.
    /// </summary>
    public FoodBurnEvent burnEvent;
    /// <summary>
    /// Waiter's food limit saved before a burn guide so OnGuideEnded can put it back.
    /// </summary>
    private int foodLimit = 2;

    private void Start()
    {
        // Each subscription here is matched by an unsubscription in OnDestroy, so the event
        // manager keeps no handler for a destroyed guider.
        EventManager.Instance.Subscribe<GuideEvent>(this);
        EventManager.Instance.Subscribe<FoodBurnEvent>(this);
        EventManager.Instance.Subscribe<GuideSkipEvent>(this);
    }

    private void OnDestroy()
    {
        EventManager.Instance.Unsubscribe<GuideEvent>(this);
        EventManager.Instance.Unsubscribe<FoodBurnEvent>(this);
        EventManager.Instance.Unsubscribe<GuideSkipEvent>(this);
    }

    /// <summary>
    /// Pauses the customer timeline and customers before calling the base class.
    /// </summary>
    public override void OnGuideBegan()
    {
        var manager = LevelManager.Instance.GetGameBehaviour().GetCustomerManager();
        manager.PauseTimeline();
        manager.PauseCustomer(false);
        if (burnEvent != null)
        {
            Waiter waiter = LevelManager.Instance.GetWaiter();
            if (waiter != null)
            {
                foodLimit = waiter.foodLimit;
                // E.g. a limit of 2 becomes 3 for the guide and goes back to 2 in OnGuideEnded.
                waiter.foodLimit = 3;
            }
        }
        base.OnGuideBegan();
    }

    public override void OnGuideEnded(bool isAbort = false)
    {
        // Guards against a second end, e.g. a skip after the last step, so cleanup and resume run
        // once.
        if (!isRunning)
        {
            return;
        }

        isRunning = false;
        currentRunner = null;
        // An aborted end saves nothing; the skip handler passes false, so skipping still records
        // the guide as finished.
        if (!isAbort && m_GuideId > 0 && !StorageManager.Instance.GetStorage().guide.steps.Contains(m_GuideId))
        {
            StorageManager.Instance.GetStorage().guide.steps.Add(m_GuideId);
            StorageManager.Instance.GetStorage().guide.IsDirty = true;
        }

        if (GMask != null)
        {
            GMask.Hide();
        }

        if (GuideArrow != null)
        {
            GuideArrow.Hide();
        }

        if (GuideDialog != null)
        {
            GuideDialog.Hide();
        }
        if (GSkip != null)
        {
            GSkip.Hide();
        }
        // Restores the limit only for a burn guide, the only case where OnGuideBegan changed it.
        if (burnEvent != null)
        {
            Waiter waiter = LevelManager.Instance.GetWaiter();
            if (waiter != null)
            {
                waiter.foodLimit = foodLimit;
            }
        }
        // burnEvent is cleared only after the restore above, because that branch depends on it.
        AI = null;
        burnEvent = null;
        var manager = LevelManager.Instance.GetGameBehaviour().GetCustomerManager();
        manager.ResumeCustomer(false);
        manager.ResumeTimeline(0f);
    }

    /// <summary>
    /// Starts the step at m_Step, or ends the guide once past the last one. Before the new runner
    /// applies its action, the mask is reset to full dark and the arrow and dialog are hidden.
    /// </summary>
    protected override void Step()
    {
        if (m_Step >= m_GuideSteps.Count)
        {
            OnGuideEnded();
            return;
        }
        if(GMask != null)
        {
            GMask.ChangeTarget(Vector2.zero, 0);
        }
        if (GuideArrow != null)
        {
            GuideArrow.Hide();
        }
        if (GuideDialog != null)
        {
            GuideDialog.Hide();
        }
        // A new runner for each step, so its content and bill fields start empty.
        currentRunner = new GuideStepRunner(m_GuideSteps[m_Step]);
        currentRunner.OnStepBegan(this);
    }

    public void OnNotify(GuideEvent msg)
    {
        if (currentRunner != null)
        {
            currentRunner.OnStepEvent(this, msg);
        }
    }

    /// <summary>
    /// Starts the burn guide only when no guide is running, the game is running, and the level
    /// target is not NoBurn or NoGarbage. It uses the table guide that GetGuide returns for the
    /// BurnEvent trigger, if any.
    /// </summary>
    public void OnNotify(FoodBurnEvent msg)
    {
        if (isRunning)
        {
            return;
        }

        if (!LevelManager.Instance.IsGameRunning())
        {
            return;
        }

        //检测burn目标
        GameBehaviour behaviour = LevelManager.Instance.GetGameBehaviour();

        if (behaviour != null)
        {
            LevelResult result = behaviour.GetLevelResult();
            if (result != null)
            {
                if (result.Target != null)
                {
                    if (result.Target.levelTarget == EnumLevelTarget.NoBurn.ToString() ||
                        result.Target.levelTarget == EnumLevelTarget.NoGarbage.ToString())
                    {
                        return;
                    }
                }
            }
        }
        

        TableGuide guide = TableManager.GetGuide((item) =>
        {
            return item.triggerType == GuideTriggerType.BurnEvent;
        });

        if (guide == null)
        {
            return;
        }

        // Set before Init so OnGuideBegan and the runners can read the burn.
        burnEvent = msg;
        this.Init(guide.id);
    }

    public void OnNotify(GuideSkipEvent msg)
    {
        //外部按钮触发
        OnGuideEnded(false);
    }

    /// <summary>
    /// The guider is returned at once; Init and onFinished run from PreLoad's callback.
    /// </summary>
    public static LevelGuider CreateGuide(int guideId, Action onFinished = null)
    {
        GameObject guideObject = new GameObject("LevelGuider");
        LevelGuider controller = guideObject.AddComponent<LevelGuider>();
        controller.PreLoad(() =>
        {
            controller.Init(guideId);
            if (onFinished != null)
            {
                onFinished();
            }
        }
        );
        return controller;
    }

    /// <summary>
    /// Like CreateGuide but without Init, handing the loaded guider to the caller.
    /// </summary>
    public static void PreLoadGuide(Action<LevelGuider> onFinished)
    {
        GameObject guideObject = new GameObject("LevelGuider");
        LevelGuider controller = guideObject.AddComponent<LevelGuider>();
        controller.PreLoad(()=>
        {
            if (onFinished != null)
            {
                onFinished(controller);
            }
        });
    }

}
