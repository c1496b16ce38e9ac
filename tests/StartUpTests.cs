// Start-up and the home screen, and the screen stack, save buckets and singletons they rest on.
using Core.Utils;
using UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartUpTests
    {
        [Fact]
        public void FirstLaunchTimesOutIntoAnEndlessGameWithItsPopup()
        {
            // A fresh save starts the first-launch path, which opens on the loading screen.
            Play.Start(Play.NewSave());
            Assert.Contains("LoadingScreen", Play.Show());
            // Four seconds without input lets the loading screen time out. The game then goes
            // straight into an endless round with its popup, not to the home screen.
            Play.Do("wait 4");
            string screen = Play.Show();
            Assert.Contains("GameplayScreen", screen);
            Assert.Contains("EndlessTUE", screen);
            Assert.Contains("round 1 ENDLESS", screen);
            Assert.Contains("cannon NORMAL balls", screen);
            // The trailing space makes this match a listed peg entry rather than any word that
            // begins with "peg".
            Assert.Contains("peg ", screen);
            Assert.DoesNotContain("LoadingScreen", screen);
        }

        [Fact]
        public void LaterLaunchShowsTheHomeScreenAndItsSettings()
        {
            string save = Play.NewSave();
            Play.Start(save);
            Play.Do("wait 4");
            // Starting the same save a second time counts as a later launch, because the first run
            // already got past the loading screen. So this launch opens on the home screen.
            Play.Start(save);
            string home = Play.Show();
            Assert.Contains("HomeMenu", home);
            Assert.DoesNotContain("GameplayScreen", home);
            Assert.Contains("[Challenge]", home);
            Assert.Contains("SettingsPopUp", Play.Do("press Settings", "show"));
            // Close has to dismiss the settings popup first, or the Challenge press would not
            // reach the home menu.
            Assert.Contains("ChallengeMenu", Play.Do("press Close", "press Challenge", "show"));
        }

        [Fact]
        public void HomePlayStartsEndlessAndCustomiseOpensItsScreen()
        {
            string save = Play.NewSave();
            Play.Start(save);
            Play.Do("wait 4");
            Play.Start(save);
            Assert.Contains("CustomiseScreen", Play.Do("press Customise", "show"));
            // Restarting the save puts the home screen back before Play is pressed, since
            // Customise left it.
            Play.Start(save);
            Assert.Contains("GameplayScreen", Play.Do("press Play", "show"));
        }

        [Fact]
        public void ScreenStackPushesReplacesAndPops()
        {
            Play.Start(Play.NewSave());
            ScreenManager screens = MonoSingleton<ScreenManager>.Instance;
            // ReplaceAllScreens clears the stack, so the push and pop below start from a known
            // single home screen.
            PlinkoScreenManager.ReplaceAllScreens(PlinkoScreenManager.Screen.HOME_SCREEN);
            PlinkoScreenManager.PushScreen(PlinkoScreenManager.Screen.LEVEL_SELECT_SCREEN);
            // Each stack change is followed by one frame before the screen is read.
            Engine.Frame();
            Assert.Contains("ChallengeMenu", Play.Show());
            // Popping the challenge menu uncovers the home menu that was pushed beneath it.
            PlinkoScreenManager.PopScreen();
            Engine.Frame();
            string shown = Play.Show();
            Assert.Contains("HomeMenu", shown);
            Assert.DoesNotContain("ChallengeMenu", shown);
            // Replace swaps out the top screen (home) rather than stacking on it, so home no
            // longer shows.
            PlinkoScreenManager.ReplaceScreen(PlinkoScreenManager.Screen.CUSTOMIZATION_SCREEN);
            Engine.Frame();
            Assert.DoesNotContain("HomeMenu", Play.Show());
        }

        [Fact]
        public void SaveKeysGoToTheirBucketAndSurviveARestart()
        {
            string save = Play.NewSave();
            Play.Start(save);
            SaveDataManager.SetInt("TIMES_BEATEN_CHALLENGES", 3);
            SaveDataManager.SetBool("Used_Continue_", "ENDLESS", true);
            // Relaunching the same save path checks that both values were written to storage, not
            // just held in memory.
            Play.Start(save);
            Assert.Equal(3, SaveDataManager.GetInt("TIMES_BEATEN_CHALLENGES", 0));
            Assert.True(SaveDataManager.GetBool("Used_Continue_", "ENDLESS", false));
            // A key that was never set returns the supplied default.
            Assert.Equal(0, SaveDataManager.GetInt("NO_SUCH_KEY", 0));
        }

        [Fact]
        public void SingletonIsFoundOnceAndItsSubclassIsReachable()
        {
            Play.Start(Play.NewSave());
            // The generic accessor and the subclass's own Instance must resolve to the same
            // object.
            Assert.Same(MonoSingleton<GameManager>.Instance, GameManager.Instance);
            Assert.Same(PlinkoGameSettingsManager.Instance, MonoSingleton<Evrario.GameSettingsManager>.Instance);
            // Starting creates exactly one GameManager in the scene.
            Assert.Single(Object.FindObjectsOfType<GameManager>());
        }
    }
}
