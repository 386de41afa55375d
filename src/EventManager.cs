/*
 * Routes each message to the handlers subscribed for exactly its compile-time type T, so a handler
 * for a base type is not reached. Subscribe adds a handler once per type, and Notify calls
 * handlers in subscription order. Handlers that are destroyed Unity objects are dropped as Notify
 * meets them. NotifyInMainThread posts to the context captured when the manager was built.
 */
using System;
using System.Collections.Generic;
using System.Threading;

public class EventManager : Singleton<EventManager>
{
    private Dictionary<Type, List<object>> m_Handlers = new Dictionary<Type, List<object>>();
    /// <summary>
    /// Captured when the singleton is built; on a thread with no context this is null, and
    /// NotifyInMainThread then notifies directly.
    /// </summary>
    private SynchronizationContext m_MainContext = SynchronizationContext.Current;

    public T Trigger<T>() where T : Subject<T>, new()
    {
        return new T();
    }

    public void Subscribe<T>(IEventHandler<T> handler)
    {
        List<object> handlers;
        if (!m_Handlers.TryGetValue(typeof(T), out handlers))
        {
            handlers = new List<object>();
            m_Handlers.Add(typeof(T), handlers);
        }
        if (!handlers.Contains(handler))
        {
            handlers.Add(handler);
        }
    }

    public void Unsubscribe<T>(IEventHandler<T> handler)
    {
        List<object> handlers;
        if (m_Handlers.TryGetValue(typeof(T), out handlers))
        {
            handlers.Remove(handler);
        }
    }

    public void Notify<T>(T message)
    {
        List<object> handlers;
        if (!m_Handlers.TryGetValue(typeof(T), out handlers))
        {
            return;
        }
        // A handler may subscribe or unsubscribe while it is notified.
        foreach (object handler in handlers.ToArray())
        {
            UnityEngine.Object unityObject = handler as UnityEngine.Object;
            // Unity's == reports a destroyed object as null even though the reference is not null,
            // so this drops handlers whose Unity object was destroyed.
            if (!ReferenceEquals(unityObject, null) && unityObject == null)
            {
                handlers.Remove(handler);
                continue;
            }
            // Skips a handler that an earlier handler unsubscribed during this same pass.
            if (handlers.Contains(handler))
            {
                ((IEventHandler<T>)handler).OnNotify(message);
            }
        }
    }

    // From another thread the message is posted to the thread that made the manager.
    public void NotifyInMainThread<T>(T message)
    {
        if (m_MainContext == null || m_MainContext == SynchronizationContext.Current)
        {
            Notify(message);
        }
        else
        {
            m_MainContext.Post(state => Notify(message), null);
        }
    }
}
