/*
 * Removes every node whose value matches, reading each node's successor before unlinking it so the
 * walk can go on.
 */
using System;
using System.Collections.Generic;

public static class LinkedListExtensions
{
    public static void RemoveAll<T>(LinkedList<T> list, Func<T, bool> match)
    {
        LinkedListNode<T> node = list.First;
        while (node != null)
        {
            LinkedListNode<T> next = node.Next;
            if (match(node.Value))
            {
                list.Remove(node);
            }
            node = next;
        }
    }
}
