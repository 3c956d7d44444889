/*
 * Builds inputs in fresh temporary folders, namely small solid PNG tiles and level files from
 * LevelFileWriter. It runs ImageGenerator and ImageBlender on them and reads the results back
 * through System.Drawing to check sizes, pixels and raw bytes. Generate takes a level file, a tile
 * folder and a target folder and writes a texture named after the level. LoadLevel fills the
 * static Levels table, keyed by each level's order.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Fenledex.ImageTools;
using Xunit;

namespace Tests
{
    // ImageGenerator keeps its levels and tiles in static dictionaries, so every test here uses
    // its own level orders, level names and tile ids.
    public class ImageToolsTests
    {
        static string NewFolder()
        {
            // A random name under the temp folder keeps each test's files apart.
            string dir = Path.Combine(Path.GetTempPath(), "imgtools_" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Writes a 4x4 PNG of one colour. The tests name these files type_id to match the (type,
        /// id) pairs their layers return.
        /// </summary>
        static void Tile(string folder, string name, Color color)
        {
            using (Bitmap b = new Bitmap(4, 4))
            {
                using (Graphics g = Graphics.FromImage(b)) g.Clear(color);
                b.Save(Path.Combine(folder, name + ".png"), ImageFormat.Png);
            }
        }

        static byte[] Png(int w, int h, Color color)
        {
            // 32-bit ARGB keeps the alpha channel, so a Transparent fill stays fully transparent
            // in the PNG.
            using (Bitmap b = new Bitmap(w, h, PixelFormat.Format32bppArgb))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(b)) g.Clear(color);
                b.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        static Bitmap Read(byte[] raw) => new Bitmap(new MemoryStream(raw));

        [Fact]
        public void GenerateDrawsEachCellFromItsTileWithRowsFlippedAndSkipsObjectTypes()
        {
            string dir = NewFolder(), tiles = Path.Combine(dir, "tiles"), target = Path.Combine(dir, "out");
            Directory.CreateDirectory(tiles);
            Directory.CreateDirectory(target);
            Tile(tiles, "1_101", Color.Red);
            Tile(tiles, "2_101", Color.Lime);
            Tile(tiles, "3_101", Color.Blue);
            TestLevel level = new TestLevel { Name = "generated", Order = 101 };
            // bottom row (z = 0): red then road; top row: red then a world object (type 3)
            level.Layers["ground"] = (x, z) => (x == 1 ? (short)(z == 0 ? 2 : 3) : (short)1, (short)101);
            string levelFile = Path.Combine(dir, "levels.bytes");
            LevelFileWriter.Write(levelFile, level);

            ImageGenerator.Generate(levelFile, tiles, target);

            // The 2x2 map becomes a 1024x1024 texture, 512 pixels per cell, named after the level
            // followed by FullTex.png.
            using (Bitmap tex = new Bitmap(Path.Combine(target, "generatedFullTex.png")))
            {
                Assert.Equal(new Size(1024, 1024), tex.Size);
                // Pixel y 256 falls in the top half and 768 in the bottom half. The left column is
                // red in both, and the road at z = 0 lands bottom right, so z = 0 is drawn at the
                // bottom.
                Assert.Equal(Color.Red.ToArgb(), tex.GetPixel(256, 256).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), tex.GetPixel(256, 768).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), tex.GetPixel(768, 768).ToArgb());
                // The top-right cell, type 3, stays transparent even though a 3_101 tile exists.
                Assert.Equal(0, tex.GetPixel(768, 256).A);
            }
            // Called again, the tiles are read anew, and a texture that cannot be saved fails the call.
            Assert.Throws<DirectoryNotFoundException>(() => ImageGenerator.GenerateImages(tiles, Path.Combine(dir, "missing")));
        }

        [Fact]
        public void GenerateThrowsWhenADrawnCellHasNoTileFile()
        {
            string dir = NewFolder();
            TestLevel level = new TestLevel { Name = "untiled", Order = 102 };
            // Every cell needs tile 1_102, but the folder holds only the level file.
            level.Layers["ground"] = (x, z) => ((short)1, (short)102);
            string levelFile = Path.Combine(dir, "levels.bytes");
            LevelFileWriter.Write(levelFile, level);
            try
            {
                Assert.Throws<KeyNotFoundException>(() => ImageGenerator.Generate(levelFile, dir, dir));
            }
            finally
            {
                // Level 102 is taken out of the static table, where it would otherwise stay for
                // later tests.
                ImageGenerator.Levels.Remove(102);
            }
        }

        [Fact]
        public void LoadLevelReadsEveryLevelBack()
        {
            TestLevel first = new TestLevel
            {
                Name = "first", Order = 103, StartHope = 7, StartSeed = 8, SeedGrowSpeed = 1.5f, TreeGrowSpeed = 2.5f,
                SpawnRate = 3.5f, SpawnDelay = 4.5f, MaxCoins = 9, Width = 3, Height = 2,
            };
            // Unit key 1 reads back as U_Bear, and property keys 4 and 6 read back as UP_Damage
            // and UP_Range.
            first.Upgrades.Add(new Dictionary<byte, Dictionary<byte, float>> { [1] = new Dictionary<byte, float> { [4] = 10f, [6] = 20f } });
            first.Upgrades.Add(new Dictionary<byte, Dictionary<byte, float>> { [1] = new Dictionary<byte, float> { [4] = 11f } });
            first.Allowed.AddRange(new byte[] { 1, 5 });
            first.Waves.Add(new List<byte> { 1, 2 });
            first.Waves.Add(new List<byte> { 8 });
            first.Enemies[1] = new Dictionary<byte, float> { [4] = 30f, [5] = 2f };
            // Ground cells are type 4 in column 0 and type 0 elsewhere, with id 10x + z; for
            // example, cell (2,1) gets id 21.
            first.Layers["ground"] = (x, z) => ((short)(x == 0 ? 4 : 0), (short)(10 * x + z));
            first.Layers["objects"] = (x, z) => ((short)5, (short)(z == 1 ? 1 : 0));
            TestLevel second = new TestLevel { Name = "second", Order = 104 };
            second.Layers["only"] = (x, z) => ((short)3, (short)(x + z));
            string levelFile = Path.Combine(NewFolder(), "levels.bytes");
            LevelFileWriter.Write(levelFile, first, second);

            ImageGenerator.LoadLevel(levelFile);

            Level a = ImageGenerator.Levels[103];
            Assert.Equal(("first", 7, 8, 1.5f, 2.5f, 3.5f, 4.5f, (short)9),
                (a.name, a.StartHope, a.StartSeed, a.SeedGrowSpeed, a.TreeGrowSpeed, a.SpawnRate, a.SpawnDelay, a.MaxCoins));
            Assert.Equal(2, a.upgradeLevels.Count);
            Assert.Equal(20f, a.upgradeLevels[0][UnitTypes.U_Bear][UnitPropertyTypes.UP_Range]);
            Assert.Equal(11f, a.upgradeLevels[1][UnitTypes.U_Bear][UnitPropertyTypes.UP_Damage]);
            Assert.Equal(new[] { UnitTypes.U_Bear, UnitTypes.U_Monkey }, a.AllowedAnimals);
            Assert.Equal(new[] { EnemyTypes.E_LumberJackWithAxe, EnemyTypes.E_LumberJackWithSaw }, a.Waves[0]);
            Assert.Equal(new[] { EnemyTypes.E_WoodCutterMachine }, a.Waves[1]);
            Assert.Equal(2f, a.enemies[EnemyTypes.E_LumberJackWithAxe][EnemyPropertyTypes.E_Speed]);
            Assert.Equal((3, 2), (a.Map.GridWidth, a.Map.GridHeight));
            Assert.Equal(new[] { "ground", "objects" }, a.Map.Layers.Keys);
            Layer ground = a.Map.Layers["ground"];
            // The first layer written gets z-order 0 and the visibility flag true.
            Assert.Equal((0, true), (ground.ZOrder, ground.IsVisible));
            // Tiles index as [x, z] with z = 0 the bottom row, even though the file stores the top
            // row first: (0,1) is type 4, id 1.
            Assert.Equal((4, 1), (ground.Tiles[0, 1].Type, ground.Tiles[0, 1].Id));
            Assert.Equal((0, 21), (ground.Tiles[2, 1].Type, ground.Tiles[2, 1].Id));
            Assert.Equal(1, a.Map.Layers["objects"].Tiles[1, 1].Id);
            Assert.Equal(0, a.Map.Layers["objects"].Tiles[1, 0].Id);
            Assert.Equal("second", ImageGenerator.Levels[104].name);
            // In the second level the id is x + z, so cell (1,1) holds 2.
            Assert.Equal(2, ImageGenerator.Levels[104].Map.Layers["only"].Tiles[1, 1].Id);
        }

        [Fact]
        public void CreateBitmapIsTransparent()
        {
            byte[] raw = ImageBlender.CreateBitmap(5, 3);
            using (Bitmap b = Read(raw)) Assert.Equal(new Size(5, 3), b.Size);
            // A BMP reader drops the alpha channel, so the 32-bit pixels are checked in the bytes.
            Assert.Equal(32, System.BitConverter.ToInt16(raw, 28));
            // Offset 28 holds the bits per pixel and offset 10 the start of the pixel data. The
            // 5x3 pixels at 4 bytes each make 60 bytes, all zero.
            int pixels = System.BitConverter.ToInt32(raw, 10);
            Assert.All(raw[pixels..(pixels + 5 * 3 * 4)], value => Assert.Equal(0, value));
        }

        [Fact]
        public void BlendOverlaysAtTheCornerAndScalesIntoARectangleClipped()
        {
            // A 4x4 red base under an 8x2 blue overlay keeps the base's size. The overlay covers
            // the top two rows from the corner and is cut at width 4, so (3,1) is blue and (3,3)
            // is red.
            using (Bitmap b = Read(ImageBlender.Blend(Png(4, 4, Color.Red), Png(8, 2, Color.Blue))))
            {
                Assert.Equal(new Size(4, 4), b.Size);
                Assert.Equal(Color.Blue.ToArgb(), b.GetPixel(3, 1).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), b.GetPixel(3, 3).ToArgb());
            }
            byte[] canvas = Png(16, 16, Color.Transparent);
            // The 2x2 blue image is expected across the lower-right quarter at (12,12), with (4,4)
            // left transparent.
            using (Bitmap b = Read(ImageBlender.Blend(canvas, Png(2, 2, Color.Blue), 8, 8, 16, 16)))
            {
                Assert.Equal(new Size(16, 16), b.Size);
                Assert.Equal(Color.Blue.ToArgb(), b.GetPixel(12, 12).ToArgb());
                Assert.Equal(0, b.GetPixel(4, 4).A);
            }
        }
    }
}
