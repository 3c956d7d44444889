/*
 * Drives a unit with two Animator booleans, enemyVisible and nearTarget, in the eagle's pattern
 * but with simpler rules. It moves toward TargetPos every frame unless nearTarget is set, and
 * while an enemy is visible it toggles nearTarget around attackDistance. Assigning Tree sets the
 * resting place and loads integer stats from the level table, without currency bonuses. Start
 * moves the unit to that resting place.
 */
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
	public class GorilllaUnit : MonoBehaviour
	{
		
		Animator anim;
		
		Vector3 restingPlace;
		
		bool enemyVisible
		{
			get{return anim.GetBool("enemyVisible");}
			set{anim.SetBool("enemyVisible",value);}
		}
		
		/// <summary>
		/// Unlike the eagle's nearTarget, setting this leaves the Animator speed unchanged.
		/// </summary>
		bool nearTarget
		{
			get{return anim.GetBool("nearTarget");}
			set{anim.SetBool("nearTarget",value);}
		}
		
		/// <summary>
		/// Only Start assigns this, setting it to false, so IsIdle reports false after Start.
		/// </summary>
		bool isIDle;
		
		int currentUpgradeLevel;
		int attackSpeed;
		int damage;
		
		
		float attackDistance = 6.0f;
		
		EnemyController target;
		
		int range;
		
		int armorPen;
		
		TreeController tree;
		
		// properties
		public int CurrentUpgradeLevel
		{
			get {return currentUpgradeLevel;}
		}
		
		public int AttackSpeed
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
		
		Vector3 TargetPos
		{
			get
			{
				if(Target == null)
				{
					return restingPlace;
				}
				else
				{
					return Target.transform.position;
				}
			}
		}
		
		float DistanceToTarget
		{
			get{ return (TargetPos - transform.position).magnitude; }
		}
		
		public UnitTypes UnitType
		{
			get { return UnitTypes.U_Gorilla; }
		}
		
		public bool IsIdle
		{
			get { return isIDle; }
		}
		
		public int Range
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
				
				// offset makes individual positions for animals of the same type
				restingPlace = tree.transform.parent.position + new Vector3(-1.7f,12.3255f,2.866f);
				SetProperties();
			}
		}
		
		public DetectorController Detector
		{
			get{ return tree.Detector;}
		}
		
		public Transform Transform
		{
			get { return transform;}
		}
		
		
		// Use this for initialization
		void Start ()
		{
			isIDle = false;
			
			// save a ref
			anim =GetComponent<Animator>();
			
			transform.position = restingPlace;
		}
		
		
		/// <summary>
		/// Every stat, attackSpeed included, is cast to int, so a table value of 1.5 becomes 1.
		/// </summary>
		public void SetProperties()
		{
			Level level = LevelManager.CurrentLevel;

			damage = (int)level.upgradeLevels[currentUpgradeLevel][UnitType][UnitPropertyTypes.UP_Damage];
			range = (int)level.upgradeLevels[currentUpgradeLevel][UnitType][UnitPropertyTypes.UP_Range];
			armorPen = (int)level.upgradeLevels[currentUpgradeLevel][UnitType][UnitPropertyTypes.UP_ArmorPen];
			attackSpeed = (int)level.upgradeLevels[currentUpgradeLevel][UnitType][UnitPropertyTypes.UP_AttackSpeed];
		}	
		
		
		public void OnEnemyInRange(EnemyController enemy)
		{
			enemyVisible = true;
		}
		
		public void OnEnemyOutRange(EnemyController enemy)
		{
			if(enemy == Target)
			{
				PickTarget();
			}
		}
		
		// Update is called once per frame
		void Update ()
		{
			// Moves only while not nearTarget; the near target status below is updated every
			// frame.
			if(!nearTarget)
			{
				TurnToTarget();
				transform.position = Vector3.MoveTowards(transform.position, TargetPos, Time.deltaTime*50.0f);
			}
			// if it sees something
			if(enemyVisible)
			{
				// if it is updating near target status 
				if(nearTarget)
				{
					// Only distance ends hovering here; a dead target is not checked.
					if(DistanceToTarget > attackDistance)
					{
						nearTarget = false;
					}
				}
				else if(DistanceToTarget < attackDistance)
				{
					nearTarget = true;
				}
				else
				{
					nearTarget = false;
				}
			}
		}
			
		
		
		public void TurnToTarget()
		{

			transform.LookAt(TargetPos );	
		}
		
		public void PickTarget()
		{
			Target = Detector.GetNextEnemy();
			// Visibility clears only when there is no enemy and the unit is within 2 units of its
			// resting place. With no enemy while farther away, enemyVisible stays true and Update
			// moves the unit home until it comes within attackDistance.
			if(Target == null && DistanceToTarget < 2.0f)
			{
				 enemyVisible = false;
				
			}
			else
			{
				enemyVisible = true;
			}
		}
		
		public void WakeUp()
		{
			
			PickTarget();
			
		}
		
		public void Sleep()
		{	
		}
		
		public void Upgrade()
		{
			currentUpgradeLevel++;
			SetProperties();
		}
		
		/// <summary>
		/// Hits the current target whenever one is set, without checking IsDead.
		/// </summary>
		void SkunkAttack()
		{
			if(Target != null)
			Target.GetHit(damage,ArmorPen);
		}
	}
}
