/*
 * Serializable record pairing an icon string with a part id.
 */
using System;
using UnityEngine;

[Serializable]
public class FoodIcon
{
    public string icon;
    public int partId;
}
