/*
 * Tile holds two shorts, Type and Id, and Layer holds a grid of them sized from its LevelMap and
 * indexed [x, z]. When LevelManager parses a layer, it stores the file's sub type as Id and main
 * type as Type; the parameterless constructor gives Id -1 and Type 0.
 */
using System;
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
    public class Tile
    {
        public short Type;
        public short Id;

        public Tile()
        {
            Id = -1;
            Type = 0;
        }

        public Tile(short sId, short sType )
        {
            Id = sId;
            Type = sType;
        }
    }


    public class Layer
    {
        public Tile[,] Tiles;
        public string Name;
        public bool IsVisible;
        public int ZOrder;

        public Layer(LevelMap sMap)
        {
            Map = sMap;
            Tiles = new Tile[Map.GridWidth, Map.GridHeight];
        }

        public LevelMap Map;



       
    }

   
}
