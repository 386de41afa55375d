/*
 * Provides the base for characters drawn by a RoleRenderer. The position lives on the renderer's
 * transform, and every position change recomputes the sort order from the map. Without a renderer,
 * Position reads zero, writes are ignored, and touches return false. WalkStep moves along the path
 * from FindPath by interpolating between tile positions as walkingTime * Speed grows, and reports
 * when the last tile is reached.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Role
{
    public RoleRenderer renderer;
    public List<Tile2> path = new List<Tile2>();

    public Role ()
	{

	}

    /// <summary>
    /// Tiles per unit of time in WalkStep; at 0 the role stays on the first tile.
    /// </summary>
    public virtual float Speed
    {
        get
        {
            return 0;
        }
    }

    public virtual void Update(float dt)
    {
        
    }

    public Vector3 Position
    {
        get
        {
            return renderer ? renderer.transform.position : Vector3.zero;
        }
        set
        {
            if (renderer)
            {
                renderer.transform.position = value;
                SortedOrder = LevelManager.Instance.GetMap().GetOrderByPosition(value);
            }
        }
    }

    public virtual int SortedOrder
    {
        set
        {
            if (renderer != null)
            {
                renderer.SortedOrder = value;
            }
        }
    }

    public virtual void Pause()
    {
        if (renderer != null)
        {
            this.renderer.Pause();
        }
    }

    public virtual void Resume()
    {
        if (renderer != null)
        {
            this.renderer.Resume();
        }
    }

    public void InitPosition(Tile2 tile)
    {
        Vector3 pos = LevelManager.Instance.GetPostionByTile(tile);
        Position = pos;
    }

    public void WalkTo(Vector3 pos)
    {
        if (renderer)
        {
            Vector3 oldPos = Position;
            MapDirection dir = MapDirection.Left;
            // Vertical movement wins over horizontal, and an unchanged position keeps the default
            // Left.
            if (pos.y > oldPos.y)
            {
                dir = MapDirection.Up;
            }
            else if (pos.y < oldPos.y)
            {
                dir = MapDirection.Down;
            }
            else if (pos.x < oldPos.x)
            {
                dir = MapDirection.Left;
            }
            else if (pos.x > oldPos.x)
            {
                dir = MapDirection.Right;
            }

            renderer.Walk(dir);
            Position = pos;
        }
    }

    public float walkingTime = 0;
    /// <summary>
    /// For example, with 4 tiles, Speed 2 and an accumulated time of 1.25, steps is 2.5, which is
    /// halfway between tiles 2 and 3. Once steps exceeds 3, the role snaps to the last tile,
    /// walkingTime resets to 0 and the method returns true.
    /// </summary>
    public bool WalkStep(float dt)
    {
        bool hasWalkEnded = false;
        Map map = LevelManager.Instance.GetMap();
        if (path != null && path.Count > 0)
        {
            walkingTime += dt;
            float steps = walkingTime * Speed;
            // Strictly greater, so exactly reaching the last index still interpolates once before
            // the walk finishes.
            if (steps > path.Count - 1)
            {
                Tile2 lastTile = path[path.Count - 1];
                WalkTo(map.GetPostionByTile(lastTile));
                walkingTime = 0;
                hasWalkEnded = true;
            }
            else if(steps>=0)
            {
                Tile2 curTile = path[Mathf.FloorToInt(steps)];
                Tile2 nextTile = path[Mathf.CeilToInt(steps)];
                Vector3 curPos = map.GetPostionByTile(curTile);
                Vector3 nextPos = map.GetPostionByTile(nextTile);
                Vector3 pos = Vector3.Lerp(curPos, nextPos, steps - Mathf.Floor(steps));
                WalkTo(pos);
            }
            else
            {
                Debug.LogError("RoleWalkingState Error: steps = " + steps);
            }
        }
        return hasWalkEnded;
    }

    public bool FindPath(Tile2 endPoint)
    {
        path = new List<Tile2>();

        Tile2 start = LevelManager.Instance.GetTileByPosition(Position);
        // The search result replaces path, so a failed search leaves path null.
        path = Singleton<NewAStar.SpatialAStar>.Instance.Search(start, endPoint);
        if (path == null)
        {
            // Logs only when both coordinates differ.
            if (start.x != endPoint.x && start.y != endPoint.y)
            {
                Debug.LogErrorFormat("Error: can NOT reached.from[{0}] to [{1}]", start, endPoint);
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Keeps the reachable end point with the fewest path tiles; the first one found wins ties.
    /// Paths of 999 or more tiles are never chosen, and with none chosen path stays empty and the
    /// method returns false.
    /// </summary>
    public bool FindPath(List<Tile2> endPoints)
    {
        path = new List<Tile2>();

        int minSteps = 999;
        Tile2 start = LevelManager.Instance.GetTileByPosition(Position);
        Tile2 target = Tile2.zero;
        for(int i = 0;i < endPoints.Count;++i)
        {
            List<Tile2> subPath = Singleton<NewAStar.SpatialAStar>.Instance.Search(start, endPoints[i]);
            if (subPath == null)
            {
                continue;
            }
            else if(subPath.Count < minSteps)
            {
                target = endPoints[i];
                minSteps = subPath.Count;
                path = subPath;
            }
        }
        if (path == null || path.Count <= 0)
        {
            if (start.x != target.x && start.y != target.y)
            {
                Debug.LogErrorFormat("Error: can NOT reached.from[{0}] to [{1}]", start, target);
            }
            return false;
        }
        return true;
    }

    public virtual bool OnTouchBegan(Vector3 worldPosition)
    {
        return renderer ? renderer.OnTouchBegan(worldPosition) : false;
    }

    public virtual bool OnTouchEnded(Vector3 worldPosition)
    {
        return renderer ? renderer.OnTouchEnded(worldPosition) : false;
    }
}
