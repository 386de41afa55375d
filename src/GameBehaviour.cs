/*
 * Holds the per-level game logic that the count-limit and time-limit modes build on. OnGameInit
 * stores the level table row, builds the LevelResult and spends the entry energy. Each subclass
 * must then create m_CustomerManage after calling the base. Later hooks load the level UI, start
 * the game, forward per-frame updates, pauses and touches to the customer manager, and price each
 * served customer in OnCheckout. OnFinishGame clears and drops the manager, which ends the level's
 * customer handling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameBehaviour
{
    protected TableLevel m_LevelData;
    protected CustomerManagerBase m_CustomerManage;
    protected LevelResult m_levelResult;
    protected LevelHeadLeftController m_LevelHeader;
    protected LevelHeadRightController m_RightHeader;
    protected LevelCurrencyController m_CurrencyController;
    /// <summary>
    /// Only OnGameStart sets this, and nothing here clears it. Until it is set, OnGameRunning skips
    /// customer updates, so no customer time passes during OnGamePrepare.
    /// </summary>
    private bool m_IsGameStart = false;

    public virtual void OnGameInit(TableLevel levelData, int levelId)
    {
        m_LevelData = levelData;
        // m_levelResult is built before ValidateEnterGame runs, and subclasses fill CountLimit or
        // TimeLimit into it after calling this base method. Target is found with a predicate that
        // matches the level-target row whose value equals this level's target field.
        m_levelResult = new LevelResult
        {
            MapId = LevelManager.Instance.m_Map.mapId,
            LevelId = m_LevelData.id,
            Star1Point = m_LevelData.star1,
            Star2Point = m_LevelData.star2,
            Star3Point = m_LevelData.star3,
            Mode = (GameMode)m_LevelData.mode,
            Target = TableManager.GetLevelTarget((TableLevelTarget item) =>
            {
                return item.value == m_LevelData.target;
            }),
            BonusDiamond = m_LevelData.bonusDiamond
        };
        ValidateEnterGame();
    }

    public virtual void OnGameShowBeginUI()
    {
        // All four prefabs arrive through callbacks. Until their callbacks run, m_LevelHeader,
        // m_RightHeader and m_CurrencyController stay null, which is why the header and currency
        // methods below check for null.
        LevelManager.Instance.levelPreLoader.GetLevelUI("Level/Prefabs/main_left", (obj) =>
        {
            m_LevelHeader = obj.GetComponent<LevelHeadLeftController>();
            Singleton<UIManager>.Instance.OpenLevelWindow(obj, m_LevelData);
        });
        LevelManager.Instance.levelPreLoader.GetLevelUI("Level/Prefabs/main_right", (rObj) =>
        {
            m_RightHeader = rObj.GetComponent<LevelHeadRightController>();
            Singleton<UIManager>.Instance.OpenLevelWindow(rObj);
        });
        LevelManager.Instance.levelPreLoader.GetLevelUI("Level/Prefabs/currencyui", (obj) =>
        {
            if (obj != null)
            {
                Singleton<UIManager>.Instance.OpenTopWindow(obj);
                // A currency controller from an earlier call is destroyed before its reference is
                // replaced, so only one currency bar stays alive. The new bar starts hidden until
                // ShowCurrencyUI is called.
                if (m_CurrencyController != null)
                {
                    m_CurrencyController.DestroySelf();
                }
                m_CurrencyController = obj.GetComponent<LevelCurrencyController>();
                HideCurrencyUI();
            }
        });
        LevelManager.Instance.levelPreLoader.GetLevelUI("Level/Prefabs/goal", (goal) =>
        {
            Singleton<UIManager>.Instance.OpenPopWindow(goal, LevelGoalController.GoalType.ShowGoal, null);
        });
    }

    public CustomerManagerBase GetCustomerManager()
    {
        return m_CustomerManage;
    }

    public LevelHeadLeftController GetLevelHeadLeftController()
    {
        return m_LevelHeader;
    }


    public virtual void OnGamePrepare()
    {
    }

    public virtual void OnGameStart()
    {
        m_IsGameStart = true;
    }

    public virtual void OnGameRunning(float dt)
    {
        // The customer manager only runs when both conditions hold: the manager exists (set by a
        // subclass init, cleared by OnFinishGame) and OnGameStart has been called.
        if (m_CustomerManage != null && m_IsGameStart)
        {
            m_CustomerManage.Update(dt);
        }
    }

    public virtual void OnGameTimeLinePause()
    {
        // These forwarders, CheckGameEnd and IsAllCustomerLeaved use m_CustomerManage without a
        // null check. They may only be called after a subclass OnGameInit has created the manager
        // and before OnFinishGame clears it.
        m_CustomerManage.PauseTimeline();
    }

    public virtual void OnGameTimeLineResume()
    {
        m_CustomerManage.ResumeTimeline();
    }

    public virtual void OnGameCustomerPause(bool isAnimationPaused = false)
    {
        m_CustomerManage.PauseCustomer(isAnimationPaused);
    }


    public virtual void OnGameCustomerResume(bool isAnimationResumed = false)
    {
        m_CustomerManage.ResumeCustomer(isAnimationResumed);
    }

    public virtual void OnGameEnd()
    {

    }

    public virtual void OnShowResult()
    {

    }

    public virtual void OnFinishGame()
    {
        // After the reference is set to null, OnGameRunning and the touch handlers do nothing,
        // because they check for null.
        m_CustomerManage.Clear();
        m_CustomerManage = null;
    }

    /// <summary>
    /// 消耗体力
    /// </summary>
    /// <returns>The enter game.</returns>
    public virtual bool ValidateEnterGame()
    {
        int cost = Singleton<Globals>.Instance.V.energyCost;
        int energies = SingletonPersistent<StorageManager>.Instance.GetStorage().currency.energies;
        // Success depends only on CostEnergy's return value, and the cost comes from the global
        // energyCost setting. On failure, the Buy_life popup opens and false is returned.
        bool flag = Singleton<EnergyManager>.Instance.CostEnergy(cost, EnEnergyFrom.play_level);
        if (flag)
        {
            return true;
        }
        else
        {
            Singleton<UIManager>.Instance.OpenPopWindow("store/Prefabs/Buy_life");
            return false;
        }
    }

    public virtual int OnCheckout(Customer customer)
    {
        float foodPrice = customer.foodPrice;
        float patientReward = customer.patientReward;
        float patiencePercent = customer.GetPatiencePercent();
        float propteisBonus = 0;
        // The extra tip rate only applies when the level's props info has UseAddTip set. The
        // global propsTis value is read as a percent, so 10 becomes 0.1.
        if (Singleton<BackgroundDataManager>.Instance.UseLevelPropsInfo().UseAddTip)
        {
            propteisBonus = Singleton<Globals>.Instance.V.propsTis / 100f;
        }
        // The total and the tip are rounded separately, with halves rounded away from zero. For
        // example, with foodPrice 10, patientReward 0.5, bonus 0.1 and patience 0.8, the total is
        // round(10 × 1.48) = 15 and the tip is round(4.8) = 5. With foodPrice 2.5 and no tip, the
        // total is 3 and the tip is 0.
        int total = (int)Math.Round(foodPrice * (1 + (patientReward + propteisBonus) * patiencePercent), MidpointRounding.AwayFromZero);
        int tip = (int)Math.Round(foodPrice * (patientReward + propteisBonus) * patiencePercent, MidpointRounding.AwayFromZero);
        // Only a tip of at least 1 marks the customer, adds to the level result and raises the
        // earnTip task event.
        if (tip > 0)
        {
            customer.hasTip = true;
            m_levelResult.Tip += tip;
            EventManager.Instance.Trigger<TaskEvent>().Data(EnumTaskType.earnTip, tip).Trigger();
        }
        Debug.LogFormat("per_ordercoin:[total:{0} dish:{1} tips:{2} patient:{3} props:{4}]", total, foodPrice, tip, patiencePercent, propteisBonus);
        GameLog.LevelEndInfo info = LevelManager.Instance.StatisticData;
        // average_satisfy is a running mean of patience. For example, after customers at 0.8 and
        // 0.6, the sum is 1.4 over 2 customers, giving 0.7.
        info.customer_complete_count++;
        info.SatisfySum += patiencePercent;
        info.average_satisfy = info.SatisfySum / info.customer_complete_count;
        return total;
    }

    public bool CheckGameEnd()
    {
        return m_CustomerManage.IsCloseDoor();
    }

    public void OnTouchBegan(Vector3 worldPosition)
    {
        if (m_CustomerManage == null)
        {
            return;
        }
        List<AICustomer> customers = m_CustomerManage.GetCustomerList();
        for (int i = 0; i < customers.Count; i++)
        {
            // Customers are tried in list order. The first one that reports it handled the touch
            // consumes it, and the rest are not asked. OnTouchEnded follows the same rule.
            if (customers[i].OnTouchBegan(worldPosition))
            {
                break;
            }
        }
    }

    public void OnTouchEnded(Vector3 worldPosition)
    {
        if (m_CustomerManage == null)
        {
            return;
        }
        List<AICustomer> customers = m_CustomerManage.GetCustomerList();
        for (int i = 0; i < customers.Count; i++)
        {
            if (customers[i].OnTouchEnded(worldPosition))
            {
                break;
            }
        }
    }

    public TableLevel GetLevelData()
    {
        return m_LevelData;
    }

    public LevelResult GetLevelResult()
    {
        return m_levelResult;
    }

    /// <summary>
    /// The base version forces nothing and returns false. The count-limit and time-limit modes
    /// override it.
    /// </summary>
    public virtual bool ForceAllCustomerLeave()
    {
        return false;
    }

    public bool IsAllCustomerLeaved()
    {
        return m_CustomerManage.IsAllCuntomerLeaved();
    }

    public void ShowCurrencyUI()
    {
        if (m_CurrencyController != null)
        {
            m_CurrencyController.Show();
        }
    }

    public void HideCurrencyUI()
    {
        if (m_CurrencyController != null)
        {
            m_CurrencyController.Hide();
        }
    }

    public void HideHeaderUI()
    {
        // The header methods tolerate headers that have not finished loading yet, and only toggle
        // active state. The objects stay alive.
        if (m_LevelHeader != null && m_LevelHeader.gameObject != null)
        {
            m_LevelHeader.gameObject.SetActive(false);
        }
        if (m_RightHeader != null && m_RightHeader.gameObject != null)
        {
            m_RightHeader.gameObject.SetActive(false);
        }
    }

    public void ShowHeaderUI()
    {
        if (m_LevelHeader != null && m_LevelHeader.gameObject != null)
        {
            m_LevelHeader.gameObject.SetActive(true);
        }
        if (m_RightHeader != null && m_RightHeader.gameObject != null)
        {
            m_RightHeader.gameObject.SetActive(true);
        }
    }

    public void PlayTargetAnimation(int state, Action<int> onAnimationEnded)
    {
        if (m_LevelHeader != null)
        {
            m_LevelHeader.PlayTargetAnimation(state, onAnimationEnded);
        }
    }
}
