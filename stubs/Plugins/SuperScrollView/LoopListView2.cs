// Stands in for SuperScrollView's LoopListView2 and LoopListViewItem2: a vertical list that asks the item-getter
// callback for each shown index and builds items from templates with Object.Instantiate, recycling them by prefab name.
// A template is found as a descendant of the list with that name.
// The shown window is the list's height over the first template's height (RectTransform.sizeDelta.y), plus one.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SuperScrollView
{
    public class LoopListViewItem2 : MonoBehaviour
    {
        public bool IsInitHandlerCalled { get; set; }
        public int ItemIndex { get; set; }
        public string ItemPrefabName { get; set; }
    }

    public class LoopListView2 : MonoBehaviour
    {
        [NonSerialized] Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex;
        [NonSerialized] int itemTotalCount, firstIndex;
        [NonSerialized] readonly List<LoopListViewItem2> shown = new List<LoopListViewItem2>();
        [NonSerialized] readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        [NonSerialized] readonly Dictionary<string, Stack<LoopListViewItem2>> pools = new Dictionary<string, Stack<LoopListViewItem2>>();

        public void InitListView(int itemTotalCount, Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex)
        {
            this.onGetItemByIndex = onGetItemByIndex;
            this.itemTotalCount = itemTotalCount;
            firstIndex = 0;
            Refresh();
        }

        public void SetListItemCount(int itemCount, bool resetPos = true)
        {
            itemTotalCount = itemCount;
            if (resetPos) firstIndex = 0;
            Refresh();
        }

        public void RefreshAllShownItem() { Refresh(); }

        /// <summary>
        /// The offset is ignored here, so the item lands at the top of the window, while
        /// SuperScrollView uses the offset to place it within the viewport.
        /// </summary>
        public void MovePanelToItemIndex(int itemIndex, float offset)
        {
            firstIndex = itemIndex;
            Refresh();
        }

        public LoopListViewItem2 GetShownItemByIndex(int index)
        {
            return shown.Find(i => i != null && i.ItemIndex == index);
        }

        public LoopListViewItem2 NewListViewItem(string itemPrefabName)
        {
            Stack<LoopListViewItem2> pool;
            LoopListViewItem2 item = null;
            if (pools.TryGetValue(itemPrefabName, out pool))
                while (item == null && pool.Count > 0) item = pool.Pop();
            if (item == null)
            {
                GameObject template = FindTemplate(itemPrefabName);
                if (template == null) { Debug.LogError("LoopListView2: no item prefab named " + itemPrefabName); return null; }
                GameObject go = Instantiate(template);
                go.transform.SetParent(Container, false);
                item = go.GetComponent<LoopListViewItem2>() ?? go.AddComponent<LoopListViewItem2>();
                item.ItemPrefabName = itemPrefabName;
            }
            item.gameObject.SetActive(true);
            return item;
        }

        Transform Container
        {
            get
            {
                var scroll = GetComponent<ScrollRect>();
                return scroll != null && scroll.content != null ? (Transform)scroll.content : transform;
            }
        }

        GameObject FindTemplate(string name)
        {
            GameObject t;
            if (templates.TryGetValue(name, out t) && t != null) return t;
            t = FindDescendant(transform, name);
            if (t != null) t.SetActive(false);
            templates[name] = t;
            return t;
        }

        static GameObject FindDescendant(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform c = parent.GetChild(i);
                if (c.name == name) return c.gameObject;
                GameObject found = FindDescendant(c, name);
                if (found != null) return found;
            }
            return null;
        }

        int ShownCapacity()
        {
            var view = transform as RectTransform;
            GameObject template = null;
            foreach (var t in templates.Values) if (t != null) { template = t; break; }
            var itemRect = template != null ? template.transform as RectTransform : null;
            if (view == null || itemRect == null || view.sizeDelta.y <= 0 || itemRect.sizeDelta.y <= 0) return int.MaxValue;
            return (int)Math.Ceiling(view.sizeDelta.y / itemRect.sizeDelta.y) + 1;
        }

        void Refresh()
        {
            foreach (var item in shown)
            {
                if (item == null) continue;
                item.gameObject.SetActive(false);
                Stack<LoopListViewItem2> pool;
                if (!pools.TryGetValue(item.ItemPrefabName, out pool)) pools[item.ItemPrefabName] = pool = new Stack<LoopListViewItem2>();
                pool.Push(item);
            }
            shown.Clear();
            if (onGetItemByIndex == null) return;
            int capacity = ShownCapacity();
            firstIndex = Math.Max(0, Math.Min(firstIndex, itemTotalCount - (capacity == int.MaxValue ? itemTotalCount : capacity)));
            for (int index = firstIndex; index < itemTotalCount && shown.Count < capacity; index++)
            {
                LoopListViewItem2 item = onGetItemByIndex(this, index);
                if (item == null) break;
                item.ItemIndex = index;
                item.transform.SetAsLastSibling();
                shown.Add(item);
                if (capacity == int.MaxValue) capacity = ShownCapacity();
            }
        }
    }
}
