using System.Collections.Generic;

// A List used as a stack (Push, Pop, StackPeek at the end) or as a queue (Push, Dequeue, QueuePeek at the front).
public static class ListExtension
{
    public static void Push<T>(this List<T> list, T item)
    {
        list.Add(item);
    }

    public static T Pop<T>(this List<T> list)
    {
        T item = list[list.Count - 1];
        list.RemoveAt(list.Count - 1);
        return item;
    }

    public static T StackPeek<T>(this List<T> list)
    {
        return list[list.Count - 1];
    }

    public static T Dequeue<T>(this List<T> list)
    {
        T item = list[0];
        list.RemoveAt(0);
        return item;
    }

    public static T QueuePeek<T>(this List<T> list)
    {
        return list[0];
    }
}
