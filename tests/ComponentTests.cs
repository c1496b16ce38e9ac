// Job 17: scene components and example scripts, run in the start's scene through its `demo` command.
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ComponentTests
    {
        [Fact]
        public void CameraSizeGrowsOnATallScreenOnly()
        {
            try
            {
                Screen.SetResolution(1125, 2436, true);
                Play.Start(Play.NewSave());
                Assert.Equal("PlayerCamera: screen 1125x2436 size 11.80\n", Play.Do("demo camera"));
                Screen.SetResolution(1242, 2208, true);
                Play.Start(Play.NewSave());
                Assert.Equal("PlayerCamera: screen 1242x2208 size 10.00\n", Play.Do("demo camera"));
            }
            finally
            {
                Screen.SetResolution(1080, 1920, true);
            }
        }

        [Fact]
        public void MoveBetweenTakesItsPositionsInTurnAndWrapsToTheFirst()
        {
            Play.Start(Play.NewSave());
            string[] lines = Play.Do("demo move").Split('\n');
            Assert.EndsWith("at (0.0, 0.0) next target 0 (2.0, 0.0)", lines[0]);
            Assert.EndsWith("at (1.7, 0.0) next target 1 (2.0, 2.0)", lines[1]);
            Assert.EndsWith("at (2.0, 1.7) next target 2 (0.0, 0.0)", lines[2]);
            Assert.EndsWith("at (0.2, 0.2) next target 0 (2.0, 0.0)", lines[3]);
        }

        [Fact]
        public void RemoteSettingsGiveFileValuesElseDefaultsAndPassUpdatesOnAFrameLater()
        {
            Play.Start(Play.NewSave());
            string root = Resources.Root, dir = Play.NewSave();
            File.WriteAllText(Path.Combine(dir, "RemoteSettings.json"), "{\"balls\": 7, \"speed\": 1.5, \"title\": \"Hi\", \"sale\": true}");
            string s;
            try
            {
                Resources.Root = dir;
                s = Play.Do("demo remote");
            }
            finally
            {
                Resources.Root = root;
            }
            Assert.Contains("balls: 7\nspeed: 1.5\ntitle: \"Hi\"\nsale: True\nmissing: 7 0.5 \"none\" True\n", s);
            var m = Regex.Match(s, @"Updated at frame (\d+), OnRemoteSettingsUpdated at frame (\d+)");
            Assert.Equal(int.Parse(m.Groups[1].Value) + 1, int.Parse(m.Groups[2].Value));
        }

        [Fact]
        public void SerializableDictionaryRoundTripsThroughJson()
        {
            Play.Start(Play.NewSave());
            Assert.Equal("SerializableDictionary: {\"_keys\":[\"red\",\"gold\"],\"_values\":[1,2]} -> red=1, gold=2\n", Play.Do("demo dict"));
        }

        [Fact]
        public void BenchmarkMakesItsLabelCountOfTheSpawnTypesKind()
        {
            Play.Start(Play.NewSave());
            Assert.Equal("Benchmark03: 5 labels: 5 TextMeshPro \"@\" at (0.0, 0.0)\n", Play.Do("demo bench 5 0"));
            Assert.Equal("Benchmark03: 3 labels: 3 TextMesh \"@\" at (0.0, 0.0)\n", Play.Do("demo bench 3 1"));
        }
    }
}
