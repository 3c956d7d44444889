/*
 * Runs game rules against the one game started in this process, which every class in the same
 * xUnit collection shares through GameFixture. Each test starts a level or scene with the
 * fixture's helpers and drives it by direct calls, button presses, mouse input and stepped frames.
 * It then asserts on the resulting state. Tests that change process-wide state, such as the data
 * folder, the wallet, the test payment switch or the settings, put it back in a finally block,
 * because later tests reuse the same game.
 */
using System.Collections.Generic;
using System.IO;
using Fenledex.DefendersOfTheForest;
using OnePF;
using UnityEngine;
using Xunit;
using static Tests.GameFixture;

namespace Tests
{
    /// <summary>The rules the game's jobs rest on, in the game started in this process.</summary>
    [Collection("game in this process")]
    public class GameRuleTests
    {
        /// <summary>
        /// The shared fixture; its Data folder holds the game's own saved files, and tests that
        /// switch folders return to it.
        /// </summary>
        readonly GameFixture game;

        /// <summary>
        /// xUnit passes in the collection's single fixture instance.
        /// </summary>
        public GameRuleTests(GameFixture fixture) { game = fixture; }

        [Fact]
        public void RouteWalksFromTheSpawnOverABendingRoadToTheBase()
        {
            // Every road sits at height 1, so only x and z tell cells apart.
            Vector3 V(int x, int z) => new Vector3(x, 1, z);
            // Listed out of order, with a dead end at (1,1).
            var roads = new List<Vector3> { V(2, 2), V(1, 0), V(2, 1), V(1, 1), V(2, 0), V(3, 2) };
            Route route = new Route(roads, V(0, 0), V(4, 2));
            // Seven points: the spawn first, the five connected roads in walking order, then the
            // base. (1,1) touches (1,0) and (2,1) but leads nowhere, so it is left out.
            Assert.Equal(new[] { V(0, 0), V(1, 0), V(2, 0), V(2, 1), V(2, 2), V(3, 2), V(4, 2) }, route.SortedRoads);
        }

        [Fact]
        public void TheWalletBuysStepsOnlyWithCoinsAndStepsLeftAndIsSavedAndReadBack()
        {
            // A fresh folder holds no saved wallet, so the wallet read next starts with no coins
            // and no steps bought.
            Application.persistentDataPath = PlayerRun.NewDataFolder();
            try
            {
                CurrencyManager.Init();
                CurrencyManager wallet = CurrencyManager.Current;
                Assert.False(wallet.Buy("Bear.Damage"));
                wallet.AddCoins(250);
                // From 250 coins the first Damage step costs 100 and leaves 150, which is too
                // little for the ArmorPen step. After 100 more coins, ArmorPen costs 200 and
                // leaves 50.
                Assert.True(wallet.Buy("Bear.Damage"));
                Assert.False(wallet.Buy("Bear.ArmorPen"));
                Assert.Equal(150, wallet.Coins);
                wallet.AddCoins(100);
                Assert.True(wallet.Buy("Bear.ArmorPen"));
                Assert.False(wallet.Buy("Bear.ArmorPen"));
                Assert.Equal(50, wallet.Coins);
                // One Damage step gives a total of 2, and a unit with nothing bought totals 0.
                Assert.Equal(2f, wallet.GetTotalStats("Bear", "Damage"));
                Assert.Equal(0f, wallet.GetTotalStats("BeeHive", "Range"));
                Assert.False(wallet.IsAdsRemoved);
                wallet.RemoveAds(true);

                // Init again reads the file written in the new folder, so coins, the ads flag and
                // the bought steps must survive the round trip.
                CurrencyManager.Init();
                Assert.Equal(50, CurrencyManager.Current.Coins);
                Assert.True(CurrencyManager.Current.IsAdsRemoved);
                Assert.Equal(1, CurrencyManager.Current.GetGoodyByName("Bear", "ArmorPen").Amount);
                Assert.Equal(2f, CurrencyManager.Current.GetGoodyByName("Bear", "Damage").GetTotalValue());
            }
            finally
            {
                // Restoring the fixture's folder and re-reading it puts back the wallet that later
                // tests expect.
                Application.persistentDataPath = game.Data;
                CurrencyManager.Init();
            }
        }

