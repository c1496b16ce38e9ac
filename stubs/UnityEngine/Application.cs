// Stand-in for UnityEngine.Application: platform, save folder, frame rate, reachability and OpenURL.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string s_path;

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath => s_path ??= Folder(Environment.GetEnvironmentVariable("PLINKO_SAVE") is string e && e != "" ? e : "save");
        public static void SetPersistentDataPath(string dir) => s_path = Folder(dir);
        /// <summary>
        /// OpenURL opens nothing in this stub and only writes the URL to stdout.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        static string Folder(string dir) => Directory.CreateDirectory(Path.GetFullPath(dir)).FullName;
    }
}
