using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>Runs the console player in its own process on a script, as a user runs the game.</summary>
    public static class PlayerRun
    {
        public const string ToMenu = "key Space\nwait 0.5\n";
        // The first level's tile sits left of the centre while the camera starts on the second.
        public const string ToFirstLevel = ToMenu + "scene LevelSelectionScene\nwait 0.2\nclick 310 346\nwait 0.2\npress Start\nwait 0.2\n";

        public static string NewDataFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "forest_" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Play(string script, string dataFolder = null)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
            start.ArgumentList.Add(dataFolder ?? NewDataFolder());
            using (Process player = Process.Start(start))
            {
                player.StandardInput.Write(script);
                player.StandardInput.Close();
                string output = player.StandardOutput.ReadToEnd();
                player.WaitForExit();
                Assert.DoesNotContain("Exception", output);
                return output;
            }
        }

        /// <summary>The output after the last occurrence of a command line.</summary>
        public static string After(string output, string command) => output.Substring(output.LastIndexOf("> " + command, StringComparison.Ordinal));
    }
}
