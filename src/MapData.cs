/*
 * Holds a level's map data as saved by the map editor, round-tripped through Unity's JsonUtility.
 * Load copies each field from a freshly parsed instance and replaces missing lists with empty
 * ones. It rebuilds the tile grid whenever the tile count does not equal mapWidth × mapHeight.
 * GetTile and Resize both index the single flat tile list column by column.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 关卡地图数据(json), 由地图编辑器保存。文件格式(JsonUtility, 坐标单位为世界坐标/像素):
// {"tileWidth":40, "tileHeight":40, "mapWidth":28, "mapHeight":16,   格子大小与格子数
//  "bg":"map1_bg", "bgPos":{"x":0,"y":0},                             背景图及其相对地图中心的偏移
//  "prepare":{"x":13,"y":9},                                          服务员待命的格子
//  "areas":[{"id":1, "cid":1, "p":{..}, "o":{..}, "ses":[{..}]}],    厨具区域: cooker表id(负数为空), 格子, 像素偏移, 服务员站的格子
//  "dinners":[{"p":{..}, "ses":[{..}]}],                              餐桌: 顾客的座位, 服务员上菜站的格子
//  "inouts":[{"i":{..}, "o":{..}}],                                   顾客的入口和出口
//  "tiles":[{"width":40, "height":40, "tile":{..}, "state":0}]}       可省略; 按列存放, state 1为不可通行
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

    /// <summary>
    /// Tiles start empty at size 0×0, so Resize creates every tile fresh at the requested size.
    /// </summary>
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
        // A null list becomes an empty one, so later code can count and loop without null checks.
        tiles = data.tiles ?? new List<TileData>();
        areas = data.areas ?? new List<AreaData>();
        dinners = data.dinners ?? new List<DinnerData>();
        inouts = data.inouts ?? new List<InOutData>();
        // E.g. a file with mapWidth 28, mapHeight 16 and no tiles has 0 ≠ 448, so all 448 tiles
        // are created.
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
        // E.g. with mapHeight 16, tile (2, 3) sits at index 2*16+3 = 35.
        return tiles[x * mapHeight + y];
    }

    public void Resize(Tile2 size)
    {
        List<TileData> newTiles = new List<TileData>(size.x * size.y);
        // Old tiles are reused only when the list matches the old size. GetTile still needs the
        // old mapHeight, so the size fields change only after the loop.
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
                    // New tiles take the current tile size and their own grid coordinates; all
                    // other fields keep their defaults.
                    newTiles.Add(new TileData() { width = tileWidth, height = tileHeight, tile = new Tile2(x, y) });
                }
            }
        }
        tiles = newTiles;
        mapWidth = size.x;
        mapHeight = size.y;
    }
}
