/*
 * Builds the four sample levels from one template that differs only in name, order and waves, and
 * writes them through LevelFileWriter. The test then checks byte for byte that the committed file
 * matches a fresh write. Paths finds the repository root by walking up from the test binaries to
 * the first folder holding README.md.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Writes 001_DefendersOfTheForest/Resources/Levels/sample.bytes, the game's level file: four
    /// levels on an 8x8 map whose road bends from the spawn (0,3) to the base (7,5).
    /// </summary>
    public class SampleLevel
    {
        static TestLevel Make(string name, short order, params byte[][] waves)
        {
            TestLevel level = new TestLevel { Name = name, Order = order, StartHope = 100, StartSeed = 3, SeedGrowSpeed = 10, TreeGrowSpeed = 5, SpawnRate = 3, SpawnDelay = 3, MaxCoins = 5, Width = 8, Height = 8 };
            // Two upgrade levels are built. Level 0 gives ArmorPen 1, Cost 30, Damage 10 and Range
            // 15, and level 1 gives 2, 40, 15 and 20; AttackSpeed 1 and HP 50 stay the same in
            // both.
            for (int upgrade = 0; upgrade < 2; upgrade++)
            {
                var units = new Dictionary<byte, Dictionary<byte, float>>();
                // Bear, BeeHive, Eagle, Monkey, Skunk: ArmorPen, AttackSpeed, Cost, Damage, HP, Range
                foreach (byte unit in new byte[] { 1, 2, 3, 5, 7 })
                    units[unit] = new Dictionary<byte, float> { [1] = 1 + upgrade, [2] = 1, [3] = 30 + 10 * upgrade, [4] = 10 + 5 * upgrade, [5] = 50, [6] = 15 + 5 * upgrade };
                // Unit 6 gets only key 5, set to 20.
                units[6] = new Dictionary<byte, float> { [5] = 20 };
                level.Upgrades.Add(units);
            }
            level.Allowed.AddRange(new byte[] { 1, 2, 3, 5, 7 });
            // In the enemy table below, HP is 20 + 5 × enemy, and armour is 2 from enemy 4 up. So
            // enemy 1 has HP 25 and no armour, and enemy 4 has HP 40 and armour 2.
            foreach (byte[] wave in waves) level.Waves.Add(new List<byte>(wave));
            // Armor, Damage, Hope, HP, Speed
            for (byte enemy = 1; enemy <= 8; enemy++)
                level.Enemies[enemy] = new Dictionary<byte, float> { [1] = enemy > 3 ? 2 : 0, [2] = 5, [3] = 10, [4] = 20 + 5 * enemy, [5] = 1 };
            // The road (type 2) runs from (0,3) to (3,3), up through (3,4), then from (3,5) to
            // (7,5), ten cells in all. (6,1) is type 1 and every other cell is type 6.
            level.Layers["ground"] = (x, z) =>
                (z == 3 && x <= 3) || (x == 3 && z == 4) || (z == 5 && x >= 3) ? ((short)2, (short)0)
                : x == 6 && z == 1 ? ((short)1, (short)0)
                : ((short)6, (short)0);
            // Type 4 marks both road ends, with ids 0 and 1; (2,2) holds type 5 and (5,2) holds
            // type 3 with id 1.
            level.Layers["objects"] = (x, z) =>
                x == 0 && z == 3 ? ((short)4, (short)0)
                : x == 7 && z == 5 ? ((short)4, (short)1)
                : x == 2 && z == 2 ? ((short)5, (short)0)
                : x == 5 && z == 2 ? ((short)3, (short)1)
                : ((short)0, (short)0);
            return level;
        }

        public static void Write(string path)
        {
            LevelFileWriter.Write(path,
                Make("forest1", 0, new byte[] { 1, 2 }, new byte[] { 3, 4 }),
                Make("forest2", 1, new byte[] { 5, 6, 7 }, new byte[] { 8 }),
                Make("forest3", 2, new byte[] { 1, 3, 5 }, new byte[] { 2, 4 }),
                Make("forest4", 3, new byte[] { 6, 7 }, new byte[] { 8, 8 }));
        }

        // Set WRITE_SAMPLE_LEVEL=1 to write the file anew after a change here.
        [Fact]
        public void CommittedSampleIsTheOneThisHelperWrites()
        {
            string committed = Path.Combine(Paths.Root, "001_DefendersOfTheForest", "Resources", "Levels", "sample.bytes");
            // With the variable set, the committed file is overwritten first, so the comparison
            // that follows passes.
            if (System.Environment.GetEnvironmentVariable("WRITE_SAMPLE_LEVEL") == "1") Write(committed);
            string fresh = Path.GetTempFileName();
            Write(fresh);
            // Any change in Make or in the writer shows up here as differing bytes.
            Assert.Equal(File.ReadAllBytes(fresh), File.ReadAllBytes(committed));
        }
    }

    public static class Paths
    {
        /// <summary>
        /// Computed once, on first use of Paths.
        /// </summary>
        public static readonly string Root = FindRoot();

        static string FindRoot()
        {
            // If no folder up to the root holds README.md, GetDirectoryName returns null and
            // Path.Combine throws.
            string dir = System.AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "README.md"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
