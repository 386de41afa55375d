/*
 * Builds a behavior tree that drives a takeout customer, with one subtree per customer state and a
 * switch node that runs the subtree for the current state. The enter subtree walks the customer to
 * the bar and sets the state to AtBar. The AtBar subtree thinks, orders, waits for service while
 * patience drains, waits while eating, then pays or cancels and stands up. The Leave and OutRoom
 * subtrees make the customer disappear and raise the leave callbacks. Subtrees move control on by
 * calling ChangeState.
 */
using System.Collections.Generic;
using UnityEngine;

public class AICustomerTakeout : AICustomer
{
    /// <summary>
    /// Assigns m_NodeAI. The shared sequences must be built before the lists that clone them.
    /// </summary>
    public override void Build()
    {
        // Built first because three later trees clone it. It ends by setting state Leave and
        // returning BREAK rather than SUCCESS.
        List<BTreeBaseNode> list = new List<BTreeBaseNode>
        {
            BTreeActionNode.Create("StandUp", AICustomerAction.StandupAction),
            BTreeActionNode.Create("StandUpEnd", AICustomerAction.StandupEndedAction),
            BTreeActionNode.Create("SetState", (input, dt) =>
            {
                Debug.Log("BTree: LeaveRoom SetState called.");
                AICustomer customerAI = (AICustomer)input;
                customerAI.ChangeState(CustomerState.Leave);
                return BTreeResult.BREAK;
            })
        };
        BTreeSequenceNode bTreeSequenceNode = BTreeSequenceNode.Create("LeaveRoom", list);

        // This is the paying path: after a 0.5 s delay the customer asks to check out, then runs
        // its own copy of the stand-up steps.
        list = new List<BTreeBaseNode>
        {
            BTreeDelayNode.Create("DelayTime", 0.5f),
            BTreeActionNode.Create("ReadyCheckout", AICustomerAction.AskToCheckout),
            bTreeSequenceNode.Clone()
        };
        BTreeSequenceNode item2 = BTreeSequenceNode.Create("SettleAccounts", list);

        List<BTreeBaseNode> list2 = new List<BTreeBaseNode>
        {
            BTreeActionNode.Create("CancelOrder", AICustomerAction.CancelOrder),
            bTreeSequenceNode.Clone()
        };
        // When NeedCheckout holds, SettleAccounts runs. Otherwise the order is cancelled and the
        // customer still stands up and leaves.
        BTreeConditionNode bTreeConditionNode = BTreeConditionNode.Create("TrySettleAccounts", BTreeActionNode.Create("NeedCheckout", AICustomerAction.NeedCheckout), item2, BTreeSequenceNode.Create("Leave", list2));

        List<BTreeBaseNode> list4 = new List<BTreeBaseNode>
        {
            BTreeActionNode.Create("PatientOut", (input, dt) =>
            {
                AICustomer customerAI = (AICustomer)input;
                // Runs only after DecPatience has failed. The customer then goes through the same
                // pay-or-cancel choice as a customer who has eaten.
                customerAI.customer.OnDecPatienceOut();
                return BTreeResult.SUCCESS;
            }),
            bTreeConditionNode.Clone()
        };
        BTreeSequenceNode patientOutNode = BTreeSequenceNode.Create("PatientOutNode", list4);
        // The true branch is null, so while patience still decreases nothing more happens that
        // tick. Only a failing DecPatience leads to PatientOutNode.
        BTreeConditionNode decPatienceRoot = BTreeConditionNode.Create("DecPatienceRoot", BTreeActionNode.Create("DecPatience", AICustomerAction.DecPatience), null, patientOutNode.Clone());

        list = new List<BTreeBaseNode>
        {
            BTreeActionNode.Create("WalkToBar", AICustomerAction.WalkToBar),
            BTreeActionNode.Create("Walking", AICustomerAction.WalkToAim),
            BTreeActionNode.Create("ArrivedBar", AICustomerAction.ArrivedBar),
            BTreeActionNode.Create("ChangeStateToBar", (input, dt) =>
            {
                AICustomer customerAI = (AICustomer)input;
                customerAI.ChangeState(CustomerState.AtBar);
                return BTreeResult.SUCCESS;
            })
        };
        BTreeSequenceNode walkToBar = BTreeSequenceNode.Create("WalkToBar", list);

        // Keys are the states the switch reads from customerAI.state. A state with no entry here
        // has no subtree to run.
        Dictionary<CustomerState, BTreeBaseNode> dictionary = new Dictionary<CustomerState, BTreeBaseNode>();

        list = new List<BTreeBaseNode>
        {
            BTreeActionNode.Create("Born", AICustomerAction.OnBorn),
            BTreeActionNode.Create("WaitBorn", AICustomerAction.WaitBorn),
            walkToBar.Clone()
        };
        // Each parent gets a Clone of shared subtrees rather than the same instance, so the same
        // steps can sit under several parents.
        dictionary[CustomerState.EnterRoom] = BTreeSequenceNode.Create("EnterRoom", list);

        // Order matters: the customer must think and order before WaitService loops on CheckOrder,
        // and WaitEating must end before checkout. For example, a served customer who has eaten
        // and NeedCheckout passes waits 0.5 s, asks to check out, stands up and moves to Leave.
        list = new List<BTreeBaseNode>
        {
            BTreeSequenceNode.Create("Think", new List<BTreeBaseNode>
            {
                BTreeActionNode.Create("ThinkBegin", AICustomerAction.OnThinkBegan),
                BTreeActionNode.Create("Thinking", AICustomerAction.OnThinking),
                BTreeActionNode.Create("ThinkEnd", AICustomerAction.OnThinkEnded)
            }),
            BTreeActionNode.Create("Order", AICustomerAction.OnOrder),
            BTreeWhileNode.Create("WaitService", BTreeActionNode.Create("IfNotOrdered", AICustomerAction.CheckOrder), decPatienceRoot.Clone(), BTreeResult.FAILURE),
            BTreeWhileNode.Create("WaitEating", BTreeActionNode.Create("IfEating", AICustomerAction.IsEating), null, BTreeResult.SUCCESS),
            bTreeConditionNode.Clone()
        };
        dictionary[CustomerState.AtBar] = BTreeSequenceNode.Create("AtBar", list);

        list = new List<BTreeBaseNode>
        {
            BTreeActionNode.Create("LeaveRoomBegan", (input, dt) =>
            {
                AICustomer customerAI = (AICustomer)input;
                // onLeaveBegan is optional, so it is checked for null before it is invoked.
                if (customerAI.onLeaveBegan != null)
                {
                    customerAI.onLeaveBegan.Invoke();
                }
                return BTreeResult.SUCCESS;
            }),
            BTreeActionNode.Create("Disappear", AICustomerAction.Disappear),
            BTreeActionNode.Create("WaitDisappear", AICustomerAction.DisappearEnded),
            BTreeActionNode.Create("SetState", (input, dt) =>
            {
                AICustomer customerAI = (AICustomer)input;
                customerAI.ChangeState(CustomerState.OutRoom);
                // Setting OutRoom hands control to the OutRoom entry on a later switch evaluation.
                return BTreeResult.BREAK;
            })
        };
        dictionary[CustomerState.Leave] = BTreeSequenceNode.Create("Leave", list);

        dictionary[CustomerState.OutRoom] = BTreeActionNode.Create("OutRoom", (input, dt) =>
        {
            AICustomer customerAI = (AICustomer)input;
            // The customer's OnLeaveEnded runs before the optional onLeaveEnded callback.
            customerAI.customer.OnLeaveEnded();
            if (customerAI.onLeaveEnded != null)
            {
                customerAI.onLeaveEnded.Invoke();
            }
            return BTreeResult.SUCCESS;
        });

        // The selector casts input to AICustomer, so the tree must be run with an AICustomer as
        // input.
        m_NodeAI = BTreeSwitchNode<CustomerState>.Create("TackoutCustomerAI", (input, dt) =>
        {
            AICustomer customerAI = (AICustomer)input;
            return customerAI.state;
        }, dictionary);
    }
}
