using UnityEngine;

// One object per scene: known while it lives, null otherwise.
public class SingletonOnce<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T instance { get; private set; }

    public static T Instance
    {
        get { return instance; }
    }

    protected virtual void Awake()
    {
        instance = this as T;
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
