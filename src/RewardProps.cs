/*
 * Reward item id with a random amount drawn from min to max.
 */
using System;
using UnityEngine;

[Serializable]
public class RewardProps
{
    public int id;
    public int min;
    public int max;

    public int RandomValue
    {
        get
        {
            // Unity's int Range excludes its upper bound, so adding 1 makes max reachable.
            return UnityEngine.Random.Range(min, max + 1);
        }
    }
}
