/*
 * Keeps freed objects of each type for reuse. Get returns the single pool of a type; AllocTyped
 * hands out a freed object when one is kept, and a new one otherwise. A reused object keeps the
 * values it had when freed, so callers set what they send.
 */
using System.Collections.Generic;

namespace Drarevex
{
    public static class ObjectPool
    {
        public class Pool<T> where T : class, new()
        {
            private Stack<T> m_Free = new Stack<T>();

            public T AllocTyped()
            {
                return m_Free.Count > 0 ? m_Free.Pop() : new T();
            }

            public void Free(T obj)
            {
                if (null != obj)
                    m_Free.Push(obj);
            }
        }

        private static class PoolOf<T> where T : class, new()
        {
            public static readonly Pool<T> instance = new Pool<T>();
        }

        public static Pool<T> Get<T>() where T : class, new()
        {
            return PoolOf<T>.instance;
        }
    }
}
