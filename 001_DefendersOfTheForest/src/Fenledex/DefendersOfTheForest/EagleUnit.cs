/*
 * Flies a ranged unit between a perch above its tree and the enemies reported by the tree's
 * detector. Its state lives in two Animator booleans, enemyVisible and nearTarget, which Update
 * reads and writes each frame. The eagle flies toward TargetPos until it is within attackDistance,
 * hovers until the target leaves, dies or goes missing, and flies back to the perch when nothing
 * is visible. Setting nearTarget also sets the Animator speed, so attack tempo follows
 * attackSpeed. Assigning Tree sets the perch and loads stats before Start moves the eagle there.
 */
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
	public class EagleUnit : MonoBehaviour, IUnit
	{
		enum EagleStates
		{
			Idle,
			FlyingTowardsEnemy,
			AttackingToEnemy
		}
		
		Animator anim;
		
		Vector3 restingPlace;
		
		/// <summary>
		/// Backed by an Animator parameter, so anim must be assigned in Start before any read or
		/// write.
		/// </summary>
		bool enemyVisible
		{
			get{return anim.GetBool("enemyVisible");}
			set{anim.SetBool("enemyVisible",value);}
		}
		
		bool nearTarget
		{
			get{return anim.GetBool("nearTarget");}
			set{
				anim.SetBool("nearTarget",value);
				if(value)
				{
					// Animator speed scales playback, so an attackSpeed of 2 plays the attack clip
					// twice as fast.
					anim.speed = attackSpeed;
				}
				else
				{
					anim.speed = 1.0f;
				}
			}
		}
		
		/// <summary>
		/// Measures from the perch, not from the eagle's current position, and reports false when
		/// there is no target.
		/// </summary>
		bool IsEnemyInRange
		{
			get{if(!target){return false;}
				
				return (restingPlace - target.transform.position).magnitude <= range ;
				}
		}
		
		int currentUpgradeLevel;
		float attackSpeed;
		int damage;
		

		/// <summary>
		/// The eagle stops closing in and hovers once it is closer than this to its target.
		/// </summary>
		float attackDistance = 6.0f;
		
		EnemyController target;
		
		float range;
		
		int armorPen;
		
		TreeController tree;
		
		// properties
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
			get { return UnitTypes.U_Eagle; }
		}
		
		public bool IsIdle
		{
			get { return false; }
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
			// The sound plays as soon as the eagle starts, whether or not an enemy is present.
			if(HedeSettings.Sound)
				GetComponent<AudioSource>().PlayOneShot( SoundPlayer.Sounds["eagleAttack"]);
			
			// save a ref
			anim =GetComponent<Animator>();
			
			transform.position = restingPlace;
		}
		
		
		public void SetProperties()
		{
			Level level = LevelManager.CurrentLevel;
			
			damage = (int)level.upgradeLevels[currentUpgradeLevel][UnitType][UnitPropertyTypes.UP_Damage];
			range = level.upgradeLevels[currentUpgradeLevel][UnitType][UnitPropertyTypes.UP_Range];
			armorPen = (int)level.upgradeLevels[currentUpgradeLevel][UnitType][UnitPropertyTypes.UP_ArmorPen];
			attackSpeed = level.upgradeLevels[currentUpgradeLevel][UnitType][UnitPropertyTypes.UP_AttackSpeed];
				
			float uDamage = CurrencyManager.Current.GetTotalStats(Level.UnitNames[UnitType], "Damage");
			damage += (int) uDamage ;
			
			float uRange = CurrencyManager.Current.GetTotalStats(Level.UnitNames[UnitType], "Range");
			range += uRange;
		}	
		
		
		public void OnEnemyInRange(EnemyController enemy)
		{
			// Only raises the flag. With no target yet, Update flies toward the perch; once within
			// attackDistance it sets nearTarget, and on the next frame the null-target check calls
			// PickTarget.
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
			// if it sees something
			if(enemyVisible)
			{
				// if it is updating near target status 
				if(nearTarget)
				{
					// Leaving hover beyond attackDistance resumes the chase on the next frame
					// through the final else branch.
					if(DistanceToTarget > attackDistance)
					{
						nearTarget = false;
					}
					// also check that target still exist
					else if(target == null)
					{
						nearTarget = false;
						PickTarget();	
					}
					else if(target.IsDead)
					{
						nearTarget = false;
						PickTarget();
					}
				}
				else if(DistanceToTarget < attackDistance)
				{
					nearTarget = true;
				}
				else
				{
					nearTarget = false;
					TurnToTarget();
					// Moves 50 units per second, and MoveTowards stops at TargetPos, so the eagle
					// never overshoots.
					transform.position = Vector3.MoveTowards(transform.position, TargetPos, Time.deltaTime*50.0f);
				}
			}
			else if(!nearTarget)
			{
				if(DistanceToTarget < 2.0f)
				{
					nearTarget = true;
				}
				else
				{
					TurnToTarget();
					transform.position = Vector3.MoveTowards(transform.position, TargetPos, Time.deltaTime*50.0f);
				}
			}
		}
			
		
		
		public void TurnToTarget()
		{
			transform.LookAt(TargetPos );	
		}
		
		public void PickTarget()
		{
			// A null result clears both flags, so Update sends the eagle back to the perch.
			Target = Detector.GetNextEnemy();
			if(Target == null)
			{
				 nearTarget = false;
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
		/// Skips dead or missing targets, so a call after a kill deals no damage.
		/// </summary>
		void EagleAttack()
		{
			if(Target != null && (!Target.IsDead))
			Target.GetHit(damage,ArmorPen);
		}
	}
}
