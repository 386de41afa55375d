/*
 * Runs one restaurant customer from arrival to exit. The constructor reads the config, the avatar,
 * the patience values and the ordered foods from a level timeline item. After that, DecPatience
 * drains patience each tick, and OnPatienceChanged maps the remaining fraction to a PatienceStage
 * that is pushed to the order frame and the renderer's emotion. What the customer does at each
 * point is delegated to a shared CustomerBarState object through ChangeState. The renderer, the
 * order frame and the effects arrive through asynchronous loads, so each callback re-checks flags
 * such as isLeaveEnded, m_OrderFrameWanted and m_UseFullPatient, and recycles or destroys objects
 * that are no longer wanted.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Timeline;

public partial class Customer : Role
{
    /// <summary>
    /// Recomputed only by UpdatePatienceStage; Disappear picks the failure effect when this is
    /// Angry or Upset.
    /// </summary>
    public PatienceStage stage = PatienceStage.Happy;
    public DineArea dineArea;
    public InOutData inOutData;

    public TableCustomer config;
    public TableCustomerAvatar avatar;
    public LevelTimelineItem timeline;
    /// <summary>
    /// Both lists start with the same Food instances; NeedCheckout reports true once their counts
    /// differ, that is, once an entry has been removed from orders.
    /// </summary>
    public List<Food> orders = new List<Food>();
    public List<Food> originalOrders = new List<Food>();

    /// <summary>
    /// Starts at config.defaultPatience, is clamped at 0 by DecPatience and is reset to
    /// config.maxPatience by PatientFull.
    /// </summary>
    public float patience;
    /// <summary>
    /// Patience lost per unit of dt in DecPatience; only the first entry of config.decPatience is
    /// used.
    /// </summary>
    public float patienceSpeed;
    public float patientReward;
    public bool hadDiamondFood;
    public float foodPrice;
    public bool hasTip;

    public Customer(LevelTimelineItem timeline, bool isVip)
    {
        m_IsVip = isVip;
        this.timeline = timeline;
        int customerId = timeline.customerType;

        TableLevel tbLvl = Singleton<MainDataManager>.Instance.CurrentMapTableMan.GetLevelByID(LevelManager.m_LevelId);

        if (m_IsVip)
        {
            // For a VIP the customer row is chosen by the type == 1 predicate instead of by
            // timeline.customerType; the id lookup below is the fallback when no such row exists.
            config = TableManager.GetCustomer(item => item.type == 1);

            //配表出现线上问题的时候
            //由于配置的关卡vip, 然而服务器配置的某些序列中无vip
            if(config == null){
                config = TableManager.GetCustomerByID(customerId);
            }
        }
        else
        {
            config = TableManager.GetCustomerByID(customerId);
        }

        // The integer overload of Random.Range excludes its upper bound, so with 3 avatars the
        // index is 0, 1 or 2; config.avatars must not be empty.
        int randomAvatarIndex = UnityEngine.Random.Range(0, config.avatars.Length);
        avatar = TableManager.GetCustomerAvatarByID(config.avatars[randomAvatarIndex]);

        patience = config.defaultPatience;
        patienceSpeed = config.decPatience[0];
        patientReward = config.patientRewards[0];

        // Each timeline food id becomes a Food flagged as an order, and the same instance is added
        // to both orders and originalOrders.
        for (int i = 0; i < timeline.foods.Length; i++)
        {
            Food o = new Food();
            o.data = Singleton<MainDataManager>.Instance.CurrentMapTableMan.GetFoodByID(timeline.foods[i]);
            o.IsOrder = true;
            orders.Add(o);
            originalOrders.Add(o);
        }

        // No renderer or order frame exists yet, so in practice this only sets the initial stage
        // from defaultPatience / maxPatience.
        OnPatienceChanged();
    }

    /// <summary>
    /// Forwards the sort order to the full-patience effect as well, so the effect stays layered
    /// with the customer.
    /// </summary>
    public override int SortedOrder
    {
        set
        {
            base.SortedOrder = value;
            if (m_FullPatientEffect != null)
            {
                m_FullPatientEffect.SortedOrder = value;
            }
        }
    }

    public override float Speed
    {
        get { return config.speed; }
    }

    public float MaxPatience
    {
        get { return config.maxPatience; }
    }

    protected bool m_IsVip;
    public bool IsVip
    {
        get { return m_IsVip; }
    }

    /// <summary>
    /// True for a VIP once every order has been removed.
    /// </summary>
    public bool IsVipServed
    {
        get { return m_IsVip && IsOrderEmpty(); }
    }

    /// <summary>
    /// The old state is exited before the new one is entered; state objects are shared by all
    /// customers, so the customer is passed in rather than stored. A null state is allowed on
    /// either side.
    /// </summary>
    public void ChangeState(CustomerBarState state)
    {
        if (m_BarState != null)
        {
            m_BarState.OnExit(this);
        }

        m_BarState = state;

        if (m_BarState != null)
        {
            m_BarState.OnEnter(this);
        }
    }

    public Tile2 GetEntrance()
    {
        return inOutData.i;
    }

    public Tile2 GetExit()
    {
        return inOutData.o;
    }

    public bool NeedCheckout()
    {
        bool needCheckout = originalOrders.Count != orders.Count;
        return needCheckout;
    }

    /// <summary>
    /// Needs a non-null m_BarState.
    /// </summary>
    public bool IsCheckedout()
    {
        return m_BarState.IsCheckedout();
    }

    public void AskToCheckout()
    {
        ChangeState(Singleton<CustomerBarStateFactory>.Instance.Checkingout);
    }

    /// <summary>
    /// Has two modes. While the full-patience boost is active, patience is frozen and dt is taken
    /// from m_FullPatientTime instead; at 0 the boost ends and its effect is hidden. Otherwise, for
    /// example, patience 10, speed 2 and dt 0.5 give 9, floored at 0. Listeners are notified only
    /// when the value actually moved. The current patience is returned.
    /// </summary>
    public float DecPatience(float dt)
    {
        if (m_UseFullPatient)
        {
            m_FullPatientTime -= dt;
            if (m_FullPatientTime <= 0f)
            {
                m_FullPatientTime = 0f;
                m_UseFullPatient = false;
                HideFullPatientEffect();
            }
            // Notifies every tick during the boost, even though patience itself does not change.
            OnPatienceChanged();
        }
        else
        {
            float oldPatience = patience;
            patience -= patienceSpeed * dt;
            if (patience < 0)
            {
                patience = 0;
            }
            if (Math.Abs(oldPatience - patience) > 0)
            {
                OnPatienceChanged();
            }
        }
        return patience;
    }

    private bool m_UseFullPatient = false;
    private float m_FullPatientTime = 0;
    public void PatientFull()
    {
        m_UseFullPatient = true;
        patience = config.maxPatience;
        // The duration is added, so calling this again while boosted extends the boost: 3 left
        // plus a duration of 5 gives 8.
        m_FullPatientTime += Singleton<Globals>.Instance.V.dFoodDuration;
        ShowFullPatientEffect();
    }

    /// <summary>
    /// Acts only for a seated customer that still has orders.
    /// </summary>
    public void PatienceOut(bool isAngry)
    {
        if (dineArea != null && orders != null && orders.Count > 0)
        {
            patience = 0;
            // Patience is already 0, so outside a boost DecPatience sees no change and does not
            // notify; during a boost, dt 0 leaves the boost running.
            DecPatience(0);
            if (isAngry)
            {
                // This pushes the zero-percent stage (Angry whenever steps[0] >= 0) to the frame
                // and the renderer.
                OnPatienceChanged();
            }
        }
    }

    /// <summary>
    /// Marks the leave as forced so that OnDecPatienceOut will not count this customer as unhappy.
    /// Returns true only if orders remained, in which case a non-angry leave forces a normal face.
    /// </summary>
    public bool ForceLeave(bool isAngry)
    {
        isForceLeaved = true;
        if (!IsOrderEmpty())
        {
            OnEmotionChanged(!isAngry);
            PatienceOut(isAngry);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Records the customer in the level result as unhappy, unless the leave was forced by
    /// ForceLeave.
    /// </summary>
    public void OnDecPatienceOut()
    {
        if (!isForceLeaved)
        {
            LevelManager.Instance.GetGameBehaviour().GetLevelResult().UnHappyCount++;
            LevelManager.Instance.GetGameBehaviour().GetLevelResult().UnHappyCustomer = this;
        }
    }

    /// <summary>
    /// Set by OnLeaveEnded; the OnBorn load callback checks it to decide whether a late renderer is
    /// recycled.
    /// </summary>
    bool isLeaveEnded = false;
    bool isForceLeaved = false;
    public bool IsLeaved()
    {
        return m_BarState == Singleton<CustomerBarStateFactory>.Instance.Leaved;
    }

    public bool IsOrderState()
    {
        // Needs the order frame to be loaded as well as the Ordered state.
        return m_BarState == Singleton<CustomerBarStateFactory>.Instance.Ordered && orderFrame != null;
    }

    public bool IsOrderEmpty()
    {
        return orders == null || orders.Count == 0;
    }

    /// <summary>
    /// Updates the statistics first, adding one customer and orders.Count foods, then enters
    /// Ordered and raises the Order event.
    /// </summary>
    public void Order()
    {
        GameLog.LevelEndInfo statistics = LevelManager.Instance.StatisticData;
        statistics.customer_order++;
        statistics.food_total_count += orders.Count;
        ChangeState(Singleton<CustomerBarStateFactory>.Instance.Ordered);
        EventManager.Instance.Trigger<CustomerEvent>().Data(this, CustomerEvent.CustomerState.Order).Trigger();
    }

    public void CancelOrder()
    {
        ChangeState(Singleton<CustomerBarStateFactory>.Instance.Leaved);
    }

    public void Sit()
    {
        renderer.Sit();
    }

    /// <summary>
    /// A null food returns without changing state. dineType drives the animator, and type 1 also
    /// puts the food in the second hand slot.
    /// </summary>
    public void Eat(TableFood dineFood)
    {
        if(dineFood == null)
        {
            return;
        }
        renderer.JumpToState("Sit", 0);
        renderer.SetAnimatorFloat("dine", dineFood.dineType);
        ChangeState(Singleton<CustomerBarStateFactory>.Instance.Eating);

        if (dineFood.dineType == 1)
        {
            Food food = new Food()
            {
                data = dineFood,
                Scorched = false,
                IsOrder = true,
            };
            renderer.UpdateHands(null, food.GetFoodObj(false));
        }
    }

    public bool IsEating()
    {
        return m_BarState == Singleton<CustomerBarStateFactory>.Instance.Eating;
    }

    public void OnEaten()
    {
        // Returns to Ordered only if still Eating, so a state change made while eating is not
        // overwritten.
        if (m_BarState == Singleton<CustomerBarStateFactory>.Instance.Eating)
        {
            ChangeState(Singleton<CustomerBarStateFactory>.Instance.Ordered);
        }
        if(renderer != null)
        {
            renderer.UpdateHands(null, null);
        }
    }

    /// <summary>
    /// Cleared only by the stand-up animation event; callers poll IsStandupEnded.
    /// </summary>
    bool isStandingUp = false;
    public bool IsStandupEnded()
    {
        return !isStandingUp;
    }

    public void Standup()
    {
        isStandingUp = true;
        // The callback is installed before Stand starts the animation, so an early end event is
        // not missed.
        renderer.AnimEventListener.onStandUpEnded = () =>
        {
            isStandingUp = false;
        };

        renderer.Stand();
    }

    bool isDisappearing = false;
    public bool IsDisappearEnded()
    {
        return !isDisappearing;
    }

    /// <summary>
    /// Chooses the disappear effect from the current stage. The effect loads asynchronously and is
    /// placed two sort orders below the renderer at its position, or destroyed if the renderer is
    /// gone by the time it loads. isDisappearing is cleared by the renderer's animation event.
    /// </summary>
    public void Disappear()
    {
        isDisappearing = true;

        string path = string.Empty;
        if (stage == PatienceStage.Angry || stage == PatienceStage.Upset)
        {
            path = "Common/Effect/Prefabs/guest_disappear_fail";
        }
        else
        {
            path = "Common/Effect/Prefabs/guest_disappear_succesfull";
        }

        ResourceManager.LoadLevelObject(path, (GameObject obj) =>
        {
            if (obj != null)
            {
                if(renderer != null)
                {
                    obj.AddComponent<SortingGroup>().sortingOrder = renderer.SortedOrder-2;
                    obj.transform.position = renderer.transform.position;
                    obj.GetComponent<AutoDestroyController>().MarkAutoDestroy();
                }
                else
                {
                    GameObject.Destroy(obj);
                }
            }
        });

        if(renderer != null)
        {
            renderer.AnimEventListener.onDisappearEnded = () =>
            {
                isDisappearing = false;
            };
            renderer.Disappear();
        }
    }

    public bool IsSitAtTable()
    {
        return dineArea != null;
    }

    /// <summary>
    /// There is at most one instance; it is created by ShowFullPatientEffect and destroyed by
    /// HideFullPatientEffect.
    /// </summary>
    CustomerPatientController m_FullPatientEffect;
    private void ShowFullPatientEffect()
    {
        if (m_FullPatientEffect != null)
        {
            return;
        }
        ResourceManager.LoadLevelObject("Common/Effect/Prefabs/happy_effect", (GameObject obj) =>
        {
            // The load is asynchronous, so the callback re-checks that the boost is still on, that
            // no other load already supplied an effect, and that a renderer exists; otherwise the
            // loaded object is discarded.
            if (!m_UseFullPatient || m_FullPatientEffect != null || renderer == null)
            {
                GameObject.Destroy(obj);
            }
            else
            {
                m_FullPatientEffect = obj.AddComponent<CustomerPatientController>();
                m_FullPatientEffect.m_Group = obj.AddComponent<SortingGroup>();
                m_FullPatientEffect.SortedOrder = renderer.SortedOrder;
                // The effect follows the renderer and takes its sort order, and the SortedOrder
                // override keeps that order in sync afterwards.
                m_FullPatientEffect.period = 0.1f;
                m_FullPatientEffect.Follow(renderer.transform, Vector3.zero);
            }
        }); 
    }

    private void HideFullPatientEffect()
    {
        if (m_FullPatientEffect != null)
        {
            GameObject.Destroy(m_FullPatientEffect.gameObject);
            m_FullPatientEffect = null;
        }
    }

    /// <summary>
    /// The pooled renderer arrives asynchronously. If OnLeaveEnded already ran, there was no
    /// renderer to recycle then, so the object is returned to the pool here, or destroyed when no
    /// pool exists. Otherwise it is attached, placed on the entrance tile, and given the patience
    /// and emotion state computed while no renderer existed.
    /// </summary>
    public void OnBorn(Tile2 entrance)
    {
        LevelManager.Instance.customerPool.Create(avatar, (obj) =>
        {
            //加载完毕时，isLeaveEnded == true, 会导致再也回收不了
            if (isLeaveEnded)
            {
                if (LevelManager.Instance != null && LevelManager.Instance.customerPool != null)
                {
                    LevelManager.Instance.customerPool.Recycle(obj);
                }
                else
                {
                    GameObject.Destroy(obj);
                }
            }
            else
            {
                this.renderer = obj;
                LevelManager.Instance.AddCharacter(renderer.transform);
                Position = LevelManager.Instance.GetPostionByTile(entrance);
                OnPatienceChanged();
                OnEmotionChanged();
            }
        });
    }

    public void OnLeaveBegan()
    {
        Debug.Log("Customer Leave Began.");
        EventManager.Instance.Trigger<CustomerEvent>().Data(this, CustomerEvent.CustomerState.Leave).Trigger();
    }

    /// <summary>
    /// Hides the effect and recycles the renderer, then nulls the renderer and sets isLeaveEnded so
    /// that a late OnBorn callback recycles its object instead of adopting it.
    /// </summary>
    public void OnLeaveEnded()
    {
        Debug.Log("Customer Leave Ended.");
        HideFullPatientEffect();
        LevelManager.Instance.customerPool.Recycle(renderer);
        HideCheck();
        renderer = null;
        isLeaveEnded = true;
    }

    public void OnPatienceChanged()
    {
        // maxPatience must be above 0; the fraction is normally within 0..1 because patience is
        // clamped to 0 and capped by PatientFull.
        float percent = patience / MaxPatience;
        UpdatePatienceStage(percent);

        if (orderFrame)
        {
            orderFrame.OnPatienceChanged(percent, stage);
        }
    }

    /// <summary>
    /// The config thresholds must ascend, and each one is inclusive. With steps {0.2, 0.5, 0.8}:
    /// 0.2 is Angry, 0.3 is Upset, 0.6 is Normal and 0.9 is Happy. The renderer is told only when
    /// the stage changes.
    /// </summary>
    public void UpdatePatienceStage(float percent)
    {
        PatienceStage oldStage = stage;
        float[] steps = config.patientSteps;
        if (percent <= steps[0])
        {
            stage = PatienceStage.Angry;
        }
        else if (percent <= steps[1])
        {
            stage = PatienceStage.Upset;
        }
        else if (percent <= steps[2])
        {
            stage = PatienceStage.Normal;
        }
        else
        {
            stage = PatienceStage.Happy;
        }

        if (stage != oldStage)
        {
            OnEmotionChanged();
        }
    }

    public float GetPatiencePercent()
    {
        return patience / MaxPatience;
    }

    /// <summary>
    /// Has no effect until a CustomerRenderer is attached.
    /// </summary>
    public void OnEmotionChanged(bool forceNormal=false)
    {
        CustomerRenderer cr = renderer as CustomerRenderer;
        if(cr != null)
        {
            cr.OnEmotionChanged(stage, forceNormal);
        }
    }

    #region OrderFrame
    /// <summary>
    /// m_OrderFrameWanted lets HideOrderFrame cancel a pending load, because orderFrame stays null
    /// until the callback runs. A frame that arrives after a cancel, or after the renderer is gone,
    /// is destroyed.
    /// </summary>
    public void ShowOrderFrame()
    {
        if (orderFrame == null)
        {
            m_OrderFrameWanted = true;
            LevelManager.Instance.levelPreLoader.GetLevelUI("Level/Prefabs/OrderFrame", (GameObject obj) =>
            {
                if (!m_OrderFrameWanted || this.renderer == null)
                {
                    if (obj != null)
                    {
                        GameObject.Destroy(obj);
                    }
                    return;
                }
                if (obj != null)
                {
                    //居中放到订单上方2个tile
                    Vector3 offset = Vector3.zero;
                    //vd所有角色都以tile的地平线为基准， 所以这里的tileHeight是需要*2的
                    offset.y = LevelManager.Instance.m_Map.data.tileHeight * 4;
                    // The frame sits four tile heights up and one tile width across from the
                    // customer's anchor.
                    offset.x = LevelManager.Instance.m_Map.data.tileWidth;

                    int customerOrder = LevelManager.Instance.GetMap().GetOrderByPosition(this.renderer.transform.position);
                    // The canvas is picked from the customer's map sort order plus 7.
                    Canvas canvas = LevelManager.Instance.GetGameCanvas(customerOrder+7);
                    this.orderFrame = obj.GetComponent<OrderFrameController>();
                    orderFrame.transform.SetParent(canvas.transform);
                    orderFrame.transform.Reset ();
                    orderFrame.Follow(this.renderer.transform, offset);
                    // The frame starts from the current orders and patience, because changes made
                    // while it was loading were not delivered to it.
                    orderFrame.OnFoodChanged(orders);

                    // A click on the frame goes to the current state, just like a click on the
                    // avatar.
                    orderFrame.onFrameClicked = OnAvatarClicked;
                    float percent = patience / MaxPatience;
                    orderFrame.OnPatienceChanged(percent, stage);
                }
                // The sound plays even when the load returned nothing.
                SoundManager.Instance.PlayEffectMusic(EnumAudioKey.snd_OrderShow);
            });
        }
    }
    #endregion OrderFrame

    public void HideOrderFrame(bool playAnimation = false)
    {
        // The flag is cleared first, so a load still in flight is discarded when it lands.
        m_OrderFrameWanted = false;
        if (orderFrame != null)
        {
            orderFrame.Close(playAnimation);
            orderFrame = null;
        }
    }

    public void OnOrderChanged()
    {
        if (orderFrame != null)
        {
            orderFrame.OnFoodChanged(this.orders);
        }
    }

    /// <summary>
    /// Falls back from the frame's center child, to the frame itself, to the customer's position.
    /// </summary>
    public Vector3 GetOrderFramePosition()
    {
        if (orderFrame != null)
        {
            if (orderFrame.center != null)
            {
                return orderFrame.center.transform.position;
            }
            else
            {
                return orderFrame.transform.position;
            }
        }
        else
        {
            return this.Position;
        }
    }

    public Vector3 GetCustomerCenter()
    {
        Vector3 offset = Vector3.zero;
        //vd所有角色都以tile的地平线为基准
        offset.y = LevelManager.Instance.m_Map.data.tileHeight*3.5f;
        offset.x = 0;
        Vector3 pos = Position + offset;
        return pos;
    }

    protected OrderFrameController orderFrame;
    private bool m_OrderFrameWanted = false;
    protected CustomerBarState m_BarState;
    public override bool OnTouchEnded(Vector3 worldPosition)
    {
        if (base.OnTouchEnded(worldPosition))
        {
            OnAvatarClicked();
            return true;
        }
        return false;
    }

    protected void OnAvatarClicked()
    {
        if (m_BarState != null)
        {
            m_BarState.OnAvatarClicked(this);
        }
    }

    public void OnServed(Waiter waiter)
    {
        // Needs a non-null m_BarState.
        m_BarState.OnServed(this, waiter);
    }

    ContentCheck m_ClickCheck;
    /// <summary>
    /// Creates at most one check mark, parented to the renderer so it moves with it, at the
    /// customer center and two sort orders above the map order. A renderer must exist.
    /// </summary>
    public void ShowCheck()
    {
        if (m_ClickCheck == null 
            && LevelManager.Instance != null)
        {
            m_ClickCheck = LevelManager.Instance.GetNewCheck();
            if (m_ClickCheck != null)
            {
                Vector3 pos = GetCustomerCenter();
                m_ClickCheck.SortedOrder = LevelManager.Instance.GetMap().GetOrderByPosition(renderer.transform.position)+2;
                m_ClickCheck.IsRed = false;
                m_ClickCheck.transform.SetParent(renderer.transform);
                m_ClickCheck.transform.position = pos;
            }
        }
    }

    public void HideCheck()
    {
        if (m_ClickCheck != null)
        {
            GameObject.Destroy(m_ClickCheck.gameObject);
            m_ClickCheck = null;
        }
    }
}
