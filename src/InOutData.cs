/*
 * The class is marked Serializable so both Tile2 fields are stored with the object that holds it.
 */
using System;

/// 顾客的入口(i)和出口(o)
[Serializable]
public class InOutData
{
    public Tile2 i;
    public Tile2 o;
}
