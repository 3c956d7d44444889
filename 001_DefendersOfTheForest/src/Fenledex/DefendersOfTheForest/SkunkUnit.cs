/*
 * Runs a skunk unit that poisons and slows enemies while they are inside its tree's detector area.
 * Setting Tree fixes the skunk's resting place and loads its stats, and Start then moves the skunk
 * there and prepares the poison particles. The enter and leave callbacks start a damage-over-time
 * effect and a slow on each enemy. The id of each slow is kept so exactly that slow can be removed
 * when the enemy leaves. The animator bool enemyVisible carries the skunk's visible state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
	public class SkunkUnit : MonoBehaviour, IUnit
	{
		/// <summary>
		/// Assigned only in Start. enemyVisible reads and writes through it, so the enemy callbacks
		/// and PickTarget need Start to have run first.
		/// </summary>
		private Animator anim;
		/// <summary>
		/// Skunk's resting place.
		/// </summary>
		private Vector3 restingPlace;
		/// <summary>
		/// Is this guy attacking to enemy?
		/// </summary>
		private bool isIDle;
		/// <summary>
		/// True if there is an enemy in visible area
		/// </summary>
		private bool enemyVisible
		{
			get
			{
				return this.anim.GetBool("enemyVisible");
			}
			set
			{
				this.anim.SetBool("enemyVisible", value);
			}
		}

		/// <summary>
		/// Maps each enemy currently slowed by this skunk to the id returned by its ApplySlow call.
		/// An enemy can be present only once, because Dictionary.Add throws on a duplicate key.
		/// </summary>
		private Dictionary<EnemyController, int> slows;
		/// <summary>
		/// The "body" child. TurnToTarget rotates only this part, not the root transform.
		/// </summary>
		private Transform body;
		private ParticleSystem poison;

		#region Unit interface

		private int currentUpgradeLevel;
		public int CurrentUpgradeLevel
		{
			get { return this.currentUpgradeLevel; }
		}

		private float attackSpeed;
		public float AttackSpeed
		{
			get { return this.attackSpeed; }
		}

		private int damage;
		public int Damage
		{
			get { return this.damage; }
		}

		private EnemyController target;

		public EnemyController Target
		{
			get
			{
				return this.target;
			}

			set
			{
				this.target = value;
			}
		}


		/// <summary>
		/// Falls back to the resting place when there is no target, so turning or measuring
		/// distance with no target points the skunk home.
		/// </summary>
		private Vector3 TargetPos
		{
			get
			{
				if (this.Target == null)
				{
					return this.restingPlace;
				}

				return this.Target.transform.position;
			}
		}

		private float DistanceToTarget
		{
			get
			{
				return (this.TargetPos - this.transform.position).magnitude;
			}
		}



		public UnitTypes UnitType
		{
			get { return UnitTypes.U_Skunk; }
		}

		/// <summary>
		/// isIDle is set only in Start, and only to false.
		/// </summary>
		public bool IsIdle
		{
			get { return this.isIDle; }
		}

		private float range;

		public float Range
		{
			get { return this.range; }
		}

		private int armorPen;

		public int ArmorPen
		{
			get { return this.armorPen; }
		}

		private TreeController tree;

		public TreeController Tree
		{
			get { return this.tree; }
			set
			{
				this.tree = value;

				// Set skunk resting place
				this.restingPlace = this.tree.transform.parent.position + new Vector3(-1.7f, 11, 2.866f);

				// Upgrade properties
				this.SetProperties();
			}
		}

		public DetectorController Detector
		{
			get { return this.tree.Detector; }
		}

		public Transform Transform
		{
			get { return this.transform; }
		}
		#endregion

		private void Start()
		{
			// Setup position
			this.poison = transform.FindChild("poison").GetComponent<ParticleSystem>();
			// Stopping and clearing the particles leaves no visible poison until the first enemy
			// enters range.
			this.poison.Stop();
			this.poison.Clear();

			this.isIDle = false;
			this.anim = this.GetComponent<Animator>();
			this.transform.position = this.restingPlace;
			this.slows = new Dictionary<EnemyController, int>();

			this.body = transform.FindChild("body");
		}

		/// <summary>
		/// Base values come from the level's upgrade table at the current upgrade level, and item
		/// totals for Damage and Range are added on top. For example, a base damage of 10 with an
		/// item total of 2.7 gives 12 after truncation, while the range bonus is added unrounded.
		/// </summary>
		public void SetProperties()
		{
			// Get current level
			Level level = LevelManager.CurrentLevel;

			// Set unit properties based on current upgrade level
			this.damage = (int)level.upgradeLevels[this.currentUpgradeLevel][this.UnitType][UnitPropertyTypes.UP_Damage];
			this.range = level.upgradeLevels[this.currentUpgradeLevel][this.UnitType][UnitPropertyTypes.UP_Range];
			this.armorPen = (int)level.upgradeLevels[this.currentUpgradeLevel][this.UnitType][UnitPropertyTypes.UP_ArmorPen];
			this.attackSpeed = level.upgradeLevels[this.currentUpgradeLevel][this.UnitType][UnitPropertyTypes.UP_AttackSpeed];

			// Fetch item stats
			float addedDamage = CurrencyManager.Current.GetTotalStats(Level.UnitNames[this.UnitType], "Damage");
			this.damage += (int)addedDamage;

			float addedRange = CurrencyManager.Current.GetTotalStats(Level.UnitNames[this.UnitType], "Range");
			this.range += addedRange;
		}

		public void OnEnemyInRange(EnemyController enemy)
		{
			if (!this.poison.isPlaying)
			{
				this.poison.Play();
			}

			this.enemyVisible = true;

			// The values are passed at the moment of entry, so a later Upgrade does not alter the
			// effect already applied to enemies inside the area.
			enemy.ApplyDOT(this.damage, this.armorPen, this.attackSpeed);

			int slowId = enemy.ApplySlow(0.3f);
			// The id is stored so OnEnemyOutRange can remove this exact slow and leave slows from
			// other sources alone.
			this.slows.Add(enemy, slowId);
		}

		public void OnEnemyOutRange(EnemyController enemy)
		{
			// Stop the drop of slow
			int stopId = this.slows[enemy];
			// The indexer throws if this enemy was never registered by OnEnemyInRange, so enter
			// and leave calls must come in pairs.
			enemy.RemoveSlow(stopId);
			this.slows.Remove(enemy);

			// The poison stops and the skunk heads back to rest only once the detector reports no
			// objects left in its area.
			if (this.Detector.ObjectsInArea.Count == 0)
			{
				this.poison.Stop();

				// Go to resting place
				this.enemyVisible = false;
			}

		}

		private void Update()
		{
		}

		public void TurnToTarget()
		{
			this.body.LookAt(this.TargetPos);

		}

		/// <summary>
		/// Takes the detector's next enemy as the target and mirrors whether one was found into
		/// enemyVisible. It does not touch the poison effect or the slows.
		/// </summary>
		public void PickTarget()
		{
			this.Target = this.Detector.GetNextEnemy();

			if (this.Target == null)
			{
				this.enemyVisible = false;
			}
			else
			{
				this.enemyVisible = true;
			}
		}

		public void WakeUp()
		{
		}

		public void Sleep()
		{
		}

		public void Upgrade()
		{
			// Only the stored stats change here. Damage-over-time effects and slows already
			// applied keep the values they received on entry.
			this.currentUpgradeLevel++;
			this.SetProperties();
		}
	}
}
