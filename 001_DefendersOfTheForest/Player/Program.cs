// The console player: it does the engine's part for the game's scripts over the Unity stand-in of
// stubs/ (see Scenes), runs frames and feeds input from commands read one a line on standard input:
//   wait SECONDS | key NAME | click X Y | drag X1 Y1 X2 Y2 | rdrag X1 Y1 X2 Y2 | wheel AMOUNT
//   press TEXT | cell X Z
//   scene NAME | gui | objects | quit
// press clicks the button drawn last frame with that text, else the control with that texture.
// Screen points have their origin at the bottom left, as Unity's mouse has.
// Arguments: [persistent data folder]
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Fenledex.DefendersOfTheForest;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Scenes.Start(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "DefendersOfTheForest"));
for (string line; (line = Console.ReadLine()) != null;)
{
    string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (w.Length == 0 || w[0].StartsWith("#")) continue;
    Console.WriteLine("> " + line.Trim());
    float F(int i) => float.Parse(w[i]);
    switch (w[0])
    {
        case "wait": for (int i = 0; i < Math.Round(F(1) / Scenes.Frame); i++) Scenes.Step(); break;
        case "key": Host.Key(Enum.Parse<KeyCode>(w[1])); Scenes.Step(); break;
        case "click": Click(new Vector3(F(1), F(2), 0)); break;
        case "drag": case "rdrag":
            bool right = w[0] == "rdrag";
            for (int i = 0; i <= 10; i++) { Host.Mouse(new Vector3(F(1) + (F(3) - F(1)) * i / 10, F(2) + (F(4) - F(2)) * i / 10, 0), !right, right); Scenes.Step(); }
            Host.Mouse(new Vector3(F(3), F(4), 0), false);
            Scenes.Step();
            break;
        case "wheel": Host.Mouse(Input.mousePosition, false, false, F(1)); Scenes.Step(); Host.Mouse(Input.mousePosition, false); break;
        case "press":
            string text = line.Trim().Substring(6);
            GuiRecord control = Host.Gui.LastOrDefault(r => r.Kind == "Button" && (r.Text == text || r.Texture == text)) ?? Host.Gui.LastOrDefault(r => r.Texture == text);
            if (control == null) Console.WriteLine("no control \"" + text + "\"");
            else Click(new Vector3(control.Rect.center.x, Screen.height - control.Rect.center.y, 0));
            break;
        case "cell":
            if (GameObject.Find("World") == null) Console.WriteLine("no level is being played");
            else Click(LevelManager.CurrentLevel.Map.GridToScreen(new Vector3(F(1), 1, F(2))));
            break;
        case "scene": Application.LoadLevel(w[1]); Scenes.Step(); break;
        case "gui": foreach (GuiRecord r in Host.Gui) Console.WriteLine("  " + r); break;
        case "objects":
            foreach (GameObject g in Host.Objects.Where(g => g.transform.parent == null)) Console.WriteLine($"  {g.name} {g.transform.position}" + (g.GetComponent<Camera>() is Camera c ? $" fov {c.fieldOfView}" : ""));
            break;
        case "quit": return;
        default: Console.WriteLine("unknown command: " + w[0]); break;
    }
}

void Click(Vector3 point)
{
    Host.Mouse(point, true);
    Scenes.Step();
    Host.Mouse(point, false);
    Scenes.Step();
}
