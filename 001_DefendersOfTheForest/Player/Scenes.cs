/*
 * Builds each of the game's scenes from a fixed set of named objects and their components, and
 * drives the game one 1/30 s frame at a time through the Host API. Start finds the folder that
 * holds Resources, sets the save folder and a 1280x720 screen, then builds IntroScene. Step runs a
 * frame, then builds whatever scene that frame asked for. Load wraps its objects in BeginScene and
 * EndScene, so that no Awake runs until every object of the scene exists.
 */
using System;
using System.IO;
using UnityEngine;
using Fenledex.DefendersOfTheForest;

/// <summary>
/// The engine's part of the player: it builds each scene that the game asks for, with the objects
/// that the game's scripts look up by name, and runs frames of 1/30 s.
/// </summary>
public static class Scenes
{
    public const float Frame = 1 / 30f;

    /// <summary>Sets the game's folders and the screen, then opens the first scene.</summary>
    public static void Start(string persistentDataPath)
    {
        string dir = AppContext.BaseDirectory;
        // Climbs one folder at a time, stepping down into 001_DefendersOfTheForest wherever it
        // sits in the current folder; the first GetDirectoryName only trims the trailing separator
        // of BaseDirectory.
        while (!Directory.Exists(Path.Combine(dir, "Resources")))
            dir = Directory.Exists(Path.Combine(dir, "001_DefendersOfTheForest")) ? Path.Combine(dir, "001_DefendersOfTheForest") : Path.GetDirectoryName(dir);
        Application.dataPath = dir;
        Application.persistentDataPath = persistentDataPath;
        Directory.CreateDirectory(persistentDataPath);
        Screen.width = 1280;
        Screen.height = 720;
        Load("IntroScene");
    }

    public static void Step()
    {
        Host.Frame(Frame);
        // A request only shows up here after Frame has destroyed every object not marked keep, so
        // the new scene starts from an empty world; TakeSceneRequest clears what it returns, so
        // each request is built once.
        for (string scene; (scene = Host.TakeSceneRequest()) != null;) Load(scene);
    }

    static GameObject Make(string name, params Type[] components)
    {
        GameObject g = new GameObject(name);
        foreach (Type t in components) g.AddComponent(t);
        return g;
    }

    static void Camera(Vector3 position, float pitch)
    {
        GameObject cam = Make("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.position = position;
        cam.transform.rotation = Quaternion.Euler(pitch, 0, 0);
    }

    public static void Load(string scene)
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
            // No main-menu script exists: the player's "scene" command stands in for its buttons.
            case "MainMenuScene": Make("MenuMusic", typeof(AudioSource), typeof(Singleton)); break;
            case "LevelSelectionScene":
                // Pitch 90 turns the view from +z to straight down, so this camera looks down from
                // 40 units above (0, 0, 16).
                Camera(new Vector3(0, 40, 16), 90);
                Make("LevelSelector", typeof(LevelSelectorGUIController));
                break;
            case "LevelLoadingScene":
                Make("Directional light", typeof(Light));
                Make("AdMobPlugin", typeof(AdMobPlugin));
                Make("LevelLoading", typeof(LevelLoadingScene));
                break;
            case "GameScene":
                // Pitched 50 degrees down, the view's forward is about (0, -0.77, 0.64), so from
                // 80 up and 60 back it meets the ground near z = 7.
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
            // Builds no objects, so no script runs in this scene and none can ask for another.
            case "OutroScene": break;
            // An unknown name still leaves an empty scene, because the old one was destroyed
            // before the request arrived.
            default: Console.WriteLine("no such scene: " + scene); break;
        }
        Host.EndScene();
    }
}
