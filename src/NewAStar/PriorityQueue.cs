/*
 * A binary min-heap stored in a list and ordered by an IComparer, with the smallest element at
 * index 0. Each element keeps its own list slot in Index, and SwitchElements keeps that value in
 * step on every move. This lets Update restore heap order for an element whose priority changed
 * without searching for it.
 */
using System;
using System.Collections.Generic;

namespace NewAStar
{
    using System.Collections.Generic;

    /// <summary>
    /// T must expose a writable Index, which this class overwrites on every push, pop and swap.
    /// </summary>
    class PriorityQueue<T> where T : IIndexedObject
    {
        public PriorityQueue()
        {
            mComparer = Comparer<T>.Default;
        }

        protected IComparer<T> mComparer;
        protected List<T> InnerList = new List<T>();
        public PriorityQueue(IComparer<T> comparer)
        {
            mComparer = comparer;
        }
        public PriorityQueue(IComparer<T> comparer, int capacity)
        {
            mComparer = comparer;
            InnerList.Capacity = capacity;
        }

        /// <summary>
        /// Both Index values are rewritten after the swap so that each element's Index always
        /// equals its list position.
        /// </summary>
        protected void SwitchElements(int i, int j)
        {
            var h = InnerList[i];
            InnerList[i] = InnerList[j];
            InnerList[j] = h;

            InnerList[i].Index = i;
            InnerList[j].Index = j;
        }


        protected virtual int OnCompare(int i, int j)
        {
            return mComparer.Compare(InnerList[i], InnerList[j]);
        }

        /// <summary>
        /// Adds at the end, then sifts up while the new item is smaller than its parent at (p-1)/2.
        /// For example, slot 5 compares with slot 2, then slot 2 with slot 0. Returns the slot
        /// where the item settled.
        /// </summary>
        public int Push(T item)
        {
            int p = InnerList.Count;
            item.Index = InnerList.Count;
            InnerList.Add(item);
            while (p != 0)
            {
                int p2 = (p - 1) / 2;
                if (OnCompare(p, p2) < 0)
                {
                    SwitchElements(p, p2);
                    p = p2;
                }
                else break;
            }

            return p;
        }

        /// <summary>
        /// Count must be above zero, because on an empty list InnerList[0] throws. The popped
        /// item's Index is set to -1 after the root is reset, so with a single element that item
        /// ends at -1 and not 0.
        /// </summary>
        public T Pop()
        {
            T ret = InnerList[0];
            int p = 0;
            InnerList[0] = InnerList[InnerList.Count - 1];
            InnerList[0].Index = 0;
            InnerList.RemoveAt(InnerList.Count - 1);
            ret.Index = -1;

            while (true)
            {
                int pn = p;
                int p1 = 2 * p + 1;
                int p2 = 2 * p + 2;
                // The second test compares the already chosen p against p2, so p ends at the
                // smallest of parent and both children. With parent 7 and children 3 and 5, p
                // moves to the child holding 3.
                if (InnerList.Count > p1 && OnCompare(p, p1) > 0) p = p1;
                if (InnerList.Count > p2 && OnCompare(p, p2) > 0) p = p2;

                if (p == pn) break;
                SwitchElements(p, pn);
            }
            return ret;
        }

        /// <summary>
        /// Restores order after the caller changes an item's priority: first sift up toward the
        /// root, then sift down. The item must still be in the queue with a correct Index.
        /// </summary>
        public void Update(T item)
        {
            int c = InnerList.Count;
            while (item.Index > 0 && OnCompare((item.Index - 1) / 2, item.Index) > 0)
                SwitchElements((item.Index - 1) / 2, item.Index);
            while (true)
            {
                int pn = item.Index;
                int p = pn;
                int p1 = 2 * pn + 1;
                int p2 = 2 * pn + 2;
                if (c > p1 && OnCompare(p, p1) > 0) p = p1;
                if (c > p2 && OnCompare(p, p2) > 0) p = p2;

                if (p == pn) break;
                SwitchElements(p, pn);
            }
        }

        public T Peek()
        {
            // An empty queue returns default(T) rather than throwing, unlike Pop.
            if (InnerList.Count > 0)
                return InnerList[0];
            return default(T);
        }


        public void Clear()
        {
            // Removed items keep their old Index values.
            InnerList.Clear();
        }

        public int Count
        {
            get
            {
                return InnerList.Count;
            }
        }
    }
}
