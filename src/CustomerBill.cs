/*
 * The constructor takes the checkout coins from the game behaviour, registers the bill with
 * LevelManager and loads the PayFrame asynchronously. CloseBill adds coins and served experience,
 * closes the frame, frees the table and drops the bill a frame later. AbortBill only closes and
 * frees. m_IsClosed makes both run once.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 顾客结账后留在餐桌上的账单(PayFrame)。金额在结账时按耐心计算;
/// 玩家点击或自动收取(CloseBill)后计入分数并释放餐桌, 放弃(AbortBill)时不计分。
/// </summary>
public class CustomerBill
{
    Customer m_Customer;
    DineArea m_DineArea;
    PayFrameController m_PayFrame;
    Vector3 m_Position;
    int m_Coins;
    bool m_IsClosed = false;
    bool m_IsAutoClaim = true;

    public CustomerBill(Customer customer)
    {
        m_Customer = customer;
        m_DineArea = customer.dineArea;
        m_Position = customer.GetCustomerCenter();
        m_Coins = LevelManager.Instance.GetGameBehaviour().OnCheckout(customer);
        if (customer.IsVipServed)
        {
            LevelManager.Instance.GetGameBehaviour().GetLevelResult().IsVipServed = true;
            LevelManager.Instance.StatisticData.vip_customer_complete_count++;
        }
        LevelManager.Instance.AddCustomerBill(this);

        // Draws the frame above the customer's tile order by the PayFrame offset.
        int order = LevelManager.Instance.GetMap().GetOrderByPosition(customer.Position) + (int)CustomerSortOrder.PayFrame;
        // Read into locals now so the load callback uses values from checkout time.
        bool hasTip = customer.hasTip;
        bool isVip = customer.IsVip;
        LevelManager.Instance.levelPreLoader.GetLevelUI("Level/Prefabs/PayFrame", (GameObject obj) =>
        {
            if (obj == null)
            {
                return;
            }
            // The bill closed before the frame loaded, so the new frame is discarded.
            if (m_IsClosed)
            {
                GameObject.Destroy(obj);
                return;
            }
            m_PayFrame = obj.GetComponent<PayFrameController>();
            obj.transform.SetParent(LevelManager.Instance.GetGameCanvas(order).transform);
            obj.transform.Reset();
            obj.transform.position = m_Position;
            obj.transform.ResetPositionZ();
            // Applies any IsAutoClaim value set before the frame existed.
            m_PayFrame.IsAutoClaim = m_IsAutoClaim;
            m_PayFrame.onFrameClicked = CloseBill;
            m_PayFrame.Show(GetCoinType(), hasTip, isVip);
        });
    }

    PayFrameController.CoinType GetCoinType()
    {
        int foods = m_Customer.originalOrders.Count;
        // Example: three or more ordered foods show Huge, two Medium, one or none Little.
        return foods >= 3 ? PayFrameController.CoinType.Huge : foods == 2 ? PayFrameController.CoinType.Medium : PayFrameController.CoinType.Little;
    }

    public bool IsReady()
    {
        // False until the PayFrame prefab has loaded.
        return m_PayFrame != null;
    }

    public Vector3 Position
    {
        // Falls back to the customer's centre until the frame exists.
        get { return m_PayFrame != null ? m_PayFrame.transform.position : m_Position; }
    }

    public bool IsAutoClaim
    {
        set
        {
            m_IsAutoClaim = value;
            if (m_PayFrame != null)
            {
                m_PayFrame.IsAutoClaim = value;
            }
        }
    }

    /// 收取账单: 加分, 加经验, 释放餐桌
    public void CloseBill()
    {
        // Later clicks or closes do nothing, so the coins count once.
        if (m_IsClosed)
        {
            return;
        }
        GameBehaviour behaviour = LevelManager.Instance.GetGameBehaviour();
        LevelHeadLeftController header = behaviour != null ? behaviour.GetLevelHeadLeftController() : null;
        // Without a header the point and experience calls are skipped, but the bill still closes.
        if (header != null)
        {
            header.PointChange(m_Coins);
            header.OnExpChanged(Singleton<Globals>.Instance.V.expServed);
        }
        Finish();
        // 在本帧之后移出列表, 以免打断正在遍历账单的调用者
        LevelManager.Instance.StartCoroutine(RemoveLater());
    }

    /// 放弃账单(重开/结算时), 由调用者清空账单列表
    public void AbortBill()
    {
        if (!m_IsClosed)
        {
            Finish();
        }
    }

    void Finish()
    {
        m_IsClosed = true;
        if (m_PayFrame != null)
        {
            m_PayFrame.Close();
            m_PayFrame = null;
        }
        if (m_DineArea != null)
        {
            m_DineArea.Leave();
            // Cleared so the table is left only once.
            m_DineArea = null;
        }
    }

    IEnumerator RemoveLater()
    {
        yield return null;
        // The level may be gone by the next frame.
        if (LevelManager.Instance != null)
        {
            LevelManager.Instance.RemoveCustomerBill(this);
        }
    }
}
