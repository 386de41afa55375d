using System;
using System.Collections.Generic;
using UnityEngine;

/// 关卡地图数据(json), 由地图编辑器保存
[Serializable]
public class MapData
{
    public int tileWidth;
    public int tileHeight;
    public int mapWidth;
    public int mapHeight;
    public string bg;
    public Vector2 bgPos;
    public Tile2 prepare;
    public List<TileData> tiles = new List<TileData>();
    public List<AreaData> areas = new List<AreaData>();
    public List<DinnerData> dinners = new List<DinnerData>();
    public List<InOutData> inouts = new List<InOutData>();

    public MapData()
    {
    }

    public MapData(int tileWidth, int tileHeight, int mapWidth, int mapHeight)
    {
        this.tileWidth = tileWidth;
        this.tileHeight = tileHeight;
        Resize(new Tile2(mapWidth, mapHeight));
    }

    public static MapData Create(string json)
    {
        MapData data = new MapData();
        data.Load(json);
        return data;
    }

    public void Load(string json)
    {
        MapData data = JsonUtility.FromJson<MapData>(json);
        tileWidth = data.tileWidth;
        tileHeight = data.tileHeight;
        mapWidth = data.mapWidth;
        mapHeight = data.mapHeight;
        bg = data.bg;
        bgPos = data.bgPos;
        prepare = data.prepare;
        tiles = data.tiles ?? new List<TileData>();
        areas = data.areas ?? new List<AreaData>();
        dinners = data.dinners ?? new List<DinnerData>();
        inouts = data.inouts ?? new List<InOutData>();
        if (tiles.Count != mapWidth * mapHeight)
        {
            Resize(new Tile2(mapWidth, mapHeight));
        }
    }

    public string Save(bool prettyPrint)
    {
        return JsonUtility.ToJson(this, prettyPrint);
    }

    /// 格子按列存放: 下标 = x * mapHeight + y
    public TileData GetTile(int x, int y)
    {
        return tiles[x * mapHeight + y];
    }

    public void Resize(Tile2 size)
    {
        List<TileData> newTiles = new List<TileData>(size.x * size.y);
        bool keepOld = tiles.Count == mapWidth * mapHeight;
        for (int x = 0; x < size.x; ++x)
        {
            for (int y = 0; y < size.y; ++y)
            {
                if (keepOld && x < mapWidth && y < mapHeight)
                {
                    newTiles.Add(GetTile(x, y));
                }
                else
                {
                    newTiles.Add(new TileData() { width = tileWidth, height = tileHeight, tile = new Tile2(x, y) });
                }
            }
        }
        tiles = newTiles;
        mapWidth = size.x;
        mapHeight = size.y;
    }
}