        [Theory]
        [InlineData(0, 3)]
        [InlineData(1, 2)]
        [InlineData(2, 1)]
        [InlineData(3, 1)]
        [InlineData(4, 0)]
        public void O2LostAtTheBaseGivesTheScoreBandAndGameOverAtZero(int enemiesAtBase, int score)
        {
            GameController level = Play();
            EnemyController enemy = Enemy("woodCutterMachinePrefab", new Vector3(-35, 0, -5));
            for (int i = 0; i < enemiesAtBase; i++) level.OnEnemyAttacked2Base(enemy);
            // Each enemy reaching the base takes 5 from 20, and the band follows: 20 gives 3, 15
            // gives 2, 10 and 5 give 1, and 0 gives 0 and ends the game.
            Assert.Equal(20 - 5 * enemiesAtBase, level.O2);
            Assert.Equal(enemiesAtBase == 4, level.IsGameOvar);
            // Finishing writes the score onto the current level.
            level.LevelFinished();
            Assert.Equal(score, LevelManager.CurrentLevel.Score);
        }

        [Fact]
        public void ThePrizeIsTheLevelsCoinsLessThoseCollected()
        {
            GameController level = Play();
            int coins = CurrencyManager.Current.Coins;
            level.PickUpCoins(2);
            level.LevelFinished();
            // After 2 coins are picked up, finishing leaves the wallet 5 above its value before
            // the pickup.
            Assert.Equal(coins + 5, CurrencyManager.Current.Coins);
        }

        [Fact]
        public void ArmourLessPenetrationNeverBelowZeroAndAnAbsorbedHitShowsNothing()
        {
            Play();
            // Armour 2, HP 40.
            EnemyController enemy = Enemy("ljWithAxeAndHelmetPrefab", new Vector3(-35, 0, -5));
            // Armour 2 cuts 10 to 8, so HP goes from 40 to 32. Penetration 5 exceeds the armour,
            // so the reduction is 0 and the full 10 lands, taking HP from 32 to 22.
            enemy.GetHit(10, 0);
            enemy.GetHit(10, 5);
            Assert.Equal(22, enemy.Stats.Hp);
            Scenes.Step();
            // Damage numbers are counted after a stepped frame, as a baseline for the hits below.
            int shown = Count("dmgPrefab(Clone)");
            // Penetration 1 leaves armour 1, so 1 damage lands and one number appears.
            enemy.GetHit(2, 1);
            Scenes.Step();
            Assert.Equal(21, enemy.Stats.Hp);
            Assert.Equal(shown + 1, Count("dmgPrefab(Clone)"));
            // Armour 2 absorbs all 2 damage: HP stays 21 and no number is spawned.
            enemy.GetHit(2, 0);
            Scenes.Step();
            Assert.Equal(21, enemy.Stats.Hp);
            Assert.Equal(shown + 1, Count("dmgPrefab(Clone)"));
        }

        [Fact]
        public void ADeathIsRaisedOnceCreditsHopeAndDropsCoinsOnlyWithinTheBudget()
        {
            GameController level = Play();
            int hope = level.Hope;
            EnemyController enemy = Enemy("ljWithAxePrefab", new Vector3(-35, 0, -5));
            int deaths = 0;
            enemy.DeathEvent += e => deaths++;
            // With a coin budget of 0 the kill may drop no coin.
            level.RemainingCoinsToDrop = 0;
            enemy.GetHit(100, 0);
            // A second lethal hit on the dead enemy must not raise the death event again.
            enemy.GetHit(100, 0);
            // 2.5 seconds let the death play out before anything is counted.
            Run(2.5f);
            Assert.Equal(1, deaths);
            // Hope rises by 10 for the single kill.
            Assert.Equal(hope + 10, level.Hope);
            Assert.Equal(0, Count("coinPrefab(Clone)"));

            level.RemainingCoinsToDrop = 1;
            int coins = level.Coins;
            // Forty kills against a budget of 1 spend it once, so the level's coin count rises by
            // exactly one.
            for (int i = 0; i < 40; i++) Enemy("ljWithAxePrefab", new Vector3(-35, 0, -5)).GetHit(100, 0);
            Run(2.5f);
            Assert.Equal(0, level.RemainingCoinsToDrop);
            Assert.Equal(coins + 1, level.Coins);
        }

