/*
 * Holds one enemy's combat stats. Create copies them for a given enemy type out of the current
 * level's enemy table.
 */
using UnityEngine;
using System;

namespace Fenledex.DefendersOfTheForest
{
	public class EnemyInfo
	{
		public int Hp;
		public float Speed;
		public int Damage;
		public int Armor;
		public int Hope;
		public EnemyTypes Type;
		
		public EnemyInfo()
		{
			this.Hp = 0;
			this.Speed = 0;
			this.Damage = 0;
			this.Armor = 0;
			this.Hope = 0;
		}

		public static EnemyInfo Create(EnemyTypes type)
		{
			EnemyInfo ei = new EnemyInfo();
			var enemies = LevelManager.CurrentLevel.enemies;

			ei.Type = type;
			// The int casts truncate toward zero, so a table value of 4.9 becomes 4. Speed is the
			// only stat that keeps its fraction.
			ei.Armor = (int)enemies[type][EnemyPropertyTypes.E_Armor];
			ei.Speed = enemies[type][EnemyPropertyTypes.E_Speed];
			ei.Hp = (int)enemies[type][EnemyPropertyTypes.E_HP];
			ei.Damage = (int)enemies[type][EnemyPropertyTypes.E_Damage];
			ei.Hope = (int)enemies[type][EnemyPropertyTypes.E_Hope];
			
			return ei;
			
		}
	}
}
