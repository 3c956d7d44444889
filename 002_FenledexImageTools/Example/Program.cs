using System;
using System.IO;
using Fenledex.ImageTools;

// Bakes every level of a level file into "<level name>FullTex.png" in the output folder.
if (args.Length != 3)
{
    Console.WriteLine("usage: Example <level file> <tiles folder> <output folder>");
    return 1;
}
Directory.CreateDirectory(args[2]);
ImageGenerator.Generate(args[0], args[1], args[2]);
foreach (Level level in ImageGenerator.Levels.Values)
{
    string file = Path.Combine(args[2], level.name + "FullTex.png");
    Console.WriteLine("wrote " + file);
}
return 0;
