/*
 * Spawns the level's waves one after another and ends the level when none are left. Start waits
 * spawnDelay and then calls Spawn. Spawn announces the wave, and two seconds later RealSpawn
 * creates it. Each enemy is subscribed to DeathEvent and AttackedEvent, and either one removes it
 * from spawnedEnemies. When that list empties, the next Spawn is scheduled after spawnRate scaled
 * by the game's SpeedCoef. Once currentWave reaches the wave count, Spawn calls LevelFinished
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
    public class EnemyManagerController : MonoBehaviour
    {
        private float spawnRate, spawnDelay;
        private GUISkin mySkin;
        private Dictionary<EnemyTypes, GameObject> enemyBP;
        private Level level;
        /// <summary>
        /// currentWave is incremented only after a wave is created. During the announcement it is
        /// the zero-based index of the upcoming wave.
        /// </summary>
        private int currentWave, enemyCount;
        private AudioSource sound;
        private List<EnemyController> spawnedEnemies;
        private GameController game;
        /// <summary>
        /// True during the two-second gap between Spawn and RealSpawn. It drives the wave label in
        /// OnGUI.
        /// </summary>
        private bool beforeSpawn;

        public int CurrentWave
        {
            get { return currentWave; }
        }

        public int TotalWavesCount
        {
            get { return level.Waves.Count; }
        }

        void Start()
        {
            mySkin = Resources.Load("GUI/mySkin") as GUISkin;
            game = GameObject.Find("Game").GetComponent<GameController>();
            spawnedEnemies = new List<EnemyController>();
            enemyBP = new Dictionary<EnemyTypes, GameObject>();
            level = LevelManager.CurrentLevel;
            enemyBP.Add(EnemyTypes.E_LumberJackWithAxe, Resources.Load("Prefabs/ljWithAxePrefab") as GameObject);
            enemyBP.Add(EnemyTypes.E_LumberJackWithAxeAndHelmet, Resources.Load("Prefabs/ljWithAxeAndHelmetPrefab") as GameObject);
            enemyBP.Add(EnemyTypes.E_LumberJackWithChainSaw, Resources.Load("Prefabs/ljWithChainSawPrefab") as GameObject);
            enemyBP.Add(EnemyTypes.E_LumberJackWithChainSawAndHelmet, Resources.Load("Prefabs/ljWithChainSawAndHelmetPrefab") as GameObject);
            enemyBP.Add(EnemyTypes.E_LumberJackWithDoubleSaw, Resources.Load("Prefabs/ljWithDoubleSawPrefab") as GameObject);
            enemyBP.Add(EnemyTypes.E_LumberJackWithSaw, Resources.Load("Prefabs/ljWithSawPrefab") as GameObject);
            enemyBP.Add(EnemyTypes.E_LumberJackWithSawAndHelmet, Resources.Load("Prefabs/ljWithSawAndHelmetPrefab") as GameObject);
            enemyBP.Add(EnemyTypes.E_WoodCutterMachine, Resources.Load("Prefabs/woodCutterMachinePrefab") as GameObject);
            spawnRate = LevelManager.CurrentLevel.SpawnRate;
            spawnDelay = LevelManager.CurrentLevel.SpawnDelay;
            sound = GetComponent<AudioSource>();
            Invoke("Spawn", spawnDelay);
        }

        void Update()
        {
        }

        void KillAllSpawnedEnemies()
        {
            // The loop ends only because die raises DeathEvent, whose handler removes the enemy
            // from this list.
            while (spawnedEnemies.Count > 0)
            {
                spawnedEnemies[0].die();
            }
        }

        /// <summary>
        /// Detaches the handlers so surviving enemies do not call back into this destroyed manager.
        /// </summary>
        void OnDestroy()
        {
            foreach (EnemyController enemy in spawnedEnemies)
            {
                enemy.AttackedEvent -= HandleEnemyAttackedEvent;
                enemy.DeathEvent -= HandleEnemyDeathEvent;
            }
        }

        private void SpawnAtGridLoc(Vector3 gridLoc, EnemyTypes type)
        {
            Vector3 loc = level.Map.GridToSpace(gridLoc);
            Instantiate(enemyBP[type], loc, Quaternion.identity);
        }

        private EnemyController SpawnAtPosition(Vector3 pos, EnemyTypes type,int id)
        {
            GameObject obj = Instantiate(enemyBP[type], pos, Quaternion.identity) as GameObject;
            EnemyController enemy = obj.GetComponent<EnemyController>();
            // Example: wave 2, index 7 gives ID 2007. This is the key detectors use for the enemy.
            enemy.ID = currentWave * 1000 + id;
            return enemy;
        }

        private void Spawn()
        {
            // Spawn is reached at start and each time a wave is cleared, so a cleared final wave
            // leads to LevelFinished.
            if (currentWave < level.Waves.Count)
            {
                if (HedeSettings.Sound)
                    sound.PlayOneShot(SoundPlayer.Sounds["wave_begin"]);

                beforeSpawn = true;

                GameObject.Find("World").GetComponent<WorldController>().SetTileGUIEnabled(false);
                // Waiting two seconds lets OnGUI show the wave label before any enemy appears.
                Invoke("RealSpawn",2.0f);
            }
            else
            {
                LevelFinished();
            }
        }

        private void LevelFinished()
        {
            game.LevelFinished();
        }

        private void RealSpawn()
        {
            beforeSpawn = false;
            spawnedEnemies.Clear();
            List<EnemyTypes> nextWave = level.Waves[currentWave];
            for (int i = 0; i < nextWave.Count; i++)
            {
                // Enemies line up 5 units apart along -x from the spawn point. For example, index
                // 3 starts 15 units behind index 0.
                Vector3 spawnLoc = level.Map.GridToSpace(level.Map.SpawnLoc) - Vector3.right * i * 5;
                EnemyController enemy = SpawnAtPosition(spawnLoc, nextWave[i],i);
                enemy.DeathEvent += HandleEnemyDeathEvent;
                enemy.AttackedEvent += HandleEnemyAttackedEvent;
                spawnedEnemies.Add(enemy);
            }
            // Incrementing after creation makes the next Spawn check point at the following wave.
            currentWave++;
        }

        private void HandleEnemyAttackedEvent(EnemyController sender)
        {
            sender.AttackedEvent -= HandleEnemyAttackedEvent;
            RemoveEnemy(sender);
        }

        private void HandleEnemyDeathEvent(EnemyController sender)
        {
            sender.DeathEvent -= HandleEnemyDeathEvent;
            RemoveEnemy(sender);
        }

        /// <summary>
        /// Called once per enemy from either handler. Each handler unsubscribes its own event, and
        /// List.Remove on an absent item returns false.
        /// </summary>
        private void RemoveEnemy(EnemyController sender)
        {
            spawnedEnemies.Remove(sender);
            if (spawnedEnemies.Count == 0)
            {
                // For example, spawnRate 10 with SpeedCoef 0.5 schedules the next wave after 5
                // seconds.
                Invoke("Spawn", spawnRate * game.SpeedCoef);
            }
        }

        void OnGUI()
        {
            GUI.skin = mySkin;
            if (beforeSpawn)
            {
                // With 5 waves, currentWave 4 is announcing the last one, so the label reads FINAL
                // WAVE. Otherwise it shows the one-based wave number.
                if (currentWave + 1 == TotalWavesCount)
                {
                    GUI.Label(Tools.GetUIRect(25, 37.5f, 50, 25), "Final Wave ".ToUpper(), mySkin.customStyles[27]);
                }
                else
                {
                    GUI.Label(Tools.GetUIRect(30, 37.5f, 40, 25), "Wave ".ToUpper() + (currentWave + 1), mySkin.customStyles[27]);
                }
            }
        }

    }
}
