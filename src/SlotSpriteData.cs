/*
 * Serializable pair of a slot name and a sprite name, used in hair-style rows.
 */
using System;

[System.Serializable]
public class SlotSpriteData
{
	public string slot;
	public string sprite;
}
