/*
 * Deals area damage once per second to every living enemy inside the tree's detector, rather than
 * chasing a single target. Assigning Tree moves the hive onto the tree's parent position and loads
 * stats. OnEnemyInRange starts a repeating DoAreaDamage timer and the hive's audio, and
 * OnEnemyOutRange stops the timer once the detector reports no objects. The targeting, waking and
 * sleeping methods have empty bodies, and IsIdle is constantly true.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Fenledex.DefendersOfTheForest
{
	public class BeeHiveUnit : MonoBehaviour, IUnit
	{
		#region IUnit implementation
		
		/// <summary>
		/// Reused buffer, cleared before and after each pulse, so it holds no enemy references
		/// between pulses.
		/// </summary>
		List<EnemyController> enemiesSnapshot = new List<EnemyController>();
		
		int currentUpgradeLevel;
		float attackSpeed;
		int damage;
		
		EnemyController target;
		
		float range;
		
		int armorPen;
		
		TreeController tree;
		
		public int CurrentUpgradeLevel
		{
			get {return currentUpgradeLevel;}
		}
		
		public float AttackSpeed
		{
			get {return attackSpeed;}
		}
		
		public int Damage
		{
			get {return damage;}
		}
		
		public EnemyController Target
		{
			get {return target;}
			set {target = value;}
		}
		
		public UnitTypes UnitType
		{
			get { return UnitTypes.U_BeeHive; }
		}
		
		public bool IsIdle
		{
			get { return true; }
		}
		
		public float Range
		{
			get{return range;}
		}
		
		public int ArmorPen
		{
			get{return armorPen;}
		}
		
		public TreeController Tree
		{
			get { return tree; }
			set
			{
				tree = value;
				
				transform.position = tree.transform.parent.position;
				SetProperties();
			}
		}
		
		public DetectorController Detector
		{
			get{ return tree.Detector;}
		}
		#endregion
		
		#region IUnit interface implementation
		public Transform Transform
		{
			get { return transform;}
		}
		#endregion
		
		void Awake ()
		{
		}
		
		// Use this for initialization
		void Start ()
		{			
		}
		
		
		/// <summary>
		/// The IsInvoking check stops repeated OnEnemyInRange calls from stacking timers; three
		/// enemies entering still give one pulse per second. The first pulse fires at once because
		/// the delay is 0.
		/// </summary>
		void EnableDamage( bool enable)
		{
			if(enable)
			{
				if( ! IsInvoking( "DoAreaDamage" ))
				{
					InvokeRepeating("DoAreaDamage",0,1f);
				}
			}
			else
			{
				CancelInvoke("DoAreaDamage");
			}
		}
		
		/// <summary>
		/// Range is kept as a float without truncation and gets no currency bonus. The pulse
		/// interval comes from EnableDamage, not from attackSpeed.
		/// </summary>
		public void SetProperties()
		{
			Level level = LevelManager.CurrentLevel;
			
			damage = (int)level.upgradeLevels[currentUpgradeLevel][UnitType][UnitPropertyTypes.UP_Damage];
			range = level.upgradeLevels[currentUpgradeLevel][UnitType][UnitPropertyTypes.UP_Range];
			armorPen = (int)level.upgradeLevels[currentUpgradeLevel][UnitType][UnitPropertyTypes.UP_ArmorPen];
			attackSpeed = level.upgradeLevels[currentUpgradeLevel][UnitType][UnitPropertyTypes.UP_AttackSpeed];
			
			float uDamage = CurrencyManager.Current.GetTotalStats(Level.UnitNames[UnitType], "Damage");
			damage += (int) uDamage ;
			
			float uArmorPen = CurrencyManager.Current.GetTotalStats(Level.UnitNames[UnitType], "ArmorPen");
			armorPen += (int) uArmorPen;
		}	
		
		
		public void OnEnemyInRange(EnemyController enemy)
		{
			EnableDamage(true);
			
			if(HedeSettings.Sound)
			{
				AudioSource source = GetComponent<AudioSource>();
				// The check keeps the sound from restarting when several enemies enter while it is
				// still playing.
				if(!source.isPlaying)
				{
					source.Play();
				}
			}
		}
		
		public void OnEnemyOutRange(EnemyController enemy)
		{
			// The timer stops only when the detector's area is empty, not whenever a single enemy
			// leaves.
			if(Detector.ObjectsInArea.Count == 0)
			{
				EnableDamage(false);
			}
				
		}
		
		void DoAreaDamage()
		{
			// clear
			enemiesSnapshot.Clear();
			
			// snapshot needed because a hit may remove a dead unit from the area
			foreach(EnemyController e in Detector.ObjectsInArea.Values)
			{
				enemiesSnapshot.Add(e);
			}
			
			// Enemies in the snapshot that are already dead are skipped, so each pulse hits only
			// living ones.
			foreach(EnemyController  e in enemiesSnapshot)
			{
				if(!e.IsDead)
				{
					e.GetHit(damage,armorPen);
				}
			}
			
			enemiesSnapshot.Clear();
		}
			
		public void PickTarget()
		{
			//bee hive will never call pick target, only detector
		}
		
		public void WakeUp()
		{
		}
		
		public void Sleep()
		{	
		}
		
		public void Upgrade()
		{
			currentUpgradeLevel++;
			SetProperties();
		}
	}
}
