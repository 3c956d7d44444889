using System.Linq;
using Fenledex.DefendersOfTheForest;
using UnityEngine;
using Xunit;

namespace Tests
{
    [CollectionDefinition("game in this process")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    /// <summary>
    /// The game run in this process once, from the intro to the main menu, as the player runs it:
    /// LevelManager.Init and SoundPlayer.Init fill static tables that allow one start a process.
    /// </summary>
    public class GameFixture
    {
        public readonly string Data = PlayerRun.NewDataFolder();

        public GameFixture()
        {
            Host.Seed(1);
            Scenes.Start(Data);
            Host.Key(KeyCode.Space);
            Run(0.6f);
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < seconds / Scenes.Frame; i++) Scenes.Step();
        }

        public static void Click(Vector3 point)
        {
            Host.Mouse(point, true);
            Scenes.Step();
            Host.Mouse(point, false);
            Scenes.Step();
        }

        /// <summary>Clicks the control drawn last frame with this texture.</summary>
        public static void Press(string texture)
        {
            Rect r = Host.Gui.Last(g => g.Texture == texture || g.Text == texture).Rect;
            Click(new Vector3(r.center.x, Screen.height - r.center.y, 0));
        }

        /// <summary>Opens the first level's game scene; no wave comes unless a test sends one.</summary>
        public static GameController Play()
        {
            LevelManager.CurrentLevel = LevelManager.Levels[0];
            Application.LoadLevel("GameScene");
            Run(0.1f);
            GameObject.Find("EnemyManager").GetComponent<EnemyManagerController>().CancelInvoke("Spawn");
            return GameObject.Find("Game").GetComponent<GameController>();
        }

        /// <summary>An enemy placed as the enemy manager places one, with its wave's id.</summary>
        public static EnemyController Enemy(string prefab, Vector3 position, int id = 0)
        {
            GameObject obj = Object.Instantiate(Resources.Load("Prefabs/" + prefab), position, Quaternion.identity) as GameObject;
            EnemyController enemy = obj.GetComponent<EnemyController>();
            enemy.ID = id;
            Scenes.Step();
            return enemy;
        }

        public static int Count(string name) => Host.Objects.Count(g => g.name == name);
    }
}
