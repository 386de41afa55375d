/*
 * Destroys its own game object m_Duration seconds after MarkAutoDestroy starts a delay coroutine,
 * two seconds by default.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoDestroyController : UITopWindow
{
    public float m_Duration = 2.0f;

    public virtual void MarkAutoDestroy()
    {
        StartCoroutine(DelayDestroy());
    }

    System.Collections.IEnumerator DelayDestroy()
    {
        yield return new WaitForSeconds (m_Duration);
        Destroy(gameObject);
    }
}
