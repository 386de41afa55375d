/*
 * Lets the priority queue keep track of each item's heap slot.
 */
namespace NewAStar
{
    /// 放入PriorityQueue的对象, Index为其在堆中的位置
    public interface IIndexedObject
    {
        int Index { get; set; }
    }
}