        [Fact]
        public void PoisonTicksUntilItExpiresAndASlowIsTakenBack()
        {
            Play();
            // HP 25, no armour.
            EnemyController enemy = Enemy("ljWithAxePrefab", new Vector3(-35, 0, -5));
            // Five damage per tick for 2 seconds; one frame later the first tick has landed,
            // taking HP from 25 to 20.
            enemy.ApplyDOT(5, 0, 2f);
            Scenes.Step();
            Assert.Equal(20, enemy.Stats.Hp);
            Run(2.5f);
            // After 2.5 seconds two more ticks have brought HP to 10, and the repeated DoDOT call
            // has stopped.
            Assert.Equal(10, enemy.Stats.Hp);
            Assert.False(enemy.IsInvoking("DoDOT"));

            // Slows stack, the fourth would go below 0 and is refused, and removing them all gives
            // the walk its speed back.
            Animator walk = enemy.GetComponent<Animator>();
            // ApplySlow returns an id for every call, the refused fourth included, and every id is
            // passed back to RemoveSlow.
            var slows = new List<int>();
            for (int i = 0; i < 4; i++) slows.Add(enemy.ApplySlow(0.3f));
            // Three accepted slows of 0.3 leave 1 − 0.9 = 0.1; a fourth would make it −0.2.
            Assert.Equal(0.1f, walk.speed, 3);
            foreach (int slow in slows) enemy.RemoveSlow(slow);
            Assert.Equal(1f, walk.speed, 3);
        }

        /// <summary>
        /// Finds the body of the tree that the level file places, makes it the selected tree and
        /// steps a frame before callers press its buttons.
        /// </summary>
        static TreeController SelectPreplantedTree(GameController level)
        {
            // The tree pre-planted at cell (2,2) stands at (-15, 0, -15).
            TreeController tree = GameObject.Find("Tree(Clone)").transform.FindChild("body").GetComponent<TreeController>();
            level.World.SelectedTree = tree;
            Scenes.Step();
            return tree;
        }

        [Fact]
        public void ATreeRefusesAnAnimalHopeCannotPayAndBuysOneWithGoodiesAdded()
        {
            GameController level = Play();
            SelectPreplantedTree(level);
            level.Hope = 20;
            Scenes.Step();
            // With Hope at 20 the test presses the monkey_gray button, which must plant nothing
            // and spend nothing.
            Press("monkey_gray");
            Assert.Equal(0, Count("Monkey(Clone)"));
            Assert.Equal(20, level.Hope);

            CurrencyManager.Current.AddCoins(100);
            // The bought Monkey.Damage step must show in the new monkey's damage of 12.
            CurrencyManager.Current.Buy("Monkey.Damage");
            level.Hope = 100;
            SelectPreplantedTree(level);
            Press("monkey");
            // Planting costs 30 Hope, taking it from 100 to 70.
            Assert.Equal(70, level.Hope);
            IUnit monkey = GameObject.Find("Monkey(Clone)").GetComponent<AnimalProxy>().GetUnit();
            Assert.Equal(12, monkey.Damage);
            Assert.Equal(15f, monkey.Range);
        }

        [Fact]
        public void TheDetectorReportsEnemiesInRangeTheClosestAndLetsTheUnitRestWhenTheyLeave()
        {
            GameController level = Play();
            TreeController tree = SelectPreplantedTree(level);
            Press("monkey");
            IUnit monkey = GameObject.Find("Monkey(Clone)").GetComponent<AnimalProxy>().GetUnit();
            Scenes.Step();
            // Range 15 around (-15, 0, -15).
            EnemyController near = Enemy("ljWithAxePrefab", new Vector3(-15, 0, -5), 1);
            EnemyController far = Enemy("ljWithSawPrefab", new Vector3(-15, 0, -1), 2);
            EnemyController outside = Enemy("ljWithChainSawPrefab", new Vector3(-15, 0, 20), 3);
            // Disabled animators keep the enemies where they were placed.
            foreach (EnemyController e in new[] { near, far, outside }) e.GetComponent<Animator>().enabled = false;
            Scenes.Step();
            // Keys are expected in the order the two enemies entered, and the monkey takes the
            // closer one as its target.
            Assert.Equal(new[] { near.ID, far.ID }, tree.Detector.ObjectsInArea.Keys);
            Assert.Same(near, monkey.Target);
            Assert.False(monkey.IsIdle);
            Assert.Same(near, tree.Detector.GetClosestEnemy());
            Assert.Same(far, tree.Detector.GetNextEnemy());
            // The detector turns translucent red while it holds enemies.
            Assert.Equal(new Color(1, 0, 0, 0.25f), tree.Detector.renderer.material.color);

            // Moving near to 45 away takes it out of the area, and the monkey switches to far.
            near.transform.position = new Vector3(-15, 0, 30);
            Scenes.Step();
            Assert.Same(far, monkey.Target);
            far.transform.position = new Vector3(-15, 0, 30);
            Scenes.Step();
            // Two frames are stepped before the empty area and the idle unit are checked.
            Scenes.Step();
            Assert.Empty(tree.Detector.ObjectsInArea);
            Assert.True(monkey.IsIdle);
            // With the area empty, the detector is translucent white again.
            Assert.Equal(new Color(1, 1, 1, 0.25f), tree.Detector.renderer.material.color);
        }

