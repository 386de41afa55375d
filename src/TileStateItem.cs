// A tile whose state the map editor's brush has changed.
public class TileStateItem
{
    public Tile2 tile;
    public TileState state;
}
