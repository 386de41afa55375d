// The state of a map tile, saved as a number in the map data; customers and waiters cannot walk on Blocked tiles.
public enum TileState
{
    Normal = 0,
    Blocked = 1,
}
