/*
 * Data for one level: starting values, growth and spawn rates, per-unit upgrade property tables,
 * per-enemy property tables, the allowed animals, a map and the enemy waves. It also holds the
 * player's progress on it: score, play count, coins and play time. A new level starts locked and
 * unplayed with a 10-cell map, and DetectEnemyHPLimits derives the HP range from the enemy tables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Fenledex.DefendersOfTheForest{
	public class Level{
		
		/// <summary>
		/// Static, so every Level shares one unit-name table.
		/// </summary>
		public static Dictionary<UnitTypes,string> UnitNames = new Dictionary<UnitTypes, string>();

		public string name;
		public int order;
		
		//Level Properties
		private int startHope;
		private int startSeed;
		private float seedGrowSpeed ;
		private float treeGrowSpeed;
		private float spawnRate;
		private float spawnDelay;
		private short maxCoins;
		
		/// <summary>
		/// A list of tables, each mapping a unit type to its property values.
		/// </summary>
		public List<Dictionary<UnitTypes, Dictionary<UnitPropertyTypes,float>>> upgradeLevels =  new List<Dictionary<UnitTypes, Dictionary<UnitPropertyTypes,float>>>();
		public Dictionary<EnemyTypes, Dictionary<EnemyPropertyTypes,float>> enemies =  new Dictionary<EnemyTypes, Dictionary<EnemyPropertyTypes,float>>();
		private List<UnitTypes> allowedAnimals = new List<UnitTypes>();
		private int maxEnemyHP;
		private int minEnemyHP;
		
		private LevelMap map;
		private List<List<EnemyTypes>> waves; //Spawning enemies
		
		private bool isFinished;
		private bool isLocked;
		private int score;
		private int playCount;
		private int gainedLastCoins;
		private int gainedTotalCoins;
		private float totalPlayDuration;
		
		public int StartHope{
			get{
				return startHope;
			}
			set{
				startHope = value;
			}
		}
		public int StartSeed{
			get{
				return startSeed;
			}
			set{
				startSeed = value;
			}
		}
		
		public float SeedGrowSpeed{
			get{
				return seedGrowSpeed;
			}
			set{
				seedGrowSpeed = value;
			}
		}
		public float TreeGrowSpeed{
			get{
				return treeGrowSpeed;
			}
			set{
				treeGrowSpeed = value;
			}
		}
		
		public float SpawnRate{
			get{
				return spawnRate;
			}
			set{
				spawnRate = value;
			}
		}
		
		public float SpawnDelay{
			get{
				return spawnDelay;
			}
			set{
				spawnDelay = value;
			}
		}
		public short MaxCoins{
			get{
				return maxCoins;
			}
			set{
				maxCoins = value;
			}
		}
		public int MaxEnemyHP{
			get{
				return maxEnemyHP;
			}
		}
		public int MinEnemyHP{
			get{
				return minEnemyHP;
			}
		}

		public List<UnitTypes> AllowedAnimals{
			get{
				return allowedAnimals;
			}
		}
		public LevelMap Map{
			get{
				return map;
			}
			set{
				map = value;
			}
		}
		public List<List<EnemyTypes>> Waves{
			get{
				return waves;
			}
			set{
				waves = value;
			}
		}
		
		public bool IsFinished{
			get{
				return isFinished;
			}
			set{
				isFinished = value;
			}
		}
		
		public bool IsLocked{
			get{
				return isLocked;
			}
			set{
				isLocked = value;
			}
		}
		public int Score{
			get{
				return score;
			}
			set{
				score = value;
			}
		}
		
		public int  PlayCount{
			get{
				return playCount;
			}
			set{
				playCount = value;
			}
		}
		public int  GainedLastCoins{
			get{
				return gainedLastCoins;
			}
			set{
				gainedLastCoins = value;
			}
		}
		public int  GainedTotalCoins{
			get{
				return gainedTotalCoins;
			}
			set{
				gainedTotalCoins = value;
			}
		}
		public float TotalPlayDuration{
			get{
				return totalPlayDuration;
			}
			set{
				totalPlayDuration = value;
			}
		}
		
		/// <summary>
		/// Needs an enemies entry for every EnemyTypes value from E_LumberJackWithAxe up to E_END,
		/// or the lookup throws, and it needs at least two positive HP values. HP of zero or less
		/// is skipped. Example: HP 0, 40, 10, 500 and 200 sort to 10, 40, 200, 500, so min is 10
		/// and max is 200, the second largest.
		/// </summary>
		public void DetectEnemyHPLimits ()
		{
			List<int> HPlist = new List<int>();
			
			for(EnemyTypes i = EnemyTypes.E_LumberJackWithAxe; i != EnemyTypes.E_END; i++){
				int hp = (int)this.enemies[i][EnemyPropertyTypes.E_HP];
				if(hp > 0){
					HPlist.Add(hp);
				}
			}
			
			HPlist.Sort();
			//Very weak and dull boss is not taken into account
			this.maxEnemyHP = HPlist[HPlist.Count-2];
			this.minEnemyHP = HPlist[0];
		}
		
		public Level(){
			map = new LevelMap (10,new Vector3(10,1,10));
			waves = new List<List<EnemyTypes>>();
			playCount = 0;
			score = 0;
			
			isFinished = false;
			
			gainedLastCoins = 0;
			gainedTotalCoins = 0;
			totalPlayDuration = 0;
			
			isLocked = true;
		}
	
		/// <summary>
		/// The nested initializer has no new, so it sets GridSize and CellSize on the LevelMap the
		/// constructor already made and does not replace it.
		/// </summary>
		public static Level Create(Vector3 sGridSize,float cellSize){
			return new Level(){
				Map = {
					GridSize = sGridSize,
					CellSize = cellSize
				}
			};
		}
		
	}
}
