using UnityEngine;

public static class TransformExtension
{
    public static void Reset(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    // Keeps the object flat on its parent's plane after a world position was set.
    public static void ResetPositionZ(this Transform transform)
    {
        Vector3 position = transform.localPosition;
        position.z = 0;
        transform.localPosition = position;
    }
}
