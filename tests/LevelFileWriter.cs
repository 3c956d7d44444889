/*
 * TestLevel carries one level's values with defaults, and LevelFileWriter turns any number of them
 * into one binary file. The file holds a version string and a level count, then each level's
 * fields, upgrade tables, allowed units, waves, enemy table, size and layers, in a fixed order
 * that a reader must follow exactly. Strings are length-prefixed UTF-16 and numbers are in
 * BinaryWriter's little-endian form. Layer cells are written row by row from the top.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Tests
{
    /// <summary>One level of a level file, in the fields and order that LoadLevel reads.</summary>
    public class TestLevel
    {
        public string Name;
        /// <summary>
        /// Order is the key the level is found under after loading.
        /// </summary>
        public short Order;
        public int StartHope = 100, StartSeed = 5;
        public float SeedGrowSpeed = 1, TreeGrowSpeed = 1, SpawnRate = 1, SpawnDelay = 1;
        public short MaxCoins = 3;
        // upgrade level -> unit type -> property -> value
        public List<Dictionary<byte, Dictionary<byte, float>>> Upgrades = new List<Dictionary<byte, Dictionary<byte, float>>>();
        public List<byte> Allowed = new List<byte>();
        public List<List<byte>> Waves = new List<List<byte>>();
        public Dictionary<byte, Dictionary<byte, float>> Enemies = new Dictionary<byte, Dictionary<byte, float>>();
        public int Width = 2, Height = 2;
        // layer name -> cell (x, z) -> (type, id)
        public Dictionary<string, Func<int, int, (short type, short id)>> Layers = new Dictionary<string, Func<int, int, (short, short)>>();
    }

    /// <summary>Writes the binary level file that both parts read.</summary>
    public static class LevelFileWriter
    {
        /// <summary>
        /// The prefix is the byte count, two per UTF-16 char, not the char count: "v1.0.0" writes
        /// 12 and then 12 bytes.
        /// </summary>
        static void Str(BinaryWriter w, string s)
        {
            byte[] b = Encoding.Unicode.GetBytes(s);
            w.Write(b.Length);
            w.Write(b);
        }

        /// <summary>
        /// Writes a count, then for each key its byte and its property count, then each property as
        /// a byte key followed by a 4-byte float.
        /// </summary>
        static void Props(BinaryWriter w, Dictionary<byte, Dictionary<byte, float>> table)
        {
            w.Write(table.Count);
            foreach (var entry in table)
            {
                w.Write(entry.Key);
                w.Write(entry.Value.Count);
                foreach (var prop in entry.Value) { w.Write(prop.Key); w.Write(prop.Value); }
            }
        }

        public static void Write(string path, params TestLevel[] levels)
        {
            // File.Create replaces any file already at the path.
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                Str(w, "v1.0.0");
                w.Write(levels.Length);
                foreach (TestLevel l in levels)
                {
                    Str(w, l.Name);
                    w.Write(l.Order);
                    w.Write(l.StartHope); w.Write(l.StartSeed);
                    w.Write(l.SeedGrowSpeed); w.Write(l.TreeGrowSpeed); w.Write(l.SpawnRate); w.Write(l.SpawnDelay);
                    w.Write(l.MaxCoins);
                    w.Write(l.Upgrades.Count);
                    foreach (var upgrade in l.Upgrades) Props(w, upgrade);
                    w.Write(l.Allowed.Count);
                    foreach (byte a in l.Allowed) w.Write(a);
                    w.Write(l.Waves.Count);
                    foreach (var wave in l.Waves) { w.Write(wave.Count); foreach (byte e in wave) w.Write(e); }
                    Props(w, l.Enemies);
                    w.Write(l.Width); w.Write(l.Height);
                    w.Write(l.Layers.Count);
                    // Counts layers so each one gets the z-order of its place in the dictionary,
                    // starting from 0.
                    int z = 0;
                    foreach (var layer in l.Layers)
                    {
                        // Each layer header holds a name with "first " in front, the z-order, a
                        // true flag, then the plain key.
                        Str(w, "first " + layer.Key); w.Write(z++); w.Write(true); Str(w, layer.Key);
                        // rows are stored top row first
                        w.Write(l.Height);
                        // With Height 2, row 1 is written before row 0, and each row gives the
                        // width before its (type, id) pairs.
                        for (int row = l.Height - 1; row >= 0; row--)
                        {
                            w.Write(l.Width);
                            for (int x = 0; x < l.Width; x++)
                            {
                                var tile = layer.Value(x, row);
                                w.Write(tile.type); w.Write(tile.id);
                            }
                        }
                    }
                }
            }
        }
    }
}
