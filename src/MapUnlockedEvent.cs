/// <summary>
/// Event carrying an unlocked map's id; Data sets it and returns the event for chaining.
/// </summary>
public class MapUnlockedEvent : Subject<MapUnlockedEvent>
{
    public int mapId;

    public MapUnlockedEvent Data(int mapId)
    {
        this.mapId = mapId;
        return this;
    }
}
