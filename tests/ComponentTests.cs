// Scene components and example scripts, run in the start's scene through its `demo` command.
using System;
using System.IO;
using System.Text.RegularExpressions;
using PlinkoHost;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test runs a scene component through the host's demo command and compares its printed
    /// line.
    /// </summary>
    public class ComponentTests
    {
        [Fact]
        public void CameraSizeGrowsOnATallScreenOnly()
        {
            try
            {
                // 1125x2436 is taller than 16:9, so the camera size rises from 10 to 11.80;
                // 1242x2208 is exactly 9:16 and keeps 10.00.
                Screen.SetResolution(1125, 2436, true);
                Play.Start(Play.NewSave());
                Assert.Equal("PlayerCamera: screen 1125x2436 size 11.80\n", Play.Do("demo camera"));
                Screen.SetResolution(1242, 2208, true);
                Play.Start(Play.NewSave());
                Assert.Equal("PlayerCamera: screen 1242x2208 size 10.00\n", Play.Do("demo camera"));
            }
            finally
            {
                // Restores the resolution the other tests expect, even when an assert fails.
                Screen.SetResolution(1080, 1920, true);
            }
        }

        [Fact]
        public void MoveBetweenTakesItsPositionsInTurnAndWrapsToTheFirst()
        {
            Play.Start(Play.NewSave());
            string[] lines = Play.Do("demo move").Split('\n');
            // Targets are (2,0), (2,2) and (0,0) in turn; each line shows the position reached and
            // the next target.
            Assert.EndsWith("at (0.0, 0.0) next target 0 (2.0, 0.0)", lines[0]);
            Assert.EndsWith("at (1.7, 0.0) next target 1 (2.0, 2.0)", lines[1]);
            Assert.EndsWith("at (2.0, 1.7) next target 2 (0.0, 0.0)", lines[2]);
            // After the third target the index wraps back to 0.
            Assert.EndsWith("at (0.2, 0.2) next target 0 (2.0, 0.0)", lines[3]);
        }

        [Fact]
        public void RemoteSettingsGiveFileValuesElseDefaultsAndPassUpdatesOnAFrameLater()
        {
            Play.Start(Play.NewSave());
            // Play.NewSave gives a fresh directory, used here as a resources root holding only the
            // settings file.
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
                // The root is put back even if the demo throws, so later tests load the usual
                // resources.
                Resources.Root = root;
            }
            // The missing line shows the defaults the demo passes for keys the file does not hold:
            // 7, 0.5, "none" and True.
            Assert.Contains("balls: 7\nspeed: 1.5\ntitle: \"Hi\"\nsale: True\nmissing: 7 0.5 \"none\" True\n", s);
            var m = Regex.Match(s, @"Updated at frame (\d+), OnRemoteSettingsUpdated at frame (\d+)");
            // The update callback must fire exactly one frame after the settings were updated.
            Assert.Equal(int.Parse(m.Groups[1].Value) + 1, int.Parse(m.Groups[2].Value));
        }

        [Fact]
        public void SerializableDictionaryRoundTripsThroughJson()
        {
            Play.Start(Play.NewSave());
            // The dictionary serialises as parallel _keys and _values arrays, keeping insertion
            // order red then gold.
            Assert.Equal("SerializableDictionary: {\"_keys\":[\"red\",\"gold\"],\"_values\":[1,2]} -> red=1, gold=2\n", Play.Do("demo dict"));
            var dict = new SerializableDictionary<string, int> { { "star", 3 } };
            // A round trip through JsonUtility must keep the entry reachable by its key.
            Assert.Equal(3, JsonUtility.FromJson<SerializableDictionary<string, int>>(JsonUtility.ToJson(dict))["star"]);
        }

        [Fact]
        public void BenchmarkMakesItsLabelCountOfTheSpawnTypesKind()
        {
            Play.Start(Play.NewSave());
            // The demo's arguments are the label count and the spawn type: 0 gives TextMeshPro
            // labels, 1 gives TextMesh.
            Assert.Equal("Benchmark03: 5 labels: 5 TextMeshPro \"@\" at (0.0, 0.0)\n", Play.Do("demo bench 5 0"));
            Assert.Equal("Benchmark03: 3 labels: 3 TextMesh \"@\" at (0.0, 0.0)\n", Play.Do("demo bench 3 1"));
        }

        [Fact]
        public void APegsBurstDestroysItselfAfterItsLifetime()
        {
            Play.Start(Play.NewSave());
            Play.Do("wait 4", "press Continue", "touch down 540 1000", "touch up 540 1000", "wait 1");
            var peg = Hits.Pegs()[0];
            // Hits the first peg once per point of value so it dies and spawns its burst effect.
            for (int i = peg.GetValue(); i > 0; i--)
            {
                Play.Do("hit " + peg.GetPosY() + " " + peg.GetPosX());
            }
            Assert.Matches("^AutoDestroy: \\w+Burst\\(Clone\\) lifetime 1s\n", Play.Do("demo autodestroy"));
            // With a 1 s lifetime, 1.1 s later no burst is left alive.
            Assert.Equal("AutoDestroy: none live\n", Play.Do("wait 1.1", "demo autodestroy"));
        }

        [Fact]
        public void PopupsCloseOrCallBackAndTheSpinnerTurnsOnlyWhileTimeRuns()
        {
            Play.Start(Play.NewSave());
            // The peg turns 60 degrees in 0.5 s while the text stays at 0, and with time scale 0
            // another 0.5 s adds nothing.
            Assert.Equal("FTUEPegSpinner: 0.5s: peg 60 deg, text 0 deg; 0.5s more at time scale 0: peg 60 deg\n", Play.Do("demo spinner"));
            Assert.Contains("MoreLevelsPopup", Play.Do("demo morelevels", "show"));
            Assert.DoesNotContain("MoreLevelsPopup", Play.Do("press OK", "show"));
            var log = new StringWriter();
            var stderr = Console.Error;
            // The video popup writes its result to standard error, so the stream is captured and
            // restored afterwards.
            Console.SetError(log);
            try
            {
                Play.Do("demo video", "press Watch", "demo video", "press Cancel");
            }
            finally
            {
                Console.SetError(stderr);
            }
            // Carriage returns are removed so the match holds on Windows line endings.
            Assert.Contains("WatchVideoForPowerUp: confirmed\nWatchVideoForPowerUp: cancelled\n", log.ToString().Replace("\r", ""));
        }

        [Fact]
        public void AnalyticsAndPaymentWorkOffAndroidAndFailOnAMissingConfigAndEventsReachOnlyListeners()
        {
            Play.Start(Play.NewSave());
            Assert.Contains("EventPush.InitTD(MediationConfiguration): done\nEventPush.PushEvent, PushEventWithLabel: done\n", Play.Do("demo push"));
            // A config name that cannot be loaded surfaces as a SystemException naming that
            // config.
            Assert.Contains("EventPush.InitTD(Missing): SystemException: Failed to load project config file:Missing\n", Play.Do("demo push Missing"));
            Assert.Contains("Payment.Init(MediationConfiguration): done\nPayment.Pause, Resume, DoPause, Exit: done\n", Play.Do("demo pay"));
            Assert.Contains("Payment.Init(Missing): SystemException", Play.Do("demo pay Missing"));
            // With no listeners nothing is raised; with listeners each event is reported, those
            // with an argument showing 5.
            Assert.Equal("GameplayEvents: no listeners: 0 raised; listening: GridHasChanged DiceGroupPlaced ActivateBomb TenMade TurnComplete AddToScore(5) GameOver Restart Undo(5) Save(5) NoMovesLeft\n",
                Play.Do("demo events"));
        }
    }
}
