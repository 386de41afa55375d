/*
 * Clears a parent's hierarchy: each child is queued for Destroy, which takes effect at frame end,
 * so DetachChildren removes the children now.
 */
using UnityEngine;

public static class GameObjectVisitor
{
    public static void RemoveAllChildren(GameObject parent)
    {
        foreach (Transform child in parent.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        parent.transform.DetachChildren();
    }
}
