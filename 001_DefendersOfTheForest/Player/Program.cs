// The console player: it does the engine's part for the game's scripts over the Unity stand-in of
// stubs/. It builds each scene that the game asks for (scenes are not written as assets), runs
// frames and feeds input from commands read one a line on standard input:
//   wait SECONDS | key NAME | click X Y | drag X1 Y1 X2 Y2 | press TEXT | cell X Z
// (press clicks the button drawn last frame with that text, else the control with that texture)
//   scene NAME | gui | objects | quit
// Screen points have their origin at the bottom left, as Unity's mouse has.
// Arguments: [persistent data folder]
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Fenledex.DefendersOfTheForest;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
string game = AppContext.BaseDirectory;
while (!Directory.Exists(Path.Combine(game, "Resources"))) game = Path.GetDirectoryName(game);
Application.dataPath = game;
Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "DefendersOfTheForest");
Directory.CreateDirectory(Application.persistentDataPath);
Screen.width = 1280;
Screen.height = 720;
const float frame = 1 / 30f;

Load("IntroScene");
for (string line; (line = Console.ReadLine()) != null;)
{
    string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (w.Length == 0 || w[0].StartsWith("#")) continue;
    Console.WriteLine("> " + line.Trim());
    float F(int i) => float.Parse(w[i]);
    switch (w[0])
    {
        case "wait": for (int i = 0; i < Math.Round(F(1) / frame); i++) Step(); break;
        case "key": Host.Key(Enum.Parse<KeyCode>(w[1])); Step(); break;
        case "click": Click(new Vector3(F(1), F(2), 0)); break;
        case "drag":
            for (int i = 0; i <= 10; i++) { Host.Mouse(new Vector3(F(1) + (F(3) - F(1)) * i / 10, F(2) + (F(4) - F(2)) * i / 10, 0), true); Step(); }
            Host.Mouse(new Vector3(F(3), F(4), 0), false);
            Step();
            break;
        case "press":
            string text = line.Trim().Substring(6);
            GuiRecord button = Host.Gui.LastOrDefault(r => r.Kind == "Button" && (r.Text == text || r.Texture == text)) ?? Host.Gui.LastOrDefault(r => r.Texture == text);
            if (button == null) Console.WriteLine("no control \"" + text + "\"");
            else Click(new Vector3(button.Rect.center.x, Screen.height - button.Rect.center.y, 0));
            break;
        case "cell": Click(LevelManager.CurrentLevel.Map.GridToScreen(new Vector3(F(1), 1, F(2)))); break;
        case "scene": Application.LoadLevel(w[1]); Step(); break;
        case "gui": foreach (GuiRecord r in Host.Gui) Console.WriteLine("  " + r); break;
        case "objects":
            foreach (GameObject g in Host.Objects.Where(g => g.transform.parent == null)) Console.WriteLine($"  {g.name} {g.transform.position}");
            break;
        case "quit": return;
        default: Console.WriteLine("unknown command: " + w[0]); break;
    }
}

void Click(Vector3 point)
{
    Host.Mouse(point, true);
    Step();
    Host.Mouse(point, false);
    Step();
}

void Step()
{
    Host.Frame(frame);
    for (string scene; (scene = Host.TakeSceneRequest()) != null;) Load(scene);
}

GameObject Make(string name, params Type[] components)
{
    GameObject g = new GameObject(name);
    foreach (Type t in components) g.AddComponent(t);
    return g;
}

void Camera(Vector3 position, float pitch)
{
    GameObject cam = Make("Main Camera", typeof(Camera));
    cam.tag = "MainCamera";
    cam.transform.position = position;
    cam.transform.rotation = Quaternion.Euler(pitch, 0, 0);
}

void Load(string scene)
{
    Console.WriteLine("== scene " + scene);
    Host.BeginScene();
    switch (scene)
    {
        case "IntroScene":
            Make("Logo");
            Make("Music", typeof(AudioSource));
            Make("Intro", typeof(IntroController));
            break;
        case "GameLoadingScene": Make("GameLoading", typeof(GameLoadingScene)); break;
        // No main-menu script exists: the "scene" command stands in for its buttons.
        case "MainMenuScene": Make("MenuMusic", typeof(AudioSource), typeof(Singleton)); break;
        case "LevelSelectionScene":
            Camera(new Vector3(0, 40, 16), 90);
            Make("LevelSelector", typeof(LevelSelectorGUIController));
            break;
        case "LevelLoadingScene":
            Make("Directional light", typeof(Light));
            Make("AdMobPlugin", typeof(AdMobPlugin));
            Make("LevelLoading", typeof(LevelLoadingScene));
            break;
        case "GameScene":
            Camera(new Vector3(0, 80, -60), 50);
            Make("Directional light", typeof(Light));
            Make("Game", typeof(GameController), typeof(AudioSource));
            Make("World", typeof(WorldController), typeof(AudioSource));
            Make("EnemyManager", typeof(EnemyManagerController), typeof(AudioSource));
            Make("GUI", typeof(GUIController), typeof(AudioSource));
            Make("AmbientSound", typeof(AudioSource));
            Make("AdMobPlugin", typeof(AdMobPlugin));
            break;
        case "ShopScene": Make("Shop", typeof(ShopController), typeof(AudioSource)); break;
        case "GuideScene": Make("Guide", typeof(Guide), typeof(AudioSource)); break;
        case "StoryScene": Make("Story", typeof(Story)); break;
        case "OutroScene": break;
        default: Console.WriteLine("no such scene: " + scene); break;
    }
    Host.EndScene();
}
