using System;

// One cell of the map grid: its coordinates, its size in pixels and its state.
[Serializable]
public class TileData
{
    public int width;
    public int height;
    public Tile2 tile;
    public TileState state;
}
