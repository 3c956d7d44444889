/*
 * Reads a binary level file into Level objects held in a static dictionary keyed by level order.
 * It then renders each loaded level's tile layers into one 1024×1024 PNG, using tile images loaded
 * from a folder. Generate calls LoadLevel and then GenerateImages; GenerateImages draws only what
 * earlier LoadLevel calls put in allLevels. Levels build up across LoadLevel calls, so loading the
 * same file twice throws on a duplicate order key.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Imaging;

using System.IO;

namespace Fenledex.ImageTools
{
    public class ImageGenerator
    {
        /// <summary>
        /// Keyed by Level.order. No method here clears it, so it holds every level loaded so far.
        /// </summary>
        private static Dictionary<int, Level> allLevels = new Dictionary<int, Level>();
        /// <summary>
        /// Keys are tile file names without extension. Each GenerateImages call disposes and
        /// clears the tiles of the call before.
        /// </summary>
        private static Dictionary<string, Bitmap> tilesMap = new Dictionary<string, Bitmap>();

        public static Dictionary<int, Level> Levels { get { return allLevels; } }
		public static void Generate(string levelPath, string tilesPath, string targetTexturesPack)
		{
			LoadLevel(levelPath);
			GenerateImages(tilesPath, targetTexturesPack);


		}
        /// <summary>
        /// Reads in one fixed order: a version string, a level count, then each level's fields. A
        /// short file throws EndOfStreamException, and levels already added stay in allLevels.
        /// </summary>
        public static void LoadLevel(string levelPath)
        {
            byte[] allBytes = File.ReadAllBytes(levelPath);
            MemoryStream levelStream = new MemoryStream(allBytes);
            using (BinaryReader br = new BinaryReader(levelStream))
            {
                
				// The version is parsed only to move the reader past it. A malformed or empty
				// string throws here.
				Version.FromString(Tools.ReadString(br));
                int levelCount = br.ReadInt32();
                for (int i = 0; i < levelCount; i++)
                {
                    Level lvl = new Level();
                    lvl.name = Tools.ReadString(br);
                    // Order is stored as a 16-bit value and widened to int.
                    lvl.order = br.ReadInt16();
                    lvl.StartHope = br.ReadInt32();
                    lvl.StartSeed = br.ReadInt32();
                    lvl.SeedGrowSpeed = br.ReadSingle();
                    lvl.TreeGrowSpeed = br.ReadSingle();
                    lvl.SpawnRate = br.ReadSingle();
                    lvl.SpawnDelay = br.ReadSingle();
                    lvl.MaxCoins = br.ReadInt16();
                   
                    // Inside one upgrade level, a repeated unit byte or property byte makes
                    // Dictionary.Add throw.
                    int upgradeLevelCount = br.ReadInt32();
                    for (int j = 0; j < upgradeLevelCount; j++)
                    {
                        Dictionary<UnitTypes, Dictionary<UnitPropertyTypes, float>> upgradeLevel = new Dictionary<UnitTypes, Dictionary<UnitPropertyTypes, float>>();
                        int unitCount = br.ReadInt32();
                        for (int k = 0; k < unitCount; k++)
                        {
                            // Type bytes are cast without a range check, so a byte past END stays
                            // as an unnamed enum value.
                            UnitTypes unitType = (UnitTypes)br.ReadByte();
                            Dictionary<UnitPropertyTypes, float> properties = new Dictionary<UnitPropertyTypes, float>();

                            int propCount = br.ReadInt32();
                            for (int l = 0; l < propCount; l++)
                            {
                                UnitPropertyTypes prop = (UnitPropertyTypes)br.ReadByte();
                                float value = br.ReadSingle();
                                properties.Add(prop, value);
                            }
                            upgradeLevel.Add(unitType, properties);
                        }
                        lvl.upgradeLevels.Add(upgradeLevel);
                    }

                    int allowedCount = br.ReadInt32();
                    for (int j = 0; j < allowedCount; j++)
                    {
                        lvl.AllowedAnimals.Add((UnitTypes)br.ReadByte());
                    }
                    // Replaces the empty list the Level constructor created.
                    lvl.Waves = new List<List<EnemyTypes>>();
                    int waveCount = br.ReadInt32();
                    for (int j = 0; j < waveCount; j++)
                    {
                        int partCount = br.ReadInt32();
                        List<EnemyTypes> part = new List<EnemyTypes>();
                        for (int k = 0; k < partCount; k++)
                        {
                            part.Add((EnemyTypes)br.ReadByte());
                        }
                        lvl.Waves.Add(part);

                    }



                    lvl.enemies = new Dictionary<EnemyTypes, Dictionary<EnemyPropertyTypes, float>>();
                    int enemyCount = br.ReadInt32();
                    for (int j = 0; j < enemyCount; j++)
                    {
                        EnemyTypes type = (EnemyTypes)br.ReadByte();

                        Dictionary<EnemyPropertyTypes, float> properties = new Dictionary<EnemyPropertyTypes, float>();

                        int propCount = br.ReadInt32();
                        for (int l = 0; l < propCount; l++)
                        {
                            EnemyPropertyTypes prop = (EnemyPropertyTypes)br.ReadByte();
                            float value = br.ReadSingle();
                            properties.Add(prop, value);
                        }

                        // A repeated enemy type byte throws on Add.
                        lvl.enemies.Add(type, properties);
                    }


                    int gridWidth = 0;
                    int gridHeight = 0;

                    gridWidth = br.ReadInt32();
                    gridHeight = br.ReadInt32();

                    // Cell size is fixed at 10. The file gives only grid width and height, which
                    // become X and Z of the size vector, with Y set to 1.
                    int cellSize = 10;
                    lvl.Map = new LevelMap(cellSize, new Vector3(gridWidth, 1f, gridHeight));
					int layerCount = 0;

                    layerCount = br.ReadInt32();

                    for (int k = 0; k < layerCount; k++)
                    {

                        // The new layer allocates a width×height Tile array taken from the map.
                        Layer layer = new Layer(lvl.Map);

                        layer.Name = Tools.ReadString(br);
                        layer.ZOrder = br.ReadInt32();
                        layer.IsVisible = br.ReadBoolean();

                        // A second string is read into Name and overwrites the first. This second
                        // value is the layer's dictionary key.
                        layer.Name = Tools.ReadString(br);
                        int rowCount = br.ReadInt32();
                        // The outer count runs over rows, stored top row first. Row m goes to
                        // row index rowCount-m-1, so with 4 rows, m=0 lands at index 3. The grid
                        // must be at least columnCount × rowCount, or the assignment throws.
                        for (int m = 0; m < rowCount; m++)
                        {
                            int columnCount = br.ReadInt32();
                            for (int j = 0; j < columnCount; j++)
                            {
                                // The first value read ends up in Tile.Type and the second in
                                // Tile.Id, because the constructor's first parameter is the id.
                                short id = br.ReadInt16();
                                short type = br.ReadInt16();

                                Tile tile = new Tile(type, id);
                                layer.Tiles[j, rowCount - m - 1] = tile;

                            }

                        }

                        // A repeated layer name within one level throws.
                        lvl.Map.Layers.Add(layer.Name, layer);

                    }
                    // A level is added only after all its fields are read, so a read failure
                    // partway through never leaves a partial level here.
                    allLevels.Add(lvl.order, lvl);
                   
                }
            }

        }

        /// <summary>
        /// Loads each .png in tilesPath, keyed by file name without extension. Then for each loaded
        /// level it stretches every layer's cells over a 1024×1024 canvas and saves it as
        /// &lt;name&gt;FullTex.png in the target folder.
        /// </summary>
        public static void GenerateImages(string tilesPath,string targetTexturesPath)
        {
            
            string[] fileNames = Directory.GetFiles(tilesPath);
            foreach (Bitmap old in tilesMap.Values) old.Dispose();
            tilesMap.Clear();

            foreach (string fName in fileNames)
            {
                FileInfo inf = new FileInfo(fName);
                // The comparison is case-sensitive, so files ending in ".PNG" are skipped.
                if (inf.Extension != ".png") continue;
               
				Bitmap tile = new Bitmap(fName);
				tilesMap.Add(Path.GetFileNameWithoutExtension(inf.Name), tile);
            }

           
            Size displaySize = new Size(1024, 1024);
            foreach (Level curLevel in allLevels.Values)
            {
                string targetImgName = Path.Combine(targetTexturesPath, curLevel.name + "FullTex.png");

                LevelMap map = curLevel.Map;
                
                // With a 20×16 grid, a cell is 51.2 × 64 pixels. A grid dimension of 0 gives an
                // infinite cell size.
                SizeF cellSizePixels = new SizeF(((float)displaySize.Width / map.GridWidth), ((float)displaySize.Height / map.GridHeight));
                using Bitmap oneTexture = new Bitmap(displaySize.Width, displaySize.Height,PixelFormat.Format32bppArgb);
                using Graphics canvas = Graphics.FromImage(oneTexture);
                // Cells whose type equals 0, 3, 4 or 5 are skipped and left transparent.
                List<int> flattUnitTypeIDs = new List<int>();
                flattUnitTypeIDs.Add((int)UnitTypes.U_BEGIN);
                flattUnitTypeIDs.Add((int)UnitTypes.U_Eagle);
                flattUnitTypeIDs.Add((int)UnitTypes.U_Gorilla);
                flattUnitTypeIDs.Add((int)UnitTypes.U_Monkey);



                // Layers are drawn in the order the dictionary yields them, and later layers paint
                // over earlier ones. ZOrder and IsVisible are not consulted.
                foreach (Layer layer in map.Layers.Values)
                    for (int i = 0; i < layer.Tiles.GetLength(0); i++)
                    {
                        for (int j = 0; j < layer.Tiles.GetLength(1); j++)
                        {
                            // A cell that LoadLevel never assigned is null, so reading Type from
                            // it throws NullReferenceException.
                            int type = layer.Tiles[i, j].Type;
                            int id = layer.Tiles[i, j].Id;

							if (flattUnitTypeIDs.Contains(type)) continue;

                            string imgName=String.Format("{0}_{1}",type,id);



                            // A missing "{type}_{id}" image throws KeyNotFoundException and ends
                            // the run. Levels saved before that point stay on disk.
                            Bitmap tileTexture = tilesMap[imgName];

							#region Canvas Drawing
                             // Row index j counts from the bottom, so the y position is flipped.
                             // In a 4-row grid, j=3 draws at y=0. Combined with the flip in
                             // LoadLevel, the file's first row appears at the top. The whole tile
                             // image is stretched into the cell.
                             canvas.DrawImage(tileTexture, new RectangleF(i * cellSizePixels.Width,
                                                                 (layer.Tiles.GetLength(1) - j - 1) * cellSizePixels.Height,
                                                                 cellSizePixels.Width,
                                                                 cellSizePixels.Height),
                                                              new RectangleF(0, 0, tileTexture.Width, tileTexture.Height),
                                                              GraphicsUnit.Pixel);
                            #endregion
                        }
                    }
                // A failed save is passed on to the caller, and no later level is written.
                oneTexture.Save(targetImgName);
            }
        }
    }
}
