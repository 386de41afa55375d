/*
 * Keeps one shared instance of each customer state type, created on first request and cached by
 * Type, so every customer points at the same state objects and identity comparisons such as
 * IsLeaved work. Because instances are shared, a state must keep per-customer data on the Customer
 * it is given, not on itself. Each property returns the cached instance of one concrete state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BizConst;

public partial class Customer
{
    /// <summary>
    /// Customer状态切换类型
    /// 
    /// Leaved->Bored->Camping" +"->CheckedOut  Disappear
    ///   ^                |
    ///   |                V
    /// Ordered         <-Eating
    ///   ^
    ///   |
    /// Sitted
    /// 
    /// Leaved状态： 
    /// 1. OnEnter中开始出门口动画；
    /// 2. 调用MarkAutoDestory, 进力离开状态；
    /// </summary>
    protected class CustomerBarStateFactory : Singleton<CustomerBarStateFactory>
    {
        protected Dictionary<Type, CustomerBarState> m_States;

        public CustomerBarStateFactory()
        {
            m_States = new Dictionary<Type, CustomerBarState>();
        }

        /// <summary>
        /// On the first call for a type, the state is built with new() and stored; later calls
        /// return the stored object.
        /// </summary>
        protected T GetState<T>() where T : CustomerBarState, new()
        {
            Type stateType = typeof(T);
            if (!m_States.ContainsKey(stateType))
            {
                m_States[stateType] = new T();
            }
            return (T)m_States[stateType];
        }

        public CustomerLeaveBarState Leaved{
            get { return GetState<CustomerLeaveBarState>(); }
        }
        public CustomerBoredBarState Bored{
            get { return GetState<CustomerBoredBarState>(); }
        }
        public CustomerCampingBarState Camping{
            get { return GetState<CustomerCampingBarState>(); }
        }
        public CustomerOrderedBarState Ordered{
            get { return GetState<CustomerOrderedBarState>(); }
        }
        public CustomerEatingBarState Eating{
            get { return GetState<CustomerEatingBarState>(); }
        }
        public CustomerCheckoutBarState CheckedOut{
            get { return GetState<CustomerCheckoutBarState>(); }
        }
        public CustomerCheckoutingBarState Checkingout
        {
            get { return GetState<CustomerCheckoutingBarState>(); }
        }
    }
}
