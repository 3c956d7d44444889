/*
 * Holds a level's tile layers and grid geometry, and converts between screen pixels, world space
 * and grid cells. LevelManager builds it with a cell size and grid dimensions, adds the layers,
 * then calls SetPaths. SetPaths scans every tile to collect road cells plus the spawn and base
 * cells, and builds the enemy Route from them. World space is centred on the grid: Normalizator is
 * half the grid's world extent, so cell (0,0) sits at the negative x/z corner.
 */
using System;
using System.Collections.Generic;


namespace Fenledex.DefendersOfTheForest






{
    using UnityEngine;
    public class LevelMap
    {
        
        System.Collections.Generic.Dictionary<string, Layer> layers;


        /// <summary>
        /// Width is held in x and height in z.
        /// </summary>
        private Vector3 gridSize;

        private float cellSize ;

        private Vector3 spawnLoc;
        private Vector3 baseLoc;
        System.Collections.Generic.List<Vector3> roads;
        private Route enemyRoute;

        public LevelMap(int sCellSize, Vector3 sGridSize)
        {
            cellSize = sCellSize;
            gridSize = sGridSize;
            layers = new System.Collections.Generic.Dictionary<string, Layer>();
            
        }

        public System.Collections.Generic.Dictionary<string, Layer> Layers
        {
            get { return layers; }
            set { layers = value; }
        }
        public Vector3 GridSize
        {
            get { return gridSize; }
            set { gridSize = value; }
        }
        public int GridWidth
        {
            get { return (int)gridSize.x; }
        }
        public int GridHeight
        {
            get { return (int)gridSize.z; }
        }
        public float CellSize
        {
            get { return cellSize; }
            set { cellSize = value; }
        }

        /// <summary>
        /// Half the grid's extent in world units; a 20 by 12 grid with cell size 10 gives (100, 0,
        /// 60).
        /// </summary>
        public Vector3 Normalizator
        {
            get
            {
                return new Vector3(GridWidth * cellSize / 2, 0, GridHeight * cellSize / 2);
                
            }
        }
        public Vector3 CellNormalizator
        {
            get
            {
                return new Vector3(cellSize / 2, 0, cellSize / 2);

            }
        }

        public Vector3 SpawnLoc
        {
            get { return spawnLoc; }
        }
        public Vector3 BaseLoc
        {
            get { return baseLoc; }
        }

        public Route EnemyRoute
        {
            get { return enemyRoute; }
        }
        /// <summary>
        /// Scans every layer, so a matching tile type on any layer counts; when spawn or base
        /// appears more than once, the last tile scanned wins, and roads are listed layer by layer,
        /// then by row z, then by column x.
        /// </summary>
        public void SetPaths()
        {
            roads = new List<Vector3>();
            foreach (string key in layers.Keys)
            {
                Layer layer = layers[key];
                for (int c = 0; c < GridHeight; c++)
                {
                    for (int k = 0; k < GridWidth; k++)
                    {
                        // Tiles are indexed [x, z], and each cell must have been filled by the
                        // parser, or the field access fails on null.
                        int id = layer.Tiles[k, c].Id;
                        int type = layer.Tiles[k, c].Type;

                        // Grid locations carry y = 1, the same value ScreenToGrid puts in.
                        Vector3 loc         = new Vector3(k, 1, c);
                        switch ( type )
                        {
                            //LAYER1 - ROAD
                            case (int)ObjectTypes.OT_Square:
                                roads.Add(loc);
                                break;
                            //LAYER4 - LOCATIONS
                            case 4:
                                // Only ids 0 (spawn) and 1 (base) are used; if neither appears,
                                // the location stays the zero vector.
                                if (id == 0)
                                    spawnLoc = loc;
                                else if (id == 1)
                                    baseLoc = loc;
                                break;

                        }
                    }
                }
                
            }
            enemyRoute  = new Route(roads, spawnLoc, baseLoc);

        }

        public Vector3 ScreenToSpace(Vector3 screenPos)
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(screenPos);
            // Rays reach at most 1000 units; a miss returns (-1, -1, -1) as a marker.
            if (Physics.Raycast(ray, out hit, 1000))
            {
                return hit.point;
            }
            else
            {
                return Vector3.one * -1;
            }

        }
        public Vector3 SpaceToGrid(Vector3 pt)
        {
            // The miss marker of ScreenToSpace stays as it is and names no cell of the grid.
            if (pt == Vector3.one * -1) return pt;

            // Shifts the point so that the grid's corner is the origin, e.g. (-95, 0, -55) becomes
            // (5, 0, 5) on a 20 by 12 grid with cell size 10, before Tools.IntDiv scales it by
            // CellSize.
            Vector3 fromCorner = pt + Normalizator;



            return Tools.IntDiv(fromCorner, CellSize);

        }
        public Vector3 GridToSpace(Vector3 grid)
        {
            // Maps a cell to its centre: with cell size 10 on a 20 by 12 grid, (0, 1, 0) gives
            // (0,10,0) - (100,0,60) + (5,0,5) - (0,10,0) = (-95, 0, -55), and y is then forced to
            // 0 anyway.
            Vector3 pt = grid * CellSize - Normalizator + CellNormalizator - Vector3.up * CellSize;
            pt.y = 0f;
                return pt;
           

        }
        
        public Vector3 ScreenToGrid(Vector3 screenPos)
        {

            Vector3 p = SpaceToGrid(ScreenToSpace(screenPos));
            // A y of 0 becomes 1 to match SetPaths' grid locations; a miss marker keeps its y of
            // -1.
            if (p.y == 0)
                p.y = 1;
            

            return p;
        }

        public Vector3 GridToScreen(Vector3 grid)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(GridToSpace(grid));
            return p;

        }




    }
   
}
