using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
    /// <summary>
    /// Shared resources: the animal icons and the tiles once for the game, and the tree and unit
    /// prefabs of each upgrade level for the current level.
    /// </summary>
    public class ResourceManager
    {
        public static Dictionary<UnitTypes, Texture2D> AnimalIcons = new Dictionary<UnitTypes, Texture2D>();
        public static Dictionary<UnitTypes, Texture2D> AnimalIconsGrayscale = new Dictionary<UnitTypes, Texture2D>();
        /// <summary>
        /// Indexed by upgrade level, then by unit type.
        /// </summary>
        public static List<Dictionary<UnitTypes, GameObject>> UnitPrefabs = new List<Dictionary<UnitTypes, GameObject>>();

        /// <summary>
        /// Unit names come from the enum, since LevelManager.Init, which fills Level.UnitNames,
        /// runs after this.
        /// </summary>
        public static void GeneralInit()
        {
            foreach (UnitTypes type in Enum.GetValues(typeof(UnitTypes)))
            {
                string icon = "Textures/iconset/" + type.ToString().Substring(2).ToLower();
                AnimalIcons[type] = Resources.Load(icon) as Texture2D;
                AnimalIconsGrayscale[type] = Resources.Load(icon + "_gray") as Texture2D;
            }
            TileManager.Init();
        }

        public static void LevelInit()
        {
            Level level = LevelManager.CurrentLevel;
            UnitPrefabs.Clear();
            for (int i = 0; i < level.upgradeLevels.Count; i++)
            {
                Dictionary<UnitTypes, GameObject> prefabs = new Dictionary<UnitTypes, GameObject>();
                prefabs.Add(UnitTypes.U_Tree, Resources.Load("Prefabs/Units/Tree") as GameObject);
                foreach (UnitTypes type in level.AllowedAnimals)
                {
                    prefabs.Add(type, Resources.Load("Prefabs/Units/" + Level.UnitNames[type]) as GameObject);
                }
                UnitPrefabs.Add(prefabs);
            }
        }
    }
}
