/*
 * Holds one level's settings, upgrade tables, allowed units, enemy waves, enemy stats and tile
 * map, filled in field by field by ImageGenerator.LoadLevel. Most members are plain get/set
 * wrappers with no checks.
 */
using System.Collections.Generic;

namespace Fenledex.ImageTools
{
    public class Level
    {
        public string name;
        public int order;

        private int startHope;
        public int StartHope
        {
            get { return startHope; }
            set { startHope = value; }
        }
        private int startSeed;
        public int StartSeed
        {
            get { return startSeed; }
            set { startSeed = value; }
        }
        private float seedGrowSpeed;
        public float SeedGrowSpeed
        {
            get { return seedGrowSpeed; }
            set { seedGrowSpeed = value; }
        }
        private float treeGrowSpeed;
        public float TreeGrowSpeed
        {
            get { return treeGrowSpeed; }
            set { treeGrowSpeed = value; }
        }

        private float spawnRate;
        public float SpawnRate
        {
            get { return spawnRate; }
            set { spawnRate = value; }
        }
        private float spawnDelay;
        public float SpawnDelay
        {
            get { return spawnDelay; }
            set { spawnDelay = value; }
        }

        private short maxCoins;
        public short MaxCoins
        {
            get { return maxCoins; }
            set { maxCoins = value; }
        }

        /// <summary>
        /// The backing fields are private and never assigned in this class, so MaxEnemyHP and
        /// MinEnemyHP always read 0.
        /// </summary>
        private int maxEnemyHP;
        public int MaxEnemyHP
        {
            get { return maxEnemyHP; }
        }
        private int minEnemyHP;
        public int MinEnemyHP
        {
            get { return minEnemyHP; }
        }
        /// <summary>
        /// The index is the upgrade level in file order. Each entry maps a unit type to its
        /// property values.
        /// </summary>
        public List<Dictionary<UnitTypes, Dictionary<UnitPropertyTypes, float>>> upgradeLevels = new List<Dictionary<UnitTypes, Dictionary<UnitPropertyTypes, float>>>();

        private List<UnitTypes> allowedAnimals = new List<UnitTypes>();

        public List<UnitTypes> AllowedAnimals
        {
            get { return allowedAnimals; }
        }
        private LevelMap map;
        public LevelMap Map
        {
            get { return map; }
            set { map = value; }
        }
        /// <summary>
        /// Each inner list holds one wave's enemy types in file order.
        /// </summary>
        private List<List<EnemyTypes>> waves;
        public List<List<EnemyTypes>> Waves
        {
            get { return waves; }
            set { waves = value; }
        }
        public Dictionary<EnemyTypes, Dictionary<EnemyPropertyTypes, float>> enemies = new Dictionary<EnemyTypes, Dictionary<EnemyPropertyTypes, float>>();
        /// <summary>
        /// Static, so it is shared by all levels. It starts empty.
        /// </summary>
        public static Dictionary<UnitTypes, string> UnitNames = new Dictionary<UnitTypes, string>();

        /// <summary>
        /// Gives a default 10×10 map with cell size 10, so Map is not null before a loader replaces
        /// it.
        /// </summary>
        public Level()
        {
            map = new LevelMap(10, new Vector3(10, 1, 10));
            waves = new List<List<EnemyTypes>>();
        }


    }
}
