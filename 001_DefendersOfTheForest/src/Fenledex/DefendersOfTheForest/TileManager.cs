/*
 * Loads the tile set from the Resources text asset "Levels/tileset". Each line of the form "id
 * name" maps an integer id to a name both ways, loads that name's map texture, and also reads the
 * PNG's raw bytes when the file exists under Application.dataPath. Init must run exactly once
 * before any lookup, because the maps are static, Add throws on repeated ids or names, and IsRoad
 * uses the list that Init creates.
 */
using System.Collections.Generic;
using System.IO;

using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
	public class TileManager {
	
		public const int SpawnTile = 5;
		public const int BaseTile = 4;
		
		private static List<int> roadTiles;
		
		static Dictionary<int, string> tilesById = new Dictionary<int, string>();
		static Dictionary<string, int> tilesByName = new Dictionary<string, int>();
		static Dictionary<int, Material> tileMaterials = new Dictionary<int, Material>();
		static Dictionary<int, Texture2D> tileTextures = new Dictionary<int, Texture2D>();
		static Dictionary<int, byte[]> tileTexturesRaw = new Dictionary<int, byte[]>();

		public static Dictionary<int, Material> TileMaterials{
			get{
				return tileMaterials;
			}
		}
		
		public static Dictionary<int, Texture2D> TileTextures{
			get{
				return tileTextures;
			}
		}

		public static Dictionary<int, byte[]> TileTexturesRaw{
			get{
				return tileTexturesRaw;
			}
		}

		public static Material GetMaterialById(int id) {
			// Loads from Resources on every call, which returns null when no "<name>Mat" material
			// exists; an unknown id throws KeyNotFoundException.
			return Resources.Load("Materials/Map/" + tilesById[id] + "Mat") as Material;
		}

		public static Material GetMaterialByName(string name) {
			return Resources.Load("Materials/Map/" + name + "Mat") as Material;
		}

		public static void Init() {
			string path = "Levels/tileset";
			
			TextAsset tileDesc = Resources.Load(path) as TextAsset;
			
			MemoryStream ms = new MemoryStream(tileDesc.bytes);
			
			using (TextReader reader = new StreamReader(ms)) {
				string line;
				while ((line = reader.ReadLine()) != null) {
					string[] words = line.Split(' ');
					// Lines that do not split into exactly two words on a single space are
					// skipped; a non-numeric id makes int.Parse throw.
					if (words.Length == 2) {
						int id = int.Parse(words[0]);
						string name = words[1];
					
						tilesById.Add(id, name);
						tilesByName.Add(name, id);
						
						tileTextures.Add(id, Resources.Load("Textures/Map/" + name) as Texture2D);
						
						// Load texture raw bytes.
						string texturePath = Application.dataPath + "/Resources/Textures/Map/" + name + ".png";
						if (File.Exists(texturePath)) {
							tileTexturesRaw.Add(id, File.ReadAllBytes(texturePath));
						}
					}
				}
			}
			
			roadTiles = new List<int>();
			// Road tiles are ids 14 through 25; the upper bound 26 is excluded.
			for (int i = 14; i < 26; ++i) {
				roadTiles.Add(i);
			}
		}

		public static bool IsRoad(int tileId) {
			return roadTiles.Contains(tileId);
		}

		public static int GetTileIdByName(string tileName) {
			return tilesByName[tileName];
		}

		public static string GetTileNameById(int tileId) {
			return tilesById[tileId];
		}
	}
}
