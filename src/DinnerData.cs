/*
 * Serializable record with no behaviour; ses starts as an empty list.
 */
using System;
using System.Collections.Generic;

/// 餐桌: p是顾客的座位, ses是服务员上菜时可站的格子
[Serializable]
public class DinnerData
{
    public Tile2 p;
    public List<Tile2> ses = new List<Tile2>();
}
