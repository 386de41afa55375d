/*
 * Fields only, with no logic; a new instance starts with every field false or zero.
 */
using UnityEngine;

public class AdsStruct
{
	public bool IsCanShow;
	public int LimitPerDay;
	public int Interval;
	public int Bonus;
	public int LevelLimit;
	public bool IsReady;
	public bool IsShow;
	public int DeletaTime;
}
