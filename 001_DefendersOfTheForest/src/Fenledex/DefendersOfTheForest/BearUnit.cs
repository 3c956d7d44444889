/*
 * Drives a melee unit through three states: idle at a resting place beside its tree, walking
 * toward a target, and attacking it. Assigning Tree sets the resting place and loads stats, and
 * Start then moves the bear there, so Tree should be set first. The tree's detector reports
 * enemies through OnEnemyInRange and OnEnemyOutRange, and PickTarget asks it for the closest
 * enemy. Update turns the bear and switches state by distance, and SetState writes the matching
 * Animator flags and speed. BearAttack lands at most one hit per attackSpeed seconds through an
 * Invoke timer.
 */
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
	public class BearUnit : MonoBehaviour, IUnit
	{
		enum BearStates
		{
			Idle,
			WalkingTowardsEnemy,
			AttackingToEnemy
		}
		
		Animator anim;
		
		Vector3 restingPlace;
		
		BearStates state;
		
		bool isAttackAvailable;
		
		int currentUpgradeLevel;
		float attackSpeed;
		int damage;
		
		
		/// <summary>
		/// Distance in world units at which walking becomes attacking and back; every state check
		/// compares DistanceToTarget against it.
		/// </summary>
		float attackDistance = 2.0f;
		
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
		
		/// <summary>
		/// Falls back to the resting place when there is no target, so with no target the walking
		/// state leads the bear home and DistanceToTarget measures the distance from home.
		/// </summary>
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
			get { return UnitTypes.U_Bear; }
		}
		
		public bool IsIdle
		{
			get { return (state == BearStates.Idle); }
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
				restingPlace =  tree.transform.parent.position + new Vector3(4f,1f,4f);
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
			// anim must be assigned before SetState, which writes its parameters on every call.
			anim =GetComponent<Animator>();
			
			// set first state
			SetState(BearStates.Idle);
			
			transform.position = restingPlace;
			
			isAttackAvailable = true;
		}
		
		/// <summary>
		/// Base stats come from the current level's table, indexed by upgrade level, unit type and
		/// property, and currency totals bought for the unit's name are added on top. Each int cast
		/// truncates separately: a base damage of 10.9 plus a bonus of 2.5 gives 10 + 2 = 12.
		/// </summary>
		public void SetProperties()
		{
			Level level = LevelManager.CurrentLevel;
			
			damage = (int)level.upgradeLevels[currentUpgradeLevel][UnitType][UnitPropertyTypes.UP_Damage];
			// The base range is truncated to an int, but the currency bonus below is added as a
			// float.
			range = (int)level.upgradeLevels[currentUpgradeLevel][UnitType][UnitPropertyTypes.UP_Range];
			armorPen = (int)level.upgradeLevels[currentUpgradeLevel][UnitType][UnitPropertyTypes.UP_ArmorPen];
			attackSpeed = level.upgradeLevels[currentUpgradeLevel][UnitType][UnitPropertyTypes.UP_AttackSpeed];
			
			float uDamage = CurrencyManager.Current.GetTotalStats(Level.UnitNames[UnitType], "Damage");
			damage += (int) uDamage ;
			
			float uRange = CurrencyManager.Current.GetTotalStats(Level.UnitNames[UnitType], "Range");
			range += uRange;
			
			
			float uArmorPen = CurrencyManager.Current.GetTotalStats(Level.UnitNames[UnitType], "ArmorPen");
			armorPen += (int) uArmorPen;
						
		}	
		
		
		/// <summary>
		/// Only an idle bear takes the reported enemy; a busy bear keeps its current target.
		/// </summary>
		public void OnEnemyInRange(EnemyController enemy)
		{
			if(IsIdle)
			{
				target = enemy;
				SetState(BearStates.WalkingTowardsEnemy);	
			}
			
		}
		
		/// <summary>
		/// Retargets only when the enemy that left is the current target.
		/// </summary>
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
			// Idle does nothing per frame; the bear leaves it only through OnEnemyInRange, WakeUp
			// or PickTarget.
			switch(state)
			{
				case BearStates.WalkingTowardsEnemy:
					TurnToTarget();
					if(DistanceToTarget <= attackDistance)
					{
							
						// Arriving within attackDistance with no target means the bear has reached
						// home, so PickTarget looks for a new enemy and settles into Idle if it
						// finds none.
						if(Target != null)
						{
							SetState(BearStates.AttackingToEnemy);
						}
						else
						{
							PickTarget();
						}
					}
				break;
				case BearStates.AttackingToEnemy:
					TurnToTarget();
					// A dead target is replaced, and the distance check below still runs in the
					// same frame against the new TargetPos.
					if(target.IsDead)
					{
						PickTarget();
					}
					
					if(DistanceToTarget > attackDistance)
					{
						SetState(BearStates.WalkingTowardsEnemy);	
					}
				

				break;
				case BearStates.Idle:
				break;	
			}
			
		}
		
		/// <summary>
		/// Keeps the current pitch and roll and takes only the yaw from LookAt, so the bear turns
		/// on the ground plane without tilting toward targets above or below it.
		/// </summary>
		void TurnToTarget()
		{

			Vector3 lookPos = transform.rotation.eulerAngles;
			
			transform.LookAt(TargetPos);
			
			Vector3 lookAt = transform.rotation.eulerAngles;
			
			transform.rotation = Quaternion.Euler( lookPos.x, lookAt.y, lookPos.z );
			
		}
		
		/// <summary>
		/// The new state depends on distance. With no enemy, TargetPos becomes the resting place,
		/// so the bear idles if it is already within attackDistance of home and walks back
		/// otherwise.
		/// </summary>
		public void PickTarget()
		{
			Target = Detector.GetClosestEnemy();
			
			if(Target == null)
			{
				if((DistanceToTarget) < attackDistance)
				{
					SetState(BearStates.Idle);
				}
				else
				{
					SetState(BearStates.WalkingTowardsEnemy);
				}
			}
			else
			{

				if(DistanceToTarget < attackDistance)
				{
					SetState(BearStates.AttackingToEnemy);	
				}
				else
				{
					SetState(BearStates.WalkingTowardsEnemy);
				}
			}
		}
		
		public void WakeUp()
		{
			
			PickTarget();
			
		}
		
		public void Sleep()
		{
			SetState(BearStates.Idle);
			
		}
		
		public void Upgrade()
		{
			currentUpgradeLevel++;
			SetProperties();
		}
		
		/// <summary>
		/// prev is kept so the attack sound plays only on the step from Idle to walking, and not
		/// when the bear falls back from attacking.
		/// </summary>
		void SetState( BearStates st )
		{
			BearStates prev = state;
				
			state = st;
			
			switch (state)
			{
			case BearStates.Idle :
				
				anim.SetBool("idle",true);
				// Animator playback speed is 0.25 while idle, 2 while walking and 1 while
				// attacking.
				anim.speed = 0.25f;
				
				anim.SetBool("targetInAttackRange", false);
				
				break;
				
			case BearStates.WalkingTowardsEnemy:

				if( prev == BearStates.Idle )
				{
					if(HedeSettings.Sound)
						GetComponent<AudioSource>().PlayOneShot( SoundPlayer.Sounds["bear_attack00"] );
				}
				
				anim.SetBool("idle",false);
				anim.SetBool("targetInAttackRange", false);
				anim.speed = 2f;
				
				break;
			
			case BearStates.AttackingToEnemy :
				
				anim.SetBool("idle",false);

				anim.SetBool("targetInAttackRange", true);
				
				anim.speed = 1f;
				
				break;
				
				
			}
		}
		
		
		/// <summary>
		/// isAttackAvailable is cleared on each hit and restored by BearResetAttack after
		/// attackSpeed seconds, so repeated calls deal at most one hit in that window.
		/// </summary>
		void BearAttack()
		{
			if(isAttackAvailable && Target != null)
			{
				
				// attack once
				Target.GetHit(damage,ArmorPen);
				
				// prepare for next attack
				isAttackAvailable = false;
				
				// Invoke finds the method by its name string, so renaming BearResetAttack would
				// leave isAttackAvailable false after the first hit.
				Invoke( "BearResetAttack" , attackSpeed );		
			}
		}
		
		void BearResetAttack()
		{
			isAttackAvailable = true;
		}
	}
}
