// First-time popups and the tutorial, and the rules they rest on (which popup each condition brings, per-type keys, the cannon lock).
using System.Text.RegularExpressions;
using Core.Utils;
using PlinkoServerObject;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives the game through the Play harness on a save folder and asserts on the text printed by
    /// "show" and on the save helpers' seen flags, one test per first-time popup or tutorial.
    /// Later, Fire, Round and WinLevelOne build up a state by typing commands, and Ftue reaches the
    /// live tutorial settings so a test can force a switch. Seen flags written in one Start stay in
    /// the folder and are read on the next Start of the same folder, so each "stays gone" check
    /// restarts on the save it used.
    /// </summary>
    public class FtueTests
    {
        // A save past its first launch; the program is started again on it (home screen).
        static string Later()
        {
            string save = Play.NewSave();
            Play.Start(save);
            // The first Start is a first launch and four seconds lets it play in; starting again
            // on the same folder is then a later launch.
            Play.Do("wait 4");
            Play.Start(save);
            return save;
        }

        /// <summary>
        /// The settings object is fetched on each use, so a test assigns its switches after the
        /// Start they must act on.
        /// </summary>
        static PlinkoGameSettings.FTUESettings Ftue => PlinkoGameSettingsManager.Instance.GetGameSettings().ftueSettings;

        /// <summary>
        /// Returns everything the touches and the show print, not only the show.
        /// </summary>
        static string Fire() => Play.Do("touch down 540 1500", "touch up 540 1500", "show");

        /// <summary>
        /// The ball count is taken from the first "cannon &lt;word&gt; balls N" in the text, for
        /// example "cannon NORMAL balls 5 angle 0" gives "5"; with no match it gives an empty
        /// string.
        /// </summary>
        static string Balls(string shown) => Regex.Match(shown, @"cannon \w+ balls (\d+)").Groups[1].Value;

        // One endless round: fire, all balls out, the next round set up; returns what shows then.
        static string Round()
        {
            Fire();
            // The half second lets the shot leave, "allout" clears every ball, and three seconds
            // gives the next round time to set up before the show.
            return Play.Do("wait 0.5", "allout", "wait 3", "show");
        }

        /// <summary>
        /// The hits are row and column pairs chosen for level 1's layout, so they only win that
        /// level.
        /// </summary>
        static void WinLevelOne() => Play.Do("touch down 540 1500", "touch up 540 1500", "wait 0.1", "hit 2 1", "hit 2 3", "hit 2 3", "hit 2 5", "hit 1 2", "hit 1 4", "allout", "wait 3");

        [Fact]
        public void SimpleTutorialAimsFiresAndEndsOnATap()
        {
            string save = Play.NewSave();
            Play.Start(save);
            // The first launch with the switch set still shows no tutorial speech, so the tutorial
            // only starts on a later launch.
            Ftue.simpleFTUEAlwaysOn = true;
            Assert.DoesNotContain("TutorialSpeech", Play.Do("wait 4", "show"));
            Play.Start(save);
            // The switch is set again because Start built a new scene.
            Ftue.simpleFTUEAlwaysOn = true;
            Play.Do("press Play", "press Pause", "press Restart", "press Yes", "wait 1");
            string shown = Play.Show();
            Assert.Contains("TutorialSpeech: \"Drag to aim, let go to fire. Tap to play!\"", shown);
            string angle = Regex.Match(shown, @"angle (-?\d+)").Groups[1].Value;
            // The angle changes with no touch within half a second, so the tutorial is aiming the
            // cannon itself.
            Assert.NotEqual(angle, Regex.Match(Play.Do("wait 0.5", "show"), @"angle (-?\d+)").Groups[1].Value);
            // Right after the tap the count still reads 5 and the speech stays up; two seconds
            // later all five balls are out.
            Assert.Equal("5", Balls(Fire()));
            Assert.Contains("TutorialSpeech", Play.Show());
            Assert.Equal("0", Balls(Play.Do("wait 2", "show")));
            Play.Do("allout", "wait 3");
            // Once that round has ended, a new shot brings no speech and the game reports the
            // tutorial as off.
            Fire();
            Assert.DoesNotContain("TutorialSpeech", Play.Show());
            Assert.False(GameManager.Instance.IsTutorialOn());
        }

        [Fact]
        public void ChallengeFtueShowsOnceLocksTheCannonAndStaysGone()
        {
            string save = Later();
            Play.Do("press Challenge", "press Level 1");
            // The popup opens on the first tap, and the count stays at 5 while it is up, so that
            // tap fires nothing.
            Assert.Contains("ChallengeFTUE: \"Challenge mode: break every peg to win the level.\" [Continue]", Fire());
            Assert.Equal("5", Balls(Play.Show()));
            Play.Do("press Continue");
            // After Continue the same tap fires, leaving 4.
            Assert.Equal("4", Balls(Fire()));
            SaveHelpers.Instance.ChallengeCompleted(1);
            Play.Start(save);
            Play.Do("press Challenge", "press Level 1");
            Assert.DoesNotContain("ChallengeFTUE", Play.Show());
            Play.Start(save);
            // Level 2 brings a second challenge popup with its own text.
            Assert.Contains("ChallengeFTUE: \"Well done!", Play.Do("press Challenge", "press Level 2", "show"));
        }

        [Fact]
        public void QuittingWithAPopupUpLeavesItUnrecordedAndOthersWaitForIt()
        {
            Later();
            Play.Do("press Challenge", "press Level 1");
            // Both popups are asked for while the challenge popup is up, and neither shows; they
            // wait behind it.
            FTUEManager.Instance.CreateBucketFTUE();
            FTUEManager.Instance.CreateDeathLineFTUE(null);
            string shown = Play.Show();
            Assert.DoesNotContain("BasketFTUE", shown);
            Assert.DoesNotContain("DeathLineFTUE", shown);
            // Quitting with the challenge popup still up leaves its seen flag at 0, so reopening
            // the level shows it again.
            Play.Do("press Pause", "press Quit", "press Level 1");
            Assert.Contains("ChallengeFTUE: \"Challenge mode", Play.Show());
            Assert.Equal(0, SaveHelpers.Instance.GetHasSeenChallengeFTUE());
        }

        [Fact]
        public void PegFtueShowsOneUnseenTypePerLoadAndRecordsItsType()
        {
            string save = Later();
            // Completing level 2 opens level 3.
            SaveHelpers.Instance.ChallengeCompleted(2);
            Play.Do("press Challenge", "press Level 3");
            Assert.Contains("PegFTUE: \"Spinning Peg\" \"This peg spins. Hit it to break it.\" [Continue]", Fire());
            Play.Do("press Continue");
            // Seen flags are kept per peg type, so only the spinning one is set.
            Assert.True(SaveHelpers.Instance.GetHasSeenPegFTUE(PegSpawner.TypeOfPegs.SPINNING));
            Assert.False(SaveHelpers.Instance.GetHasSeenPegFTUE(PegSpawner.TypeOfPegs.SLOW));
            Play.Start(save);
            Play.Do("press Challenge", "press Level 3");
            Assert.Contains("PegFTUE: \"Slow Peg\"", Play.Show());
            Play.Do("press Continue", "press Pause", "press Restart");
            // A restart within the same load brings no further peg popup, even though the slow
            // type is now shown.
            Assert.DoesNotContain("PegFTUE", Play.Show());
        }

        [Fact]
        public void DeathLineFtueShowsWhenPegsNearTheLineAndStaysGone()
        {
            string save = Later();
            Play.Do("press Play");
            string shown = "";
            // The death-line popup comes only once pegs have moved down near the line, so up to
            // six rounds are played, each closing any Continue popup it brought.
            for (int i = 0; i < 6 && !shown.Contains("DeathLineFTUE"); i++)
            {
                shown = Round() + Play.Do("press Continue", "show");
            }
            Assert.Contains("DeathLineFTUE: \"Pegs that reach the line end the game!\" [Close]", shown);
            // The cannon is locked while the popup is up: the count stays at 5.
            Assert.Equal("5", Balls(Fire()));
            Play.Do("press Close");
            Assert.True(SaveHelpers.Instance.GetHasSeenDeathLineFTUE());
            Play.Start(save);
            Play.Do("press Play");
            Assert.DoesNotContain("DeathLineFTUE", Play.Show());
        }

        [Fact]
        public void BasketFtueComesWithTheFirstBonusBasketOnly()
        {
            string save = Later();
            Play.Do("press Play");
            // The first round brings a normal basket and the second brings the bonus basket with
            // its popup.
            string shown = Round();
            Play.Do("press Continue");
            Assert.Contains("BasketFTUE: \"Bonus basket! Fill it to win a power-up.\" [Continue]", shown = Round());
            Assert.Contains("basket BonusBasket", shown);
            Assert.Equal("5", Balls(Fire()));
            Play.Do("press Continue");
            Assert.True(SaveHelpers.Instance.GetHasSeenBucketFTUE());
            Play.Start(save);
            Play.Do("press Play", "press Pause", "press Restart", "press Yes");
            // After the restart two rounds bring the bonus basket again, now without the popup.
            Round();
            shown = Round();
            Assert.Contains("basket BonusBasket", shown);
            Assert.DoesNotContain("BasketFTUE", shown);
        }

        [Fact]
        public void NoNetworkFtueOnAFailedAdRestartsTheReviveCountdown()
        {
            Later();
            Play.Do("press Play");
            // The revive offer is opened directly, and with the network off the video request
            // fails.
            CanResurrectionUI.Instance().SetActivity(true);
            Play.Do("net off", "press Watch video");
            Assert.Contains("NoNetworkFTUE: \"No network: the video can't be shown.\" [Continue]", Play.Show());
            // The revive countdown stops while the popup is up and starts again on Continue.
            Assert.False(CanResurrectionUI.Instance().m_IsStart);
            Play.Do("press Continue");
            Assert.True(CanResurrectionUI.Instance().m_IsStart);
            Assert.DoesNotContain("NoNetworkFTUE", Play.Show());
        }

        [Fact]
        public void PowerUpFtueGivesAShotgunShowsTheHandAndIsRecorded()
        {
            string save = Later();
            Play.Do("press Play");
            GameEvents.SendPowerUpWonEvent();
            Assert.Contains("PowerUpFTUE: \"You won a power-up! Tap it to use it.\" [Continue]", Fire());
            Assert.True(FTUEManager.Instance.IsFTUEShowing());
            // The wait lets the won shotgun be given; its hint text is gone two seconds later.
            Play.Do("press Continue", "wait 1.5");
            Assert.True(SaveHelpers.Instance.GetHasSeenPowerUpFTUE());
            Assert.Contains("cannon SHOTGUN", Play.Show());
            Assert.Contains("Your power-up is ready!", Play.Show());
            Assert.DoesNotContain("Your power-up is ready!", Play.Do("wait 2", "show"));
            Play.Start(save);
            Play.Do("press Play");
            GameEvents.SendPowerUpWonEvent();
            Assert.DoesNotContain("PowerUpFTUE", Play.Show());
        }

        [Fact]
        public void ForcedPowerUpHandLocksTheCannonUntilItsButton()
        {
            Later();
            // Forcing the power-up hand locks the cannon even after the description popup is
            // removed: a tap leaves all five balls.
            Ftue.forcePowerUpFTUE = true;
            Play.Do("press Play");
            GameEvents.SendPowerUpWonEvent();
            Play.Do("press Continue", "wait 3");
            FTUEManager.Instance.RemovePowerUpDescFTUE();
            Assert.Equal("5", Balls(Fire()));
            Assert.Contains("[PowerUp]", Play.Show());
            // Pressing the power-up button clears the hint and opens the selection spinner.
            string shown = Play.Do("press PowerUp", "show");
            Assert.DoesNotContain("Your power-up is ready!", shown);
            Assert.Contains("PowerUpSelectionSpinner", shown);
        }

        [Fact]
        public void NoConnectionPopupOnAnOfflineDoubleXpClosesOnItsButton()
        {
            Later();
            // Continue closes the challenge popup before the level is won.
            Play.Do("press Challenge", "press Level 1", "press Continue");
            WinLevelOne();
            // Double XP with the network off brings the no-connection popup.
            Play.Do("net off", "press DoubleXP");
            Assert.Contains("PopupNoConnection: \"No connection: check your network and try again.\" [Close]", Play.Show());
            Assert.DoesNotContain("PopupNoConnection", Play.Do("press Close", "show"));
        }
    }
}
