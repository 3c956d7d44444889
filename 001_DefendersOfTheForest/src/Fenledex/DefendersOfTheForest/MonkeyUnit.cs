using System;
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
	/// <summary>
	/// Defender that throws bullets at one target at a time, re-targeting through the tree's
	/// detector when that target dies or leaves range.
	/// </summary>
	public class MonkeyUnit : MonoBehaviour, IUnit
	{
		private float frequency;
		private GameObject bulletBP;
		private Vector3 bulletPos;
		private int currentUpgradeLevel;
		private float attackSpeed;
		private int damage;
		private EnemyController target;
		private float range;
		private int armorPen;
		private TreeController tree;
		private Animator anim;

		private void Start()
		{
			if (HedeSettings.Sound)
			{
				GetComponent<AudioSource>().PlayOneShot(SoundPlayer.Sounds["monkeyAttack"]);
			}
			anim = GetComponent<Animator>();
			// The bullet prefab is loaded here, so Throw must not run before Start.
			bulletBP = Resources.Load("Prefabs/BulletPrefab") as GameObject;
			// Setting IsIdle to true only cancels any pending Shoot; shooting starts when an enemy
			// enters range.
			IsIdle = true;
		}

		public void SetProperties()
		{
			// Get current level
			Level level = LevelManager.CurrentLevel;

			// Set unit properties based on current upgrade level
			this.damage = (int)level.upgradeLevels[this.currentUpgradeLevel][this.UnitType][UnitPropertyTypes.UP_Damage];
			// Stats are rebuilt from the level's table for the current upgrade level, so item
			// bonuses below are added once per call and never accumulate.
			this.range = level.upgradeLevels[this.currentUpgradeLevel][this.UnitType][UnitPropertyTypes.UP_Range];
			this.armorPen = (int)level.upgradeLevels[this.currentUpgradeLevel][this.UnitType][UnitPropertyTypes.UP_ArmorPen];
			this.attackSpeed = level.upgradeLevels[this.currentUpgradeLevel][this.UnitType][UnitPropertyTypes.UP_AttackSpeed];

			// Fetch item stats
			float addedDamage = CurrencyManager.Current.GetTotalStats(Level.UnitNames[this.UnitType], "Damage");
			// Item bonuses are truncated to int, so a bonus of 2.7 adds 2 damage.
			this.damage += (int)addedDamage;

			float addedAttackSpeed = CurrencyManager.Current.GetTotalStats(Level.UnitNames[this.UnitType], "AttackSpeed");
			// attackSpeed is the repeat interval for Shoot, so adding to it lengthens the time
			// between shots.
			this.attackSpeed += addedAttackSpeed;

			float addedArmorPen = CurrencyManager.Current.GetTotalStats(Level.UnitNames[this.UnitType], "ArmorPen");
			this.armorPen += (int)addedArmorPen;
		}

		public void OnEnemyInRange(EnemyController enemy)
		{
			// Do not shoot an enemy if a new one appears
			if (this.target == null)
			{
				// Ser enemy target to the enemy new in range
				this.target = enemy;

				// Register on its death event to be able get to a new target
				enemy.DeathEvent += HandleEnemyDeathEvent;

				// Start shooting the enemy
				this.IsIdle = false;
			}
		}

		/// <summary>
		/// Also used when the target leaves range, so the death subscription is dropped in both
		/// cases before a new target is picked.
		/// </summary>
		void HandleEnemyDeathEvent(EnemyController sender)
		{
			// Unsubscribe from the death event of the enemy
			sender.DeathEvent -= HandleEnemyDeathEvent;

			PickTarget();
		}

		public void OnEnemyOutRange(EnemyController enemy)
		{
			// Make sure he was the last one I was shooting
			if (enemy == this.target)
			{
				// Treated like a death: unsubscribe, then pick the next enemy or go idle.
				this.HandleEnemyDeathEvent(enemy);
			}
		}

		private void Update()
		{
			if (this.Target != null)
			{
				// Only the yaw follows the target; x and z keep their previous values and the
				// model is offset by 90 degrees.
				Vector3 eulerRotation = this.transform.rotation.eulerAngles;
				this.transform.LookAt(Target.transform.position);
				this.transform.rotation = Quaternion.Euler(eulerRotation.x,
				                                           this.transform.rotation.eulerAngles.y + 90,
				                                           eulerRotation.z);
			}
		}

		/// <summary>
		/// The target is subscribed to only when found; with no enemy left the unit stops shooting.
		/// </summary>
		public void PickTarget()
		{
			// Try grabbing a new target
			this.Target = this.Detector.GetNextEnemy();

			// If there is not another enemy in area
			if (!this.Target)
			{
				// Stop shooting
				this.IsIdle = true;
			}
			else // There is another enemy in area
			{
				// Subscribe to its death event, so you can get a new target when it dies
				this.Target.DeathEvent += HandleEnemyDeathEvent;

				// Start shooting it
				this.IsIdle = false;
			}
		}

		public void WakeUp()
		{
			this.PickTarget();
		}

		public void Upgrade()
		{
			this.currentUpgradeLevel++;
			this.SetProperties();
			// A monkey that is shooting starts again, so the new interval applies at once.
			if (!this.IsIdle)
			{
				this.IsIdle = true;
				this.IsIdle = false;
			}
		}

		public void Sleep()
		{
		}

		private void Shoot()
		{
			anim.SetTrigger("shoot");
		}

		// called by animation (moving pointer)
		private void Throw()
		{
			anim.ResetTrigger("shoot");
			// The bullet spawns 16 units above the monkey.
			this.bulletPos = this.transform.position + Vector3.up * 16;
			GameObject bulletObj = GameObject.Instantiate(this.bulletBP, this.bulletPos, Quaternion.identity) as GameObject;
			BulletController bullet = bulletObj.GetComponent<BulletController>();
			// Uses the target held at throw time, which may have changed since Shoot was
			// triggered.
			bullet.SetInfo(this.target, this);
		}

		// Getters & Setters
		#region
		public int CurrentUpgradeLevel
		{
			get { return this.currentUpgradeLevel; }
		}

		public float AttackSpeed
		{
			get { return this.attackSpeed; }
		}

		public int Damage
		{
			get { return this.damage; }
		}

		public EnemyController Target
		{
			get { return this.target; }
			set
			{
				this.target = value;
			}
		}

		public UnitTypes UnitType
		{
			get { return UnitTypes.U_Monkey; }
		}

		public bool IsIdle
		{
			get
			{
				// Idle means no Shoot is scheduled; there is no separate flag.
				return !IsInvoking("Shoot");
			}

			set
			{
				// Start
				if (!value)
				{
					// Guard keeps a second InvokeRepeating from being added when already shooting,
					// which would double the fire rate.
					if (this.IsIdle)
					{
						// Interval is read once here; Upgrade stops and starts the shooting.
						this.InvokeRepeating("Shoot", 0, this.attackSpeed);
					}
				}
				else // Stop
				{
					// Stop shooting
					this.CancelInvoke("Shoot");
				}
			}
		}

		public float Range
		{
			get { return this.range; }
		}

		public int ArmorPen
		{
			get { return this.armorPen; }
		}
		public TreeController Tree
		{
			get { return this.tree; }
			set
			{
				this.tree = value;
				// Placing on a tree also positions the monkey at a fixed offset from the tree's
				// parent and recalculates its stats.
				transform.position = this.tree.transform.parent.position + new Vector3(1.29976f, 3, -3.50641f);

				// Upgrade properties
				this.SetProperties();
			}
		}

		public Transform Transform
		{
			get { return this.transform; }
		}

		public DetectorController Detector
		{
			get { return this.tree.Detector; }
		}
		#endregion
	}
}
