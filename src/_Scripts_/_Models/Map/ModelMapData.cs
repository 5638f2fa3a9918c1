/*
 * Serializable map layout: a map name and, for each named tile, placements holding a position, a
 * scale and an Euler rotation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MapData
{
    public string nameMap;

    public List<TileData> tiles = new List<TileData>();
}

[System.Serializable]
public class TileData
{
    public string name;
    public List<PostionTile> posObject = new List<PostionTile>();
}

[System.Serializable]
public class PostionTile
{
    public Vector3 position;
    public Vector3 scale;
    public Vector3 rotation;
}
