/*
 * Drives a snake unit that leaves its resting spot on the tree, crawls toward its target and
 * strikes it once close. Setting Tree fixes the resting place and loads the stats, and Start then
 * puts the snake there. PickTarget fills Target from the tree's detector. Update moves the snake
 * at a fixed speed toward TargetPos, which is the resting place when no target is set. The
 * animator bools enemyVisible and nearTarget hold the movement state, and EagleAttack applies the
 * damage to the current target.
 */
using System;
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
	public class SnakeUnit : MonoBehaviour
	{
		/// <summary>
		/// Assigned only in Start. Both animator-backed properties and Update depend on it, so
		/// nothing may use them earlier.
		/// </summary>
		private Animator anim;
		/// <summary>
		/// Snake's resting place.
		/// </summary>
		private Vector3 restingPlace;
		/// <summary>
		/// Is this guy attacking to enemy?
		/// </summary>
		private bool isIDle;
		/// <summary>
		/// Attack from this far.
		/// </summary>
		private float attackDistance = 6;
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
		/// True if close enough to the target to attack
		/// </summary>
		private bool nearTarget
		{
			get
			{
				return this.anim.GetBool("nearTarget");
			}
			set
			{
				this.anim.SetBool("nearTarget", value);
			}
		}


		#region Unit interface

		private int currentUpgradeLevel;
		public int CurrentUpgradeLevel
		{
			get { return this.currentUpgradeLevel; }
		}

		/// <summary>
		/// Stored as int, so SetProperties truncates table values: an attack speed of 1.5 becomes
		/// 1.
		/// </summary>
		private int attackSpeed;
		public int AttackSpeed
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
			get { return UnitTypes.U_Snake; }
		}

		public bool IsIdle
		{
			get { return this.isIDle; }
		}

		private int range;

		public int Range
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

				// Set snake resting place
				this.restingPlace = this.tree.transform.parent.position + new Vector3(-1.7f, 12.3255f, 2.866f);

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
			this.isIDle = false;
			this.anim = this.GetComponent<Animator>();
			this.transform.position = this.restingPlace;
		}

		public void SetProperties()
		{
			Level level = LevelManager.CurrentLevel;
			// Every stat is cast to int, unlike the float range and attack speed used by the other
			// units. A table range of 7.8 therefore gives 7. No item bonuses are added.
			this.damage = (int)level.upgradeLevels[this.currentUpgradeLevel][this.UnitType][UnitPropertyTypes.UP_Damage];
			this.range = (int)level.upgradeLevels[this.currentUpgradeLevel][this.UnitType][UnitPropertyTypes.UP_Range];
			this.armorPen = (int)level.upgradeLevels[this.currentUpgradeLevel][this.UnitType][UnitPropertyTypes.UP_ArmorPen];
			this.attackSpeed = (int)level.upgradeLevels[this.currentUpgradeLevel][this.UnitType][UnitPropertyTypes.UP_AttackSpeed];
		}

		/// <summary>
		/// Only flags that an enemy is visible. Target stays unchanged until PickTarget or WakeUp
		/// runs.
		/// </summary>
		public void OnEnemyInRange(EnemyController enemy)
		{
			this.enemyVisible = true;
		}

		/// <summary>
		/// A target is chosen again only when the enemy that left is the current one. Other enemies
		/// leaving have no effect.
		/// </summary>
		public void OnEnemyOutRange(EnemyController enemy)
		{
			if (enemy == this.Target)
			{
				this.PickTarget();
			}
		}

		private void Update()
		{
			// While nearTarget is true this whole block is skipped, so the snake holds its
			// position and facing.
			if (!this.nearTarget)
			{
				this.TurnToTarget();
				// MoveTowards never overshoots, and the step is 50 units per second. At a
				// deltaTime of 0.02 the snake advances 1 unit per frame toward the target or its
				// resting place.
				this.transform.position = Vector3.MoveTowards(this.transform.position,
				                                              this.TargetPos,
				                                              Time.deltaTime * 50);
				
				// Distance is measured after the move, and only while an enemy is visible.
				if (this.enemyVisible)
				{
					if (this.nearTarget)
					{
						if (this.DistanceToTarget > this.attackDistance)
						{
							this.nearTarget = false;
						}
					}
					else if (this.DistanceToTarget < this.attackDistance)
					{
						this.nearTarget = true;
					}
					else
					{
						this.nearTarget = false;
					}
				}
			}
		}

		public void TurnToTarget()
		{
			// Rotates the whole snake. With no target it faces the resting place.
			this.transform.LookAt(this.TargetPos);
		}

		public void PickTarget()
		{
			this.Target = this.Detector.GetNextEnemy();

			// When there is no target, DistanceToTarget measures to the resting place.
			// enemyVisible is cleared only if the snake is already within 2 units of home; at 10
			// units away it stays true, so Update keeps moving the snake back.
			if (this.Target == null && this.DistanceToTarget < 2)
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
			this.PickTarget();
		}

		public void Sleep()
		{
		}

		public void Upgrade()
		{
			this.currentUpgradeLevel++;
			this.SetProperties();
		}

		private void EagleAttack()
		{
			// Hits the current target with the snake's damage and armor penetration. With no
			// target it does nothing.
			if (this.Target != null)
			{
				this.Target.GetHit(this.damage, this.ArmorPen);
			}
		}
	}
}
