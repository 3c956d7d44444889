/*
 * Runs the game end to end through the player. Each test feeds Play a newline-separated script of
 * commands (wait seconds, objects, gui, click, press, drag, key, cell, scene and the like),
 * starting from the ToMenu or ToFirstLevel prefix. It then asserts on the text returned and on the
 * files left in a folder from NewDataFolder. Each command is echoed as "> command", so
 * output.Split("> gui")[n] holds what follows the n-th gui listing, up to the next one. Tests that
 * need saved state pass one folder to several runs, or write Options.txt, Wallet.txt or
 * LevelSettings.txt before playing.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.PlayerRun;

namespace Tests
{
    /// <summary>One test a game job, each run through the player from the intro.</summary>
    public class GameJobTests
    {
        [Fact]
        public void IntroShakesTheLogoWritesOptionsAndOpensLoadingAfterFourSeconds()
        {
            string data = NewDataFolder();
            // The waits add up to 3, 3.5 and 4.1 seconds. So the logo is listed away from the
            // origin at 3 s, no loading scene has opened by 3.5 s, and one has opened by 4.1 s,
            // bracketing the four-second switch.
            string output = Play("wait 3\nobjects\nwait 0.5\nwait 0.6\n", data);
            Assert.DoesNotContain("(0.0, 0.0, 0.0)", After(output, "objects").Split('\n').First(l => l.Contains("Logo")));
            Assert.DoesNotContain("GameLoadingScene", After(output, "objects").Split("> wait 0.6")[0]);
            Assert.Contains("== scene GameLoadingScene", After(output, "wait 0.6"));
            // A fresh folder gets both options on; the space before the equals sign in the music
            // line is part of the expected text.
            Assert.Equal(new[] { "Sound=True", "music =True" }, File.ReadAllLines(Path.Combine(data, "Options.txt")));
        }

        [Fact]
        public void LoadingReadsLevelsProgressAndWalletThenOpensTheMainMenu()
        {
            string data = NewDataFolder();
            string output = Play(ToMenu, data);
            Assert.Contains("== scene MainMenuScene", output);
            string[] progress = File.ReadAllLines(Path.Combine(data, "LevelSettings.txt"));
            // One line a level with bar-separated fields. The fifth field is 1 for levels 2 to 4,
            // and later tests clear it to unlock a level: a win turns row 1 into 1|0|0|0|0|, and
            // an edit of 3|0|0|0|1| opens level 4.
            Assert.Equal(new[] { "0|0|0|0|0|0|0|0", "1|0|0|0|1|0|0|0", "2|0|0|0|1|0|0|0", "3|0|0|0|1|0|0|0" }, progress);
            // The first wallet field is the coin count: it reads 5|0 after a level paid +5, and
            // 150 becomes 50 after a 100-coin purchase in the shop test.
            Assert.Equal("0|0", File.ReadAllLines(Path.Combine(data, "Wallet.txt"))[0]);
        }

        [Fact]
        public void LevelSelectionShowsLocksNumbersAndStarsScrollsAndOpensAnUnlockedLevel()
        {
            // Only level 1 is unlocked, so only its number is drawn and the other three tiles show
            // lock icons. The drags move the pointer 200 pixels left, then 100 right, and the
            // camera's x goes 19.9, 39.7, 29.7; the click at (165, 346) lands on the first tile.
            string output = Play(ToMenu + "scene LevelSelectionScene\nwait 0.2\ngui\nobjects\ndrag 900 600 700 600\nobjects\ndrag 700 600 800 600\nobjects\nclick 165 346\nwait 0.1\nobjects\nscene LevelSelectionScene\nkey Escape\n");
            string gui = After(output, "gui");
            Assert.Contains("Label (169, 324, 307x58) \"1\"", gui);
            Assert.DoesNotContain("\"2\"", gui);
            Assert.Equal(3, gui.Split("[lockedIcon]").Length - 1);
            Assert.Equal(3, gui.Split("[star0]").Length - 1);
            Assert.Contains("Main Camera (19.9, 40.0, 16.0)", output.Split("> drag")[0]);
            // The camera stays between the second tile and the second-to-last.
            Assert.Contains("Main Camera (39.7, 40.0, 16.0)", output.Split("> drag")[1]);
            Assert.Contains("Main Camera (29.7, 40.0, 16.0)", output.Split("> drag")[2]);
            // The text after the click, up to the next scene command, must show level loading and
            // must not mention MenuMusic.
            string level = output.Split("> click 165 346")[1];
            Assert.Contains("== scene LevelLoadingScene", level);
            Assert.DoesNotContain("MenuMusic", level.Split("> scene")[0]);
            Assert.EndsWith("== scene MainMenuScene\n", output);
        }

        [Fact]
        public void LevelLoadingShowsATipAndTheAdThenStartsTheGame()
        {
            // The gui listing comes after the ad is reported, so "Ad shown" is looked for only in
            // the text before it.
            string output = Play(ToMenu + "scene LevelSelectionScene\nwait 0.2\nclick 310 346\nwait 0.2\ngui\npress Start\nwait 0.1\n");
            string loading = After(output, "gui");
            Assert.Matches(@"\[tip[1-7]\]", loading);
            Assert.Contains("Label (614, 324, 384x324)", loading);
            Assert.Contains("Ad shown", output.Split("> gui")[0]);
            Assert.Contains("== scene GameScene", After(output, "press Start"));

            // Eight loads draw more than one of the seven tips.
            string loads = Play(ToMenu + string.Concat(Enumerable.Repeat("scene LevelLoadingScene\nwait 0.1\ngui\n", 8)));
            Assert.True(Regex.Matches(loads, @"\[tip\d\]").Select(m => m.Value).Distinct().Count() > 1);

            string data = NewDataFolder();
            // A wallet whose second field is 1 makes the loading screen report the ad hidden
            // instead of shown.
            File.WriteAllText(Path.Combine(data, "Wallet.txt"), "0|1\n");
            Assert.Contains("Ad hidden", Play(ToFirstLevel, data));
        }

        [Fact]
        public void TheWorldIsBuiltFromTheMapWithTheHud()
        {
            // Cells map to world squares 10 units wide: x = 10 * first - 35 and z = 10 * second -
            // 35. So cell 4 1 is (5, -25), the tree at (-15, -15) is cell 2 2 where the next tests
            // open a ring, and the road row z = -5 is row 3.
            string output = Play(ToFirstLevel + "objects\ngui\ncell 1 3\ngui\n");
            string objects = After(output, "objects");
            Assert.Contains("Ground (0.0, 0.0, 0.0)", objects);
            Assert.Contains("Tree(Clone) (-15.0, 0.0, -15.0)", objects);
            Assert.Contains("world_1(Clone) (15.0, 0.0, -15.0)", objects);
            string hud = After(output, "gui").Split("> cell")[0];
            // The HUD opens on level 1 with zero of two waves passed, three seeds, and the values
            // 20, 0 and 100.
            foreach (string box in new[] { "\"LEVEL 1\"", "\"0 of 2\"", "\"20\"", "\"0\"", "\"100\"", "\"3\" [seed]" })
                Assert.Contains(box, hud);
            // A road square offers no seed (the seed button would stand at 449, 390).
            Assert.DoesNotContain("Button (449, 390", After(output, "cell 1 3"));
        }

        [Fact]
        public void ASeedPlantsATreeOnAFreeCellAndTreesProduceSeeds()
        {
            // Cell 4 1 is free ground, so a seed button is offered there. Planting drops the seed
            // count from 3 to 2, and eight seconds later it is back at 3.
            string output = Play(ToFirstLevel + "cell 4 1\ngui\npress seed\nobjects\ngui\nwait 8\ngui\ndrag 640 300 640 719\nobjects\n");
            Assert.Contains("Button (647, 513, 60x60) \"\" [seed]", After(output, "cell 4 1"));
            Assert.Contains("Tree(Clone) (5.0, 0.0, -25.0)", output.Split("> objects")[1]);
            // Over the sky no cell is picked: the highlighter stands off the board, at cell (-1, -1).
            Assert.Contains("GridHighlighterPrefab(Clone) (-45.0, 1.0, -45.0)", After(output, "objects"));
            Assert.Contains("\"2\" [seed]", output.Split("> gui")[2]);
            Assert.Contains("\"3\" [seed]", After(output, "gui"));
        }

        [Fact]
        public void ATreeOffersTheAnimalsBuysUpgradesAndSendsAwayGreyingWhatHopeCannotPay()
        {
            // Buys a monkey on the tree at cell 2 2, reopens it to upgrade, then presses monkey
            // again, after which no monkey is listed. It then plants on 4 4 and 2 4 to buy a bear
            // and an eagle, and plants on 2 0 to open a ring it can't afford.
            string output = Play(ToFirstLevel +
                "cell 2 2\ngui\npress monkey\nobjects\ncell 2 2\ngui\npress upgrade\nwait 0.1\ngui\npress monkey\nwait 0.1\nobjects\n" +
                "cell 4 4\npress seed\ncell 2 4\npress seed\ncell 4 4\npress bear\ncell 2 4\npress eagle\n" +
                "cell 2 0\npress seed\ncell 2 0\ngui\n");
            string ring = output.Split("> gui")[1];
            Assert.Equal(5, ring.Split("\"30\"").Length - 1);
            Assert.Contains("[monkey]", ring);
            Assert.Contains("Monkey(Clone)", output.Split("> objects")[1]);
            // Once the monkey is bought, the ring shows 70 and offers an upgrade; after the
            // upgrade it offers none.
            Assert.Contains("\"70\"", output.Split("> gui")[2]);
            Assert.Contains("[upgrade]", output.Split("> gui")[2]);
            Assert.DoesNotContain("[upgrade]", output.Split("> gui")[3]);
            Assert.DoesNotContain("Monkey(Clone)", After(output, "objects"));
            // With 10 left, the unaffordable choice is drawn grey and its 30 price is disabled.
            string poor = After(output, "gui");
            Assert.Contains("\"10\"", poor);
            Assert.Contains("[bear_gray]", poor);
            Assert.Contains("\"30\" (disabled)", poor);
        }

        [Fact]
        public void WavesWalkTheRoadCostO2AtTheBaseAndEndInGameOver()
        {
            // Snapshots fall at 2.2, 4.2, 10.2 and 30.2 seconds into the level. They show wave 1
            // announced, an axe lumberjack on row z = -5, no lumberjacks left after the base was
            // hit, and the game-over window.
            string output = Play(ToFirstLevel + "wait 2.2\ngui\nwait 2\nobjects\nwait 6\nobjects\ngui\nwait 20\ngui\n");
            Assert.Contains("\"WAVE 1\"", output.Split("> gui")[1]);
            // Walking the road's first row (z = -5) towards the bend.
            Assert.Matches(@"ljWithAxePrefab\(Clone\) \(-2\d\.\d, 0\.0, -5\.0\)", output.Split("> objects")[1]);
            string later = output.Split("> objects")[2];
            Assert.DoesNotContain("ljWith", later);
            Assert.Contains("\"10\"", later);
            // The shake of the second hit ends with the camera back where it was.
            Assert.Contains("Main Camera (0.0, 80.0, -60.0)", later);
            Assert.Contains("\"1 of 2\"", later);
            string end = After(output, "gui");
            Assert.Contains("GAME OVER", end);
            foreach (string button in new[] { "\"Play Again\"", "[homeicon]", "\"Go to Shop\"" })
                Assert.Contains(button, end);
        }

        [Fact]
        public void DefendersHitEnemiesAndDeathsCreditHope()
        {
            // Plants two trees, then buys a monkey on 2 2, a bear on 2 4 and a beehive on 4 4.
            // After 3.9 seconds a -10 hit and a +10 hope reward show, and 30 more seconds clear
            // the level.
            string output = Play(ToFirstLevel + "cell 2 4\npress seed\ncell 4 4\npress seed\n" +
                "cell 2 2\npress monkey\ncell 2 4\npress bear\ncell 4 4\npress beehive\nwait 3.9\nobjects\ngui\nwait 30\ngui\n");
            // The bear has left its resting place above the road to fight on it.
            Assert.Matches(@"Bear\(Clone\) \(-\d+\.\d, 1\.0, -[4-6]\.\d\)", After(output, "objects"));
            string fight = output.Split("> gui")[1];
            Assert.Contains("\"-10\"", fight);
            Assert.Contains("\"+10 HOPE\"", fight);
            Assert.Contains("LEVEL CLEARED", After(output, "gui"));
        }

        [Fact]
        public void AFinishedLevelScoresPaysUnlocksTheNextAndTheLastOneOpensTheOutro()
        {
            string data = NewDataFolder();
            // Key E ends the level cleared, as the next gui shows. Next Level then opens level 2's
            // loading, and Start plays it.
            string output = Play(ToFirstLevel + "key E\ngui\npress Next Level\nwait 0.1\npress Start\nwait 0.1\ngui\n", data);
            string cleared = output.Split("> gui")[1];
            Assert.Contains("LEVEL CLEARED", cleared);
            Assert.Contains("\"+5\"", cleared);
            Assert.Contains("\"LEVEL 2\"", output.Split("> gui")[2]);
            string file = Path.Combine(data, "LevelSettings.txt");
            string[] progress = File.ReadAllLines(file);
            // After the win, row 0 reads 0|1|3|1|0| and row 1's fifth field has dropped from 1 to
            // 0.
            Assert.StartsWith("0|1|3|1|0|", progress[0]);
            Assert.StartsWith("1|0|0|0|0|", progress[1]);
            Assert.Equal("5|0", File.ReadAllLines(Path.Combine(data, "Wallet.txt"))[0]);

            // Level 4, unlocked as a player's progress would, is the last: Next Level opens the outro.
            File.WriteAllText(file, File.ReadAllText(file).Replace("3|0|0|0|1|", "3|0|0|0|0|"));
            // The drag scrolls the tiles so the click at (945, 346) falls on level 4, and key E
            // then clears it.
            output = Play(ToMenu + "scene LevelSelectionScene\nwait 0.2\ndrag 900 600 700 600\nclick 945 346\nwait 0.2\npress Start\nwait 0.2\ngui\nkey E\npress Next Level\n", data);
            Assert.Contains("\"LEVEL 4\"", After(output, "gui"));
            Assert.Contains("== scene OutroScene", After(output, "press Next Level"));
            Assert.StartsWith("3|1|3|1|0|", File.ReadAllLines(file)[3]);
        }

        [Fact]
        public void ZoomPanPauseSpeedAndTheMenuWithSettingsRestartAndMainMenu()
        {
            string data = NewDataFolder();
            // Wheel turns of 3 and of 30 both leave the field of view at 63. A right-drag of 100
            // pixels moves the camera's x from 0 to 500 while its height and depth stay.
            string output = Play(ToFirstLevel + "wheel 3\nobjects\nwheel 30\nobjects\nrdrag 600 300 700 300\nobjects\npress pause\nwait 0.1\ngui\npress speedUp\nwait 0.1\ngui\n" +
                "cell 4 1\npress Gear\nwait 0.1\ngui\npress Resume\nkey Escape\ngui\npress cancelicon\n" +
                "press Resume\nwait 1\nkey Escape\npress Restart Level\nwait 0.1\npress Start\nwait 1\nkey Escape\npress Back To Main Menu\n", data);
            string[] objects = output.Split("> objects");
            Assert.Contains("Main Camera (0.0, 80.0, -60.0) fov 63\n", objects[1]);
            Assert.Contains("Main Camera (0.0, 80.0, -60.0) fov 63\n", objects[2]);
            Assert.Contains("Main Camera (500.0, 80.0, -60.0) fov 63\n", objects[3]);
            Assert.Contains("[play]", output.Split("> gui")[1]);
            Assert.Contains("[normalSpeed]", output.Split("> gui")[2]);
            // The gear's menu closes the seed button, so nothing is planted through the menu.
            Assert.Contains("PAUSE MENU", output.Split("> gui")[3]);
            Assert.DoesNotContain("[seed]", output.Split("> gui")[3]);
            Assert.Contains("PAUSE MENU", output.Split("> gui")[4]);
            // Only the music line changes during the menu presses, to False; sound stays on.
            Assert.Equal(new[] { "Sound=True", "music =False" }, File.ReadAllLines(Path.Combine(data, "Options.txt")));
            // Restart Level passes through the loading scene again, where Start is pressed before
            // the last Escape and Back To Main Menu.
            Assert.Contains("== scene LevelLoadingScene", After(output, "press Restart Level"));
            Assert.Contains("== scene MainMenuScene", After(output, "press Back To Main Menu"));
        }

        [Fact]
        public void TheGuideShowsTheStoryAndTheDefendersScrollsAndGoesBack()
        {
            // The drag moves the pointer 100 pixels and the BeeHive label's y from 372 to 272.
            string output = Play(ToMenu + "scene GuideScene\nwait 0.1\ngui\npress DEFENDERS\nwait 0.1\ngui\ndrag 600 300 600 400\ngui\nkey Escape\n");
            Assert.Contains("The lumberjacks are coming for the forest.", output.Split("> gui")[1]);
            string defenders = output.Split("> gui")[2];
            Assert.Contains("Label (384, 372, 213x106) \"BeeHive\"", defenders);
            Assert.Contains("Stings every enemy in range once a second.", defenders);
            Assert.Contains("Label (384, 272, 213x106) \"BeeHive\"", output.Split("> gui")[3]);
            Assert.EndsWith("== scene MainMenuScene\n", output);
        }

        [Fact]
        public void TheShopSellsStepsForCoinsRefusesWithoutAndItsPacksFailUnpaid()
        {
            string data = NewDataFolder();
            // The first run only creates the data files; the wallet is then overwritten with 150
            // coins before the shop run.
            Play(ToMenu, data);
            File.WriteAllText(Path.Combine(data, "Wallet.txt"), "150|0\n");
            // Pressing 100 spends 100 of the 150 coins, and the first Skunk Damage step then shows
            // as bought. The 1000-coin pack fails unpaid, and the log reports billing not
            // supported.
            string output = Play(ToMenu + "scene ShopScene\nwait 0.1\ngui\npress 100\nwait 0.1\ngui\npress Buy 1000 coins: 3.33 TL\nwait 0.1\ngui\nkey Escape\n", data);
            Assert.Contains("Billing not supported", output);
            string before = output.Split("> gui")[1];
            Assert.Contains("Button (652, 180, 120x48) \"100\" [coins]\n", before);
            foreach (string group in new[] { "General", "Bear", "BeeHive", "Eagle", "Monkey", "Skunk" })
                Assert.Contains("x96) \"\" [" + group + "]\n", before);
            Assert.Contains("Texture (392, 1224, 48x36) \"\" [NotBoughtItem]", before);
            string after = output.Split("> gui")[2];
            Assert.Contains("Label (960, 43, 256x72) \"50\"", after);
            // With 50 coins left, the 100-coin button is disabled.
            Assert.Contains("Button (652, 180, 120x48) \"100\" [coins] (disabled)", after);
            Assert.Contains("[Skunk]\n  Label (92, 1224, 250x48) \"Damage\"\n  Texture (392, 1224, 48x36) \"\" [BoughtItem]\n  Texture (443, 1224, 48x36) \"\" [NotBoughtItem]\n  Texture (494, 1224, 48x36) \"\" [NotBoughtItem]\n", after);
            Assert.Contains("Purchase failed: unpaid", After(output, "gui"));
            string[] wallet = File.ReadAllLines(Path.Combine(data, "Wallet.txt"));
            Assert.Equal("50|0", wallet[0]);
            // The wallet keeps bought steps as Group.Stat|count lines after the coin line.
            Assert.Contains("Skunk.Damage|1", wallet);
            Assert.EndsWith("== scene MainMenuScene\n", output);
        }

        [Fact]
        public void TheStoryScreenGoesBackToTheMainMenu()
        {
            // Back on the story screen leads to the main menu.
            string output = Play(ToMenu + "scene StoryScene\nwait 0.1\npress Back\n");
            Assert.Contains("== scene MainMenuScene", After(output, "press Back"));
        }
    }
}
