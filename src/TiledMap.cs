/*
 * Grid of square tiles over the XZ plane, stored as a flat int array, with bounds, tile size and
 * colors for drawing, plus runtime-only fields for path testing. ResetMapSize resizes the grid and
 * keeps the cells that overlap the old size. ReadAndShow builds a TiledMap from the running game's
 * tiled map and marks each cell from the path finder's grid.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TiledMap : MonoBehaviour
{
    public enum TileType
    {
        Empty,
        Block,
        Walkable,
    }

    public Vector3 MinPoint = new Vector3(0, 0, 0);
    public Vector3 MaxPoint = new Vector3(50, 0, 50);
    public float Height = 0;
    public float TileSize = 0.5f;
    public bool LineVisible = true;

    public Color BoundColor = new Color(0, 0, 1, 0.5f);
    public Color LineColor = new Color(1, 1, 1, 0.1f);
    public Color BlockColor = new Color(1, 0, 0, 0.5f);
    public Color CustomBlockColor = new Color(1, 0.9215686f, 0.01568628f, 0.5f);
    public Color CustomWalkColor = new Color(0, 1, 0, 0.5f);

 

    /// <summary>
    /// NonSerialized, so these are not saved with the scene; start and end default to -1 on every
    /// axis.
    /// </summary>
    [NonSerialized]
    public Vector3 StartPoint = -Vector3.one;
    [NonSerialized]
    public Vector3 EndPoint = -Vector3.one;
    [NonSerialized]
    public bool EditorMode;
    [NonSerialized]
    public KeyValuePair<double, double>[] AStarPath;

    public int TileCountX = 100;
    public int TileCountZ = 100;
    /// <summary>
    /// Indexed x * TileCountZ + z; with TileCountZ 100, cell (3,7) sits at index 307.
    /// </summary>
    public int[] Tiles;
    public int[] CustomTiles;


    Transform mTran;     
              

    /// <summary>
    /// Going from 100x100 to 120x80 keeps cells with x below 100 and z below 80, drops z from 80 to
    /// 99, and zero-fills x from 100 to 119.
    /// </summary>
    public void ResetMapSize(int xCount, int zCount)
    {
        int[] tiles = new int[xCount * zCount];
        for (int x = 0; x < xCount; x++)
        {
            for (int z = 0; z < zCount; z++)
            {
                if (x < TileCountX && z < TileCountZ)
                {
                    // The source uses the old stride TileCountZ and the target the new stride
                    // zCount, which is why the counts are updated only after the copy.
                    tiles[x * zCount + z] = Tiles[x * TileCountZ + z];
                }
                else
                {
                    tiles[x * zCount + z] = 0;
                }
            }
        }
        Tiles = tiles;
        TileCountX = xCount;
        TileCountZ = zCount;
    }

    public static void ReadAndShow()
    {
        Logic.ILogicGame game = Driver.singleton.mViewGame.Game;
        if (game == null || game.CurTiledMap == null || game.PathFinder == null)
        {
            return;
        }

        TiledMap map = new GameObject("TiledMap").AddComponent<TiledMap>();
        map.LineVisible = false;
        map.Height = (float)game.CurTiledMap.Height;
        map.TileCountX = game.CurTiledMap.TileCountX;
        map.TileCountZ = game.CurTiledMap.TileCountZ;
        map.TileSize = (float)game.CurTiledMap.TileSize;
        map.MinPoint = game.CurTiledMap.MinPoint.ToVector3();
        // MaxPoint is computed from the counts and the tile size rather than read from the game.
        map.MaxPoint = map.MinPoint + new Vector3(map.TileCountX * map.TileSize, 0, map.TileCountZ * map.TileSize);
        map.Tiles = new int[map.TileCountX * map.TileCountZ];
        Logic.PathNode[,] grids = game.PathFinder.MapGrids;
        for (int x = 0; x < map.TileCountX; x++)
        {
            for (int z = 0; z < map.TileCountZ; z++)
            {
                // A cell is 0, the value of TileType.Empty, only when its state is 0 and the
                // StatusNormal block tag is clear; any other cell is 1, the value of Block.
                map.Tiles[x * map.TileCountZ + z] = (grids[x, z].state == 0 && 0 == (grids[x, z].blockTags & Logic.PathBlockTag.StatusNormal)) ? 0 : 1;
            }
        }
    }
}