        [Fact]
        public void APanMovesTheCameraByTheChangeSinceTheLastPanEvent()
        {
            Play();
            Camera camera = Camera.main;
            Host.Mouse(new Vector3(650, 360, 0), false, true);
            Scenes.Step();
            Vector3 before = camera.transform.position;
            // A 10-pixel move to the right between two pan events is expected to move the camera
            // 50 units along x.
            Host.Mouse(new Vector3(660, 360, 0), false, true);
            Scenes.Step();
            // No frame is stepped after this event, so the camera is checked as the earlier move
            // left it.
            Host.Mouse(new Vector3(650, 360, 0), false);
            Assert.Equal(before + new Vector3(50, 0, 0), camera.transform.position);
        }

        [Fact]
        public void ACoinPackIsBoughtOnlyWhenPaidWithTheRightPayload()
        {
            int coins = CurrencyManager.Current.Coins;
            string pack = "Buy 1000 coins: 3.33 TL";
            try
            {
                Application.LoadLevel("ShopScene");
                Run(0.1f);
                // Before any test payment is set up, pressing the priced pack leaves the coins
                // unchanged.
                Press(pack);
                Assert.Equal(coins, CurrencyManager.Current.Coins);

                // A payment that succeeds with another payload must not grant coins either. After
                // the reload, the pack's label shows "-" in place of a price.
                OpenIAB.PayForTest(true, "someone else's payload");
                Application.LoadLevel("ShopScene");
                Run(0.1f);
                Press("Buy 1000 coins: -");
                Assert.Equal(coins, CurrencyManager.Current.Coins);

                // A successful payment with the expected payload grants the 1000 coins.
                OpenIAB.PayForTest(true);
                Run(0.1f);
                Press("Buy 1000 coins: -");
                Assert.Equal(coins + 1000, CurrencyManager.Current.Coins);
            }
            finally
            {
                // Test payment is switched off again for the rest of the process.
                OpenIAB.PayForTest(false);
            }
        }

        [Fact]
        public void AProgressFileOfTheWrongLengthIsRebuiltAndASavedResultIsReadBack()
        {
            string file = Path.Combine(game.Data, "LevelSettings.txt");
            // The file gets one line, where one line per level is expected.
            File.WriteAllText(file, "0|9|3|1|0|0|0|0\n");
            LevelManager.Levels[0].IsLocked = true;
            LevelManager.LoadSettings();
            // Loading rebuilds the file with four lines, one per level, and unlocks the first
            // level again.
            Assert.Equal(4, File.ReadAllLines(file).Length);
            Assert.False(LevelManager.Levels[0].IsLocked);

            LevelManager.Levels[1].Score = 2;
            // A saved score of 2 comes back after the in-memory value is cleared and the file is
            // read.
            LevelManager.SaveSettings();
            LevelManager.Levels[1].Score = 0;
            LevelManager.LoadSettings();
            Assert.Equal(2, LevelManager.Levels[1].Score);

            // The fourth level is the last: there is no next level, and switching keeps the
            // current one.
            LevelManager.CurrentLevel = LevelManager.Levels[3];
            Assert.Null(LevelManager.NextLevel);
            Assert.Null(LevelManager.SwitchToNextLevel());
            Assert.Same(LevelManager.Levels[3], LevelManager.CurrentLevel);
        }

        [Fact]
        public void SettingsSignalTheirChangesAndAreReadBackFromTheirFile()
        {
            int changes = 0;
            HedeSettings.SettingsChanged count = () => changes++;
            HedeSettings.SettingsChangedEvent += count;
            try
            {
                HedeSettings.Sound = false;
                HedeSettings.SaveData();
                HedeSettings.Sound = true;
                HedeSettings.LoadData();
                Assert.False(HedeSettings.Sound);
                // Three signals are counted in total across the two assignments, the save and the
                // load, and the load brings back false.
                Assert.Equal(3, changes);
            }
            finally
            {
                // The handler is removed and sound is saved as on, so the static event and the
                // file are left as they were found.
                HedeSettings.SettingsChangedEvent -= count;
                HedeSettings.Sound = true;
                HedeSettings.SaveData();
            }
        }
    }
}
