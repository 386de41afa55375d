/*
 * Passes each name received by AnimCallback to the Callback delegate, if one is set.
 */
using UnityEngine;
using System;

public class AnimNotifier : MonoBehaviour
{    
    public Action<string> Callback;

    public void AnimCallback(string animName)
    {
        if (Callback != null)
            Callback(animName);
    }
}
