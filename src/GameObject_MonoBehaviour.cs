/*
 * Returns the object's existing component of type T and adds one only when none is found, so
 * repeated calls don't add duplicates.
 */
using UnityEngine;

public static class GameObject_MonoBehaviour
{
    public static T GetOrCreateComponent<T>(GameObject gameObject) where T : Component
    {
        T component = gameObject.GetComponent<T>();
        if (component == null)
        {
            component = gameObject.AddComponent<T>();
        }
        return component;
    }
}
