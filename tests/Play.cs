// Test harness: starts the game's scene as the start builds it, on a save folder, and types commands into it.
using System;
using System.IO;
using PlinkoHost;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Play
    {
        // A new save folder, as on a first launch.
        public static string NewSave()
        {
            string dir = Path.Combine(Path.GetTempPath(), "plinko-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // Starts the program on the save folder (stopping any scene still running) and runs its first frames.
        public static void Start(string save)
        {
            Engine.Reset();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.SetPersistentDataPath(save);
            Scene.Build();
            Engine.Run(0.1f);
        }

        // Types commands, one a line, and returns what they print.
        public static string Do(params string[] lines)
        {
            string output = "";
            foreach (string line in lines)
            {
                output += Commands.Execute(line);
            }
            return output;
        }

        public static string Show()
        {
            return Do("show");
        }
    }
}
