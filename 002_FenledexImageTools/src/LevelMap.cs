/*
 * Describes a level's grid: a size vector whose X is the width and Z is the height, a cell size in
 * world units, and tile layers keyed by name.
 */
using System.Collections.Generic;

namespace Fenledex.ImageTools
{
    public class LevelMap
    {

        private Dictionary<string, Layer> layers;



        public Dictionary<string, Layer> Layers
        {
            get { return layers; }
            set { layers = value; }
        }


		private Vector3 gridSize;
		public Vector3 GridSize
		{
			get { return gridSize; }
			set { gridSize = value; }
		}

		/// <summary>
		/// The float size is cast to int, so a fraction is truncated.
		/// </summary>
		public int GridWidth
		{
			get { return (int)gridSize.x; }
		}

		public int GridHeight
		{
			get { return (int)gridSize.z; }
		}

		private float cellSize;

		public float CellSize
		{
			get { return cellSize; }
			set { cellSize = value; }
		}
        /// <summary>
        /// Half the map's extent in world units. A 20×16 grid with cell size 10 gives (100, 0, 80).
        /// </summary>
        public Vector3 Normalizator
        {
            get { return new Vector3((GridWidth * cellSize) / 2f, 0f, (GridHeight * cellSize) / 2f); }
        }
        public Vector3 CellNormalizator
        {
            get { return new Vector3(cellSize / 2, 0f, cellSize / 2); }
        }

		public LevelMap(int sCellSize,Vector3 sGridSize)
		{
            cellSize = sCellSize;
			gridSize = sGridSize;
			layers = new Dictionary<string, Layer>();
            
		}
    }




}
