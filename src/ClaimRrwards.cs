/*
 * A serializable record pairing an id with a boolean status.
 */
using UnityEngine;

[System.Serializable]
public class ClaimRrwards {
    public string id;
    public bool status;
}
