/*
 * Loads all level definitions from a binary resource into a static dictionary keyed by each
 * level's order, then restores per-level player progress from a pipe-delimited text file. Init
 * must run first: it parses the resource, registers unit display names, and calls InitSettings,
 * which either creates the progress file or reads it back. CurrentLevel, NextLevel and
 * SwitchToNextLevel all move by order + 1 within the same dictionary. SaveSettings and
 * LoadSettings look levels up by 0 to Count-1, so they assume the orders run contiguously from
 * zero.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
namespace Fenledex.DefendersOfTheForest
{
    public class LevelManager
    {
        /// <summary>
        /// Becomes true only as the last step of Init, after both parsing and settings, so an
        /// exception partway through leaves it false.
        /// </summary>
        private static bool isInitCompleted = false;
        /// <summary>
        /// Assigned only in InitSettings, so SaveSettings and LoadSettings need Init or
        /// InitSettings to have run first.
        /// </summary>
        private static string levelSettingsPath;
        public static System.Collections.Generic.Dictionary<int, Level> Levels
        {
            get { return allLevels; }
        }
        public static bool IsInitCompleted
        {
            get { return isInitCompleted; }
        }
        /// <summary>
        /// Keyed by the order read from the resource; two levels with the same order make
        /// Dictionary.Add throw, and so would a second Init call.
        /// </summary>
        private static System.Collections.Generic.Dictionary<int,Level> allLevels = new System.Collections.Generic.Dictionary<int, Level>();
        /// <summary>
        /// A Resources path without a file extension, loaded as a TextAsset.
        /// </summary>
        private static string gameDataPath = "Levels/sample";
        /// <summary>
        /// Null until a caller assigns it; NextLevel and SwitchToNextLevel dereference it without a
        /// check.
        /// </summary>
        private static Level currentLevel = null;
        public static Level CurrentLevel
        {
            get { return currentLevel; }
            set { currentLevel = value; }
        }
        /// <summary>
        /// Looks ahead without changing the current level; with the current order at 3 it returns
        /// the level keyed 4, or null when 3 is the last.
        /// </summary>
        public static Level NextLevel
        {
            get
            {
                int nextLevelOrder = currentLevel.order + 1;
                if ( allLevels.ContainsKey(nextLevelOrder)==false )
                    return null;

                return allLevels[nextLevelOrder];
            }
        }

        /// <summary>
        /// Advances and returns the new level; on the last level it returns null and leaves
        /// currentLevel unchanged.
        /// </summary>
        public static Level SwitchToNextLevel()
        {
            int nextLevelOrder = currentLevel.order + 1;
            if (allLevels.ContainsKey(nextLevelOrder))
            {
                currentLevel = allLevels[nextLevelOrder];
                return currentLevel;
            }

            return null;
        }

        public static void Init()
        {
            // The cast yields null if the asset is missing or is not a text asset, and
            // resFile.bytes then throws.
            TextAsset resFile = Resources.Load(gameDataPath) as TextAsset;
            MemoryStream mstream = new MemoryStream(resFile.bytes);

            // Each read below must match the writer's field order and sizes exactly, because one
            // mismatch shifts every later value in the stream.
            using (BinaryReader br = new BinaryReader(mstream))
            {
                // file version
                Version fileVersion = Version.FromString(Tools.ReadString(br));

                // meta data
                int levelCount = br.ReadInt32();
               
                for (int i = 0; i < levelCount; i++)
                {
                    Level level = new Level();
                    level.name          = Tools.ReadString(br);
                    // Stored as a 16-bit value and widened to int, which becomes the dictionary
                    // key.
                    level.order         = br.ReadInt16();
                    level.StartHope     = br.ReadInt32();
                    level.StartSeed     = br.ReadInt32();
                    level.SeedGrowSpeed = br.ReadSingle();
                    level.TreeGrowSpeed = br.ReadSingle();
                    level.SpawnRate     = br.ReadSingle();
                    level.SpawnDelay    = br.ReadSingle();
                    level.MaxCoins      = br.ReadInt16();



                    // Each upgrade level maps a unit-type byte to a table of property-byte/float
                    // pairs, and it is appended in file order, so its list position is its upgrade
                    // index.
                    int upgradeLevelCount = br.ReadInt32();
                    for (int j = 0; j < upgradeLevelCount; j++)
                    {
                        Dictionary<UnitTypes, Dictionary<UnitPropertyTypes, float>> upgradeLevel = new Dictionary<UnitTypes, Dictionary<UnitPropertyTypes, float>>();
                        int unitTypeCount = br.ReadInt32();
                        for (int k = 0; k < unitTypeCount; k++)
                        {
                            UnitTypes unitType = (UnitTypes)br.ReadByte();
                            Dictionary<UnitPropertyTypes, float> unitProperties = new Dictionary<UnitPropertyTypes, float>();
                            int propCount = br.ReadInt32();
                            for (int m = 0; m < propCount; m++)
                            {
                                UnitPropertyTypes t = (UnitPropertyTypes)br.ReadByte();
                                float value = br.ReadSingle();
                                unitProperties.Add(t, value);
                            }
                            upgradeLevel.Add(unitType, unitProperties);
                        }

                        level.upgradeLevels.Add(upgradeLevel);

                    }

                    // A count, then one unit-type byte per animal allowed in this level.
                    int specCount = br.ReadInt32();
                    for (int j = 0; j < specCount; j++)
                    {
                        level.AllowedAnimals.Add((UnitTypes)br.ReadByte());
                    }

                    // Each wave is a count followed by that many enemy-type bytes; for example, a
                    // count of 3 with bytes 0, 0, 1 gives a three-entry wave.
                    level.Waves = new List<List<EnemyTypes>>();
                    int waveCount = br.ReadInt32();
                    for (int w = 0; w < waveCount; w++)
                    {
                        int count = br.ReadInt32();
                        List<EnemyTypes> wave = new List<EnemyTypes>();
                        for (int j = 0; j < count; j++)
                        {
                            wave.Add((EnemyTypes)br.ReadByte());
                        }
                        level.Waves.Add(wave);
                    }

                    
                    // A repeated enemy type or property within one level makes Add throw.
                    level.enemies = new Dictionary<EnemyTypes, Dictionary<EnemyPropertyTypes, float>>();
                    int enemyCount = br.ReadInt32();
                    for (int e = 0; e < enemyCount; e++)
                    {
                        EnemyTypes type = (EnemyTypes)br.ReadByte();
                        Dictionary<EnemyPropertyTypes, float> properties = new Dictionary<EnemyPropertyTypes, float>();
                        int propCount = br.ReadInt32();
                        for (int j = 0; j < propCount; j++)
                        {
                            EnemyPropertyTypes t = (EnemyPropertyTypes)br.ReadByte();
                            float value = br.ReadSingle();
                            properties.Add(t, value);
                        }
                        level.enemies.Add(type, properties);
                    }

                    // Runs only once this level's enemy table has been fully read.
                    level.DetectEnemyHPLimits();

                    
                    
                    
                    int gridWidth   = 0;
                    int gridHeight  = 0;
                    // Width goes to the vector's x and height to its z, which is where
                    // LevelMap.GridWidth and GridHeight read them.
                    gridWidth       = br.ReadInt32();
                    gridHeight      = br.ReadInt32();



                    // The cell size is fixed here and not read from the file.
                    int cellSize    = 10;
                    level.Map       = new LevelMap(cellSize,new Vector3( gridWidth, 1, gridHeight ) );
                    


                    int layerCount = 0;
                    layerCount = br.ReadInt32();
                    for (int j = 0; j < layerCount; j++)
                    {
                        // The layer sizes its tile array from the map, so the map must already
                        // exist.
                        Layer layer = new Layer(level.Map);
                        layer.Name      = Tools.ReadString(br);
                        layer.ZOrder    = br.ReadInt32();
                        layer.IsVisible = br.ReadBoolean();
                        // This second string replaces the name read above, but both must be
                        // consumed to keep the stream aligned.
                        layer.Name      = Tools.ReadString(br);

                        
                        // main parser
                        for (int y = 0, ny = br.ReadInt32(); y < ny; y++)
                        {
                            // The row count is read once, but each row reads its own column count;
                            // counts larger than the map grid overflow the tile array.
                            for (int x = 0, nx = br.ReadInt32(); x < nx; x++)
                            {
                                // The sub type is read before the main type, and the Tile
                                // constructor takes (id, type), so the sub type becomes Id.
                                short subType   = br.ReadInt16();
                                short mainType  = br.ReadInt16();

                                Tile tile           = new Tile(mainType,subType);
                                // Rows are stored bottom-up: with ny = 12, the first row read
                                // lands in z index 11 and the last row lands in index 0.
                                layer.Tiles[x, (ny - y-1)] = tile;
                                
                                    
                                
                            }
                        }
                        
                            
                        // Layers are keyed by name, so two layers with the same name in one level
                        // make Add throw.
                        level.Map.Layers.Add(layer.Name, layer);
                    }

                    // Must come after every layer has been added, because SetPaths scans all of
                    // them.
                    level.Map.SetPaths();

                    //now add level to all dictionary :)
                    allLevels.Add(level.order,level);
                }
            }
            #region     Unit Text Resources
            // A static table filled once after all levels are loaded; Add throws if Init repeats.
            Level.UnitNames.Add(UnitTypes.U_Bear, "Bear");
            Level.UnitNames.Add(UnitTypes.U_BeeHive, "BeeHive");
            Level.UnitNames.Add(UnitTypes.U_Eagle, "Eagle");
            Level.UnitNames.Add(UnitTypes.U_Gorilla, "Gorilla");
            Level.UnitNames.Add(UnitTypes.U_Monkey, "Monkey");
            Level.UnitNames.Add(UnitTypes.U_Mother, "Mother");
            Level.UnitNames.Add(UnitTypes.U_Skunk, "Skunk");
            Level.UnitNames.Add(UnitTypes.U_Snake, "Snake");

            #endregion
            // Must come after parsing, since InitSettings indexes Levels[0].
            InitSettings();
            isInitCompleted = true;
            
        }

        public static void InitSettings()
        {
            levelSettingsPath = Application.persistentDataPath + "/" + "LevelSettings.txt";
            // On first run, level 0 is explicitly unlocked and the current state is written out,
            // so the next start takes the load branch.
            if ( File.Exists(levelSettingsPath)==false )
            {
                Levels[0].IsLocked = false;
                SaveSettings();
            }
            else
            {
                LoadSettings();
            }
        }

        public static void SaveSettings()
        {
            using (TextWriter writer = new StreamWriter(levelSettingsPath))
            {
                // One line per level, looked up by index 0 to Count-1; a gap in the orders makes
                // the lookup throw KeyNotFoundException.
                for (int c = 0; c < Levels.Count; c++)
                {
                    Level lvl = null;
                    lvl = Levels[c];
                    // Line layout is
                    // index|PlayCount|Score|Finished|Locked|GainedLastCoins|GainedTotalCoins|TotalPlayDuration,
                    // for example "0|2|3|1|0|15|40|123.5".
                    string line  = c.ToString() + "|";
                        line += lvl.PlayCount.ToString() + "|";
                        line += lvl.Score.ToString() + "|";
                        line += ((lvl.IsFinished) ? "1" : "0") + "|";
                        line += ((lvl.IsLocked) ? "1" : "0") + "|";
                        line += lvl.GainedLastCoins.ToString() + "|";
                        line += lvl.GainedTotalCoins.ToString() + "|";
                        line += lvl.TotalPlayDuration.ToString();
                    writer.WriteLine(line);


                }
                writer.Close();
            }
        }


        /// <summary>
        /// Reads the file's non-empty lines and applies them only if their count equals the number
        /// of loaded levels.
        /// </summary>
        public static void LoadSettings()
        {
            string line;
            System.Collections.Generic.List<string> lines = new List<string>();

            using (TextReader reader = new StreamReader(levelSettingsPath))
            {
                while (true)
                {
                    line = reader.ReadLine();
                    if (line == null)
                        break;

                    // Blank lines are skipped, so they don't count toward the line-count check.
                    if( line.Length==0)
                        continue;

                    lines.Add(line);
                }

                reader.Close();
            }



            // On a mismatch, such as 5 saved lines for 6 loaded levels, the else branch rewrites
            // the file from memory and reloads it; the reload matches because SaveSettings writes
            // exactly Levels.Count lines.
            if (lines.Count == LevelManager.Levels.Count)
            {
                for (int c = 0; c < lines.Count; c++)
                {

                    line = lines[c];
                    if (line == null)
                        break;
                    if (line.Length == 0)
                        continue;

                    string[] fields = line.Split('|');

                    // Field 0 picks the level, not the line's position, so "2|..." updates
                    // Levels[2]; a non-numeric field throws FormatException, and fewer than 8
                    // fields throws IndexOutOfRangeException.
                    int levelOrder = int.Parse(fields[0]);

                    Level level = LevelManager.Levels[levelOrder];

                    level.PlayCount             = int.Parse(fields[1]);
                    level.Score                 = int.Parse(fields[2]);
                    // Any value other than "0" counts as true.
                    level.IsFinished            = (fields[3] == "0") ? false : true;
                    level.IsLocked              = (fields[4]=="0") ? false : true;
                    level.GainedLastCoins = int.Parse(fields[5]);
                    level.GainedTotalCoins      = int.Parse(fields[6]);
                    level.TotalPlayDuration     = float.Parse(fields[7]);
                }
            }
            else
            {
                // Level 0 is unlocked before rewriting, so at least the first level stays
                // playable.
                Levels[0].IsLocked = false;
                SaveSettings();
                LoadSettings();
            }
        }
    }
}
