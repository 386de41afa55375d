/*
 * Reparents an object, or unparents it when parent is null, keeping its local position, rotation
 * and scale.
 */
using UnityEngine;

public static class GameObject_Hierarchy
{
    public static void ChangeParent(GameObject child, GameObject parent)
    {
        child.transform.SetParent(parent != null ? parent.transform : null, false);
    }
}
