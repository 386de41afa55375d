using System;
using System.Collections.Generic;
using UnityEngine;

// A cooking area of the map: id, the cooker id (cid, negative for none), its tile p, the pixel offset o of the
// cooker from that tile, and the tiles ses where a waiter stands to use it.
[Serializable]
public class AreaData
{
    public int id;
    public int cid = -1;
    public Tile2 p;
    public Vector2 o;
    public List<Tile2> ses = new List<Tile2>();
}
