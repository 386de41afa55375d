/*
 * A waiter task that succeeds as soon as it starts and is served at the map's prepare tile.
 */
using System.Collections.Generic;
using Fenvitec;

public class ResetTask : BasicTask
{
    private bool isVictory;

    public ResetTask(Waiter executor) : base(executor)
    {
    }

    public override TaskResult Start()
    {
        return TaskResult.SUCCESS;
    }

    public override List<Tile2> GetServiceTiles()
    {
        List<Tile2> selfTiles = new List<Tile2>();
        selfTiles.Add(LevelManager.Instance.GetMap().data.prepare);
        return selfTiles;
    }
}
