/*
 * Builds the tutorial customer's behaviour tree as one switch node that reads the customer's
 * current state and runs the subtree registered for that state. Each subtree ends by calling
 * ChangeState, so the customer walks EnterRoom, AtBar, Leave, OutRoom in that order. The nodes
 * that change state return BREAK, which ends the running subtree so the switch can choose the new
 * one. Shared pieces (the leave steps, the checkout choice, the patience check) are built once and
 * inserted through Clone() at every place they are used.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

#region 新手引导玩家AI

// 新手引导玩家AI
public class AICustomerGuide : AICustomer
{
    /// <summary>
    /// Only assigns m_NodeAI; until this runs the customer has no tree to execute.
    /// </summary>
    public override void Build()
    {
        //离开
        var node_out_leave = BTreeSequenceNode.Create("LeaveRoom",
            BTreeActionNode.Create("StandUp", AICustomerAction.StandupAction),
            BTreeActionNode.Create("StandUpEnd", AICustomerAction.StandupEndedAction),
            BTreeActionNode.Create("SetState", (input, dt) =>
            {
                AICustomer customer = (AICustomer)input;
                customer.ChangeState(CustomerState.Leave);
                // BREAK stops the enclosing sequence here, so the switch re-selects on the newly
                // set Leave state instead of continuing the old subtree.
                return BTreeResult.BREAK;
            }));

        var node_cancelOrder = BTreeActionNode.Create("CancelOrder", AICustomerAction.CancelOrder);
        var delay_node3 = BTreeDelayNode.Create("DelayTime", 1.0f);
        // Cancel path: cancel the order, pause one second, then stand up and set the Leave state.
        var sequence_node_cancelOrder = BTreeSequenceNode.Create("Leave", node_cancelOrder, delay_node3, node_out_leave.Clone());


        // Chooses between paying and cancelling based on NeedCheckout: paying waits 0.5 s, asks to
        // check out, waits 1 s and leaves; the other branch is the cancel sequence.
        var condition_node = BTreeConditionNode.Create("TrySettleAccounts",
            BTreeActionNode.Create("NeedCheckout", AICustomerAction.NeedCheckout),
            BTreeSequenceNode.Create("SettleAccounts",
                BTreeDelayNode.Create("DelayTime", 0.5f),
                BTreeActionNode.Create("ReadyCheckout", AICustomerAction.AskToCheckout),
                BTreeDelayNode.Create("DelayTime", 1.0f),
                node_out_leave.Clone()),
                sequence_node_cancelOrder
            );

        // Patience ticks down through DecPatience; the cancel-or-pay choice is attached as its
        // third branch, with no second branch.
        var patience_node = BTreeConditionNode.Create("DecPatienceRoot", BTreeActionNode.Create("DecPatience", AICustomerAction.DecPatience), null, condition_node.Clone());

        // One subtree per CustomerState; a state without an entry has nothing for the switch to
        // run.
        Dictionary<CustomerState, BTreeBaseNode> list = new Dictionary<CustomerState, BTreeBaseNode>();
        //进入
        list[CustomerState.EnterRoom] = BTreeSequenceNode.Create("EnterRoom",
                BTreeActionNode.Create("Appear", (input, dt) =>
                {
                    AICustomer robots = (AICustomer)input;

                    // The dine area is taken from number, handed to the customer, and its data.p
                    // tile becomes the spawn position.
                    robots.number.dineArea.Order();
                    robots.customer.dineArea = robots.number.dineArea;
                    var tilePosition = robots.customer.dineArea.data.p;
                    robots.customer.OnBorn(tilePosition);
                        return BTreeResult.SUCCESS;
                })
                , BTreeActionNode.Create("WaitAppear", AICustomerAction.WaitBorn)
                , BTreeActionNode.Create("ChangeStateToBar", (input, dt) =>
                {
                    AICustomer robots = (AICustomer)input;
                    // Clears bUsing once the customer has appeared, releasing number for reuse.
                    if (robots.number != null)
                        robots.number.bUsing = false;

                    // Sitting is skipped when the customer has no dine area, but the state still
                    // advances to AtBar.
                    if (robots.customer.dineArea != null)
                    {
                        robots.customer.dineArea.Sit();
                        robots.customer.Sit();
                    }
                    robots.ChangeState(CustomerState.AtBar);
                    return BTreeResult.SUCCESS;
                })
        );
        //座位上
        list[CustomerState.AtBar] = BTreeSequenceNode.Create("AtBar"
                ,
                    BTreeSequenceNode.Create("Think",
                        BTreeActionNode.Create("ThinkBegin", AICustomerAction.OnThinkBegan),
                        BTreeActionNode.Create("Thinking", AICustomerAction.OnThinking),
                        BTreeActionNode.Create("ThinkEnd", AICustomerAction.OnThinkEnded)
                    ),
                    BTreeActionNode.Create("Order", AICustomerAction.OnOrder),
                    BTreeWhileNode.Create("WaitService",
                        BTreeActionNode.Create("IfNotOrdered", AICustomerAction.CheckOrder),
                        patience_node.Clone(), BTreeResult.FAILURE),
                    BTreeWhileNode.Create("WaitEating",
                        BTreeActionNode.Create("IfEating", AICustomerAction.IsEating), null, BTreeResult.SUCCESS),
                    condition_node.Clone());
        //离开
        list[CustomerState.Leave] = BTreeSequenceNode.Create("Leave",
                    BTreeActionNode.Create("LeaveRoomBegan", (input, dt) =>
                    {
                        AICustomer robots = (AICustomer)input;
                        // onLeaveBegan is optional; the leave sequence continues whether or not it
                        // is set.
                        if (robots.onLeaveBegan != null)
                            robots.onLeaveBegan();

                        return BTreeResult.SUCCESS;
                    })
                    , BTreeActionNode.Create("Disappear", AICustomerAction.Disappear)
                    , BTreeActionNode.Create("WaitDisappear", AICustomerAction.DisappearEnded)
                    , BTreeActionNode.Create("SetState", (input, dt) =>
                    {
                        AICustomer robots = (AICustomer)input;

                        robots.ChangeState(CustomerState.OutRoom);

                        return BTreeResult.BREAK;
                    })

                );
        list[CustomerState.OutRoom] = BTreeActionNode.Create("OutRoom", (input, dt) =>
        {
            AICustomer robots = (AICustomer)input;

            // The customer object finishes its own leave handling before the owner's onLeaveEnded
            // callback is invoked.
            robots.customer.OnLeaveEnded();

            if (robots.onLeaveEnded != null)
                robots.onLeaveEnded();

            return BTreeResult.SUCCESS;
        });

        // The selector is evaluated on each run, so a ChangeState call made inside a subtree takes
        // effect on the next pass.
        m_NodeAI = BTreeSwitchNode<CustomerState>.Create("GuideCustomerAI", (input, dt) =>
        {
            AICustomer customer = (AICustomer)input;

            return customer.state;
        }, list);
    }

}

#endregion
