/*
 * Runs one enemy: it steers it along the level's route of grid points, applies damage and slows,
 * and finally removes it by death or by reaching the base. Start must run before any damage or
 * slow, because it builds info, dots and slowEffects. Direct hits and periodic DOT ticks both go
 * through GetHit, which calls die at zero Hp. die raises DeathEvent, which detectors and the
 * manager use to drop the enemy. Reaching the last route point raises AttackedEvent instead and
 * destroys the object at once. Slows lower the Animator speed, which starts at the stat speed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
    public class EnemyController : MonoBehaviour
    {
        /// <summary>
        /// One periodic damage entry. Ticks are scheduled with the shared dotPeriod, not with each
        /// entry's own Period.
        /// </summary>
        public class DOT
        {
            public int Id;
            public float Duration;
            public float StartTime;
            public float Period;
            public int Damage;
            public int ArmorPen;
        }

        public delegate void EnemyEventHandler(EnemyController sender);

        public event EnemyEventHandler DeathEvent;
        public event EnemyEventHandler AttackedEvent;

        public EnemyInfo Stats
        {
            get { return info; }
        }

        private EnemyInfo info;
        private float dotPeriod;
        private int id;
        private float healthBarLength;
        private int tDamage;

        private Texture hpBar;
        private Animator anim;
        private Vector3 guiPos;
        private bool isDead;
        private GameObject hopeBP, hitEffect,dmgTex, body,hopeDenemeBP,coinBP;

        private Dictionary<int, DOT> dots;
        private GameController game;
        private List<Vector3> path;
        public EnemyTypes Type;
        /// <summary>
        /// Index of the route point being approached. It starts at 1, so the first target is route
        /// element 1 rather than element 0.
        /// </summary>
        private int hedefimKacinciPathElemani = 1;
        /// <summary>
        /// Both counters are static, so DOT and slow ids are unique across all enemies and never
        /// reset.
        /// </summary>
        static private int lastDotId = 0;
        private ParticleSystem bleed;
        private Dictionary<int, float> slowEffects;
        static private int lastSlowId = 0;
        private WorldController world;
        private Vector3 nextPos;

        public int ID //used as a unique identifier for object inside detector sphere (Dictionary<id,EnemyController>) 
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Adds the hit child's local offset straight to the world position, ignoring rotation and
        /// scale.
        /// </summary>
        public Vector3 BodyCenter
        {
            get
            { return transform.position + hitEffect.transform.localPosition; }
        }

        public bool IsDead
        {
            get
            { return isDead; }
        }

        void Awake()
        {
            game = GameObject.Find("Game").GetComponent<GameController>();
            world = GameObject.Find("World").GetComponent<WorldController>();
        }

        void Start()
        {
            coinBP = Resources.Load("Prefabs/coinPrefab") as GameObject;
            dotPeriod = 1.0f;
            dots = new Dictionary<int, DOT>();
            info = EnemyInfo.Create(Type);

            hopeDenemeBP = Resources.Load("Prefabs/Effects/hopeDenemeBP") as GameObject;
            dmgTex = Resources.Load("Prefabs/Effects/dmgPrefab") as GameObject;

            hitEffect = transform.FindChild("hit").gameObject;
            isDead = false;
            body = transform.FindChild("body").gameObject;
            bleed = transform.FindChild("hit").GetComponent<ParticleSystem>();
            if(bleed)
            {
                bleed.Stop();
                bleed.Clear();
            }

            anim = GetComponent<Animator>();
            // Slows are applied by subtracting from this Animator speed, so the base stat speed is
            // the starting point.
            anim.speed = info.Speed;
            hpBar = Resources.Load("Textures/boru") as Texture;
            healthBarLength = 0.75f;

            path = LevelManager.CurrentLevel.Map.EnemyRoute.SortedRoads;

            NoktayaDon(path[hedefimKacinciPathElemani]);
            nextPos = LevelManager.CurrentLevel.Map.GridToSpace(path[hedefimKacinciPathElemani]);
            slowEffects = new Dictionary<int, float>();

            GetComponent<AudioSource>().volume = 0.25f;

            if (Type == EnemyTypes.E_LumberJackWithAxe)
            {
                // Integer Random.Range excludes its maximum, so this picks 1 or 2.
                int walkIndice = UnityEngine.Random.Range(1, 3);
                anim.SetInteger("walkIndice", walkIndice);
            }
        }

        public int ApplyDOT(int dmg, int armorPen, float duration)
        {
            DOT newDot = new DOT();
            newDot.Id = ++lastDotId;
            newDot.ArmorPen = armorPen;
            newDot.Damage = dmg;
            newDot.Duration = duration;
            newDot.Period = dotPeriod;
            newDot.StartTime = Time.time;

            dots.Add(newDot.Id, newDot);

            // Only the first active entry starts ticking, with zero delay, so it hits immediately.
            // For example, duration 3 started at t=0 hits at 0, 1, 2 and 3, and is removed at 3.
            // Later entries join the running tick.
            if (!IsInvoking("DoDOT"))
            {
                InvokeRepeating("DoDOT", 0, dotPeriod);
                body.renderer.material.color = Color.green;
            }

            return newDot.Id;
        }

        public int ApplySlow(float amount)
        {
            // Example: at speed 1.0, two slows of 0.4 leave 0.2; a third 0.4 is refused and stored
            // as 0.
            int id = ++lastSlowId;
            slowEffects.Add(id, amount);

            // to prevent negative speed; a refused slow is kept as 0, so removing it adds nothing.
            if (anim.speed - amount >= 0)
            {
                anim.speed -= amount;
            }
            else
            {
                slowEffects[id] = 0;
            }

            return id;
        }

        public void RemoveSlow(int id)
        {
            // The dictionary indexer throws KeyNotFoundException for an id that is unknown or was
            // already removed.
            anim.speed += slowEffects[id];
            slowEffects.Remove(id);
        }

        private void RemoveAllDOTs()
        {
            // Besides clearing DOTs, this resets the Animator speed to the base stat.
            anim.speed = info.Speed;
            dots.Clear();
            CancelInvoke("DoDOT");
            body.renderer.material.color = Color.white;
        }

        public void RemoveDOT(int dotID)
        {
            dots.Remove(dotID);
            if (dots.Count == 0)
            {
                CancelInvoke("DoDOT");
                body.renderer.material.color = Color.white;
            }
        }

        private void DoDOT()
        {
            // After death, the next tick drops every entry and stops the repeating call.
            if (isDead)
            {
                RemoveAllDOTs();
                return;
            }

            // Ids are collected first because RemoveDOT changes dots, which cannot happen during
            // the foreach.
            List<int> dotToRemove = new List<int>();

            foreach (DOT timeBomb in dots.Values)
            {
                // GetHit may call die here. die does not touch dots, so the loop keeps going.
                GetHit(timeBomb.Damage, timeBomb.ArmorPen);
                if ((Time.time - timeBomb.StartTime) >= timeBomb.Duration)
                {
                    dotToRemove.Add(timeBomb.Id);
                }
            }

            foreach (int removeId in dotToRemove)
            {
                RemoveDOT(removeId);
            }
        }

        public void SetEnemyType(EnemyTypes type)
        {

        }

        private void ClearCorpse()
        {
            Destroy(gameObject,0);
        }

        private void NoktayaDon(Vector3 gridPos)
        {
            Vector3 point1, point2;

            point2 = LevelManager.CurrentLevel.Map.GridToSpace(gridPos);
            point1 = new Vector3(transform.position.x, 0, transform.position.z);
            // Both points are flattened to y=0 so only the horizontal heading counts.
            point2 = new Vector3(point2.x, 0, point2.z);

            Vector3 vectorToTarget = point2 - point1;
            // Atan2 measures from +x counter-clockwise, while Unity yaw about Y runs from +z
            // clockwise, hence 90 - angle. A target along +x gives yaw 90, and one along +z gives
            // yaw 0.
            float angle = Mathf.Atan2(vectorToTarget.z, vectorToTarget.x) * Mathf.Rad2Deg;
            Vector3 quaternionAngle = Vector3.up * (90 - angle);

            transform.rotation = Quaternion.Euler(quaternionAngle);
        }

        void Update()
        {
            // Screen position of a point 15 units above the enemy, used by OnGUI for the health
            // bar.
            guiPos = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * 15);
           
            NoktayaDon(path[hedefimKacinciPathElemani]);

            // Update only turns the enemy. Arrival is a 3D distance of at most 1 unit to the
            // current route point, and then the index advances.
            if ((transform.position - nextPos).magnitude <= 1.0f)
            {
                if (hedefimKacinciPathElemani == path.Count - 1)
                {
                    AttackToBase();
                }
                else
                {
                    hedefimKacinciPathElemani++;
                    nextPos = LevelManager.CurrentLevel.Map.GridToSpace(path[hedefimKacinciPathElemani]);
                }
            }
        }

        void OnGUI()
        {
            
            if (!isDead)
            {
                // Mathf.Log is the natural log, so Hp 100 gives a bar of about 46 pixels, and Hp 1
                // gives width 0.
                healthBarLength = Mathf.Log(info.Hp) * 10.0f;
                // GUI y grows downward while screen-point y grows upward, hence Screen.height -
                // guiPos.y.
                GUI.DrawTexture(new Rect(guiPos.x - healthBarLength / 2, Screen.height - guiPos.y, healthBarLength, 8), hpBar);
            }
        }

        public void die()
        {
            // The guard makes repeated hits or kills run the death sequence only once.
            if (isDead)
            {
                return;
            }
            // isDead is set before DeathEvent fires, so handlers already see IsDead as true.
            isDead = true;
            if (DeathEvent != null)
            {
                DeathEvent(this);
            }

            anim = GetComponent<Animator>();
            anim.speed = 1;
            anim.SetBool("isDead", true);

            DropCoinMaybe();

            // Removing the collider stops further trigger contacts. Gravity lets the corpse drop
            // until ClearCorpse runs 3 seconds later.
            Destroy(collider);
            rigidbody.useGravity = true;
            Invoke("ClearCorpse", 3.0f);

            GameObject hopeDene = Instantiate(hopeDenemeBP, transform.position + Vector3.up * 5, Quaternion.identity) as GameObject;

            if (HedeSettings.Sound)
            {
                world.PlaySound("hope");
            }

            hopeDene.GetComponent<hopeDenemeController>().SetHope(info.Hope);
            hopeDene.GetComponent<hopeDenemeController>().amount = info.Hope;
        }

        private void DropCoinMaybe()
        {
            // Integer Random.Range(0, 10) yields 0 one time in ten, and only while the game still
            // has coins left to drop.
            if (game.RemainingCoinsToDrop > 0 && UnityEngine.Random.Range(0, 10) == 0)
            {
                GameObject coin = Instantiate(coinBP, transform.position + Vector3.up * 5, Quaternion.identity) as GameObject;

                coin.rigidbody.AddForce(new Vector3(UnityEngine.Random.Range(-100, 100), 300, UnityEngine.Random.Range(-100, 100)));
                game.RemainingCoinsToDrop--;
            }
        }

        private void ShowHit()
        {
            hitEffect.renderer.enabled = true;
            if (bleed)
                bleed.Play();
            Invoke("HideHit", 0.1f);
        }

        private void HideHit()
        {
            hitEffect.renderer.enabled = false;
            if (bleed)
                bleed.Stop();
        }

        /// <summary>
        /// Penetration lowers armor to no less than 0, and the rest is subtracted from damage. For
        /// example, armor 5, penetration 2 and damage 10 deal 7. Damage at or below the remaining
        /// armor does nothing at all.
        /// </summary>
        public void GetHit(int dmg, int armorPen)
        {
            int remainingArmor = info.Armor - armorPen;

            if (remainingArmor < 0)
            {
                remainingArmor = 0;
            }

            tDamage = dmg - remainingArmor;
            if (tDamage > 0)
            {
                GameObject tDmgTex = Instantiate(dmgTex,transform.position, Quaternion.identity) as GameObject;
                info.Hp -= tDamage;
                tDmgTex.GetComponent<dmgTexController>().amount = tDamage;
                ShowHit(); 
                // Hp is clamped to 0 before die, so OnGUI never takes the log of a negative value.
                if (info.Hp <= 0)
                {
                    info.Hp = 0;
                    die();
                }                
                if (HedeSettings.Sound)
                {
                    SoundQueue.Instance.TryToPlay("enemy_hit00", GetComponent<AudioSource>());
                }
            }
        }

        private void AttackToBase()
        {
            // The game is told first, then AttackedEvent lets the manager drop this enemy.
            // DeathEvent is not raised on this path.
            game.OnEnemyAttacked2Base(this);
            if (AttackedEvent != null)
            {
                AttackedEvent(this);
            }
            Destroy(gameObject);
        }

    }
}
