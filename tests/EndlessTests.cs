// Endless rounds, a saved round that comes back and game over, and the rules they rest on.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PlinkoHost;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Endless-mode tests read the game through the host's show text, the live pegs and the saved
    /// state.
    /// </summary>
    public class EndlessTests
    {
        // A later launch (first one passed), then play from home.
        static string PlayFromHome()
        {
            // The returned save path lets a test restart on the same save later.
            string save = Play.NewSave();
            Play.Start(save);
            Play.Do("wait 4");
            Play.Start(save);
            Play.Do("press Play");
            return save;
        }

        // A later launch whose endless save holds balls and pegs (row, column, value, ...), then play from home.
        static void PlaySaved(int balls, params int[] pegs)
        {
            // pegs holds triples of row, column and value; a length not a multiple of 3 throws on
            // the last triple.
            string save = Play.NewSave();
            Play.Start(save);
            var list = new List<Peg.SaveState>();
            for (int i = 0; i < pegs.Length; i += 3)
            {
                // Peg.SaveState takes type, value, row and column; type 0 shows as ROUND in the
                // tests' output.
                list.Add(new Peg.SaveState(0, pegs[i + 2], pegs[i], pegs[i + 1]));
            }
            var state = new GameManager.SaveState
            {
                m_levelSaveState = new Level.SaveState { m_cannonControllerSaveState = new CannonController.SaveState(balls), m_basketControllerSaveState = new BasketController.SaveState { m_levelForBonusCannon = 99 } },
                m_pegSpawnerSaveState = new PegSpawner.SaveState { pegSaveSaveList = list, forceFieldSaveSaveList = new List<Forcefield.SaveState>() },
            };
            // Marking the tutorial and the death-line popup as seen keeps those popups from
            // covering the saved round.
            SaveHelpers.Instance.SetTutorialComplete();
            SaveHelpers.Instance.SetHasSeenDeathLineFTUE();
            // The state is written as the endless save and the second Start loads it when Play is
            // pressed.
            SaveHelpers.Instance.PerformEndlessSaveLevel(JsonUtility.ToJson(state));
            Play.Start(save);
            Play.Do("press Play");
        }

        // The round, pegs, basket and the cannon's balls.
        static string World()
        {
            string shown = Play.Show();
            // Keeps the round, peg and basket lines and appends the first balls count found; with
            // none the appended text is empty.
            return string.Join("\n", shown.Split('\n').Where(l => l.StartsWith("round ") || l.StartsWith("peg ") || l.StartsWith("basket ")).Append(Regex.Match(shown, "balls \\d+").Value));
        }

        static string Pegs()
        {
            // Rows from top to bottom, then columns, as row, column and value joined by commas,
            // for example "2 3 1,1 3 4".
            return string.Join(",", Hits.Pegs().OrderByDescending(p => p.GetPosY()).ThenBy(p => p.GetPosX()).Select(p => p.GetPosY() + " " + p.GetPosX() + " " + p.GetValue()));
        }

        // Closes a first-time popup holding the cannon, then fires.
        static string Fire()
        {
            string shown = Play.Show();
            // With no popup an empty command is passed.
            Play.Do(shown.Contains("[Continue]") ? "press Continue" : shown.Contains("[Close]") ? "press Close" : "");
            // Press and release at one point, then a second for the balls to leave the cannon.
            return Play.Do("touch down 540 1000", "touch up 540 1000", "wait 1");
        }

        // One round: fires and drops every ball out.
        static string Round()
        {
            Fire();
            return Play.Do("allout", "wait 1", "show");
        }

        static string RoundsToRevive()
        {
            // Plays at most 12 rounds, stopping as soon as the revive offer or the finish screen
            // shows.
            for (int i = 0; i < 12; i++)
            {
                string shown = Round();
                if (shown.Contains("CanResurrectionUI") || shown.Contains("LevelFinished"))
                {
                    return shown;
                }
            }
            return Play.Show();
        }

        // Presses button on the level-finished screen, closing the level-up reward it may bring first or after.
        static void Leave(string button)
        {
            // At most three presses; a shown Hide button is the level-up reward and is closed
            // first, then the button is tried again.
            for (int i = 0; i < 3 && Play.Show().Contains("LevelFinished"); i++)
            {
                Play.Do(Play.Show().Contains("[Hide]") ? "press Hide" : "press " + button, "wait 3");
            }
        }

        [Fact]
        public void RoundEndsAndTheNextStartsWithPegsOneRowUpAndANewRow()
        {
            PlayFromHome();
            // Each peg's row is raised by one here, the position it should have after the round
            // ends.
            var before = Hits.Pegs().Select(p => (p.GetPosY() + 1) + " " + p.GetPosX() + " " + p.GetValue()).ToList();
            // Dragging aims without firing, so all 5 balls are still in the cannon.
            Assert.Contains("cannon NORMAL balls 5", Play.Do("touch down 540 1000", "touch drag 300 1000", "touch drag 300 1000", "show"));
            Assert.Contains("balls 0", Play.Do("touch up 300 1000", "wait 1", "show"));
            Assert.Equal(5, Hits.Balls().Count);
            string next = Play.Do("allout", "wait 3", "show");
            Assert.Contains("round 2 ENDLESS", next);
            Assert.Contains("\"Round 2\"", next);
            var after = Hits.Pegs();
            // Every old peg reappears one row higher with its value unchanged.
            Assert.Equal(before.OrderBy(s => s), after.Where(p => p.GetPosY() > 0).Select(p => p.GetPosY() + " " + p.GetPosX() + " " + p.GetValue()).OrderBy(s => s));
            // The new row is row 0.
            Assert.Contains(after, p => p.GetPosY() == 0);
        }

        [Fact]
        public void SavedRoundComesBackAfterARestartWithTheSamePegsAndCounts()
        {
            string save = PlayFromHome();
            Round();
            string world = World();
            Assert.StartsWith("round 2", world);
            Play.Start(save);
            Assert.Contains("HomeMenu", Play.Show());
            string shown = Play.Do("press Play", "show");
            // After the restart the round, pegs, basket and ball count match what was shown before
            // it.
            Assert.Equal(world, World());
            Assert.Contains("\"Round 2\"", shown);
        }

        [Fact]
        public void GameOverReachesTheLevelFinishedScreenWhoseRestartAndHomeWorkAndTheBestIsKept()
        {
            PlayFromHome();
            Assert.Contains("CanResurrectionUI", RoundsToRevive());
            // The first revive is taken; 2.1 s lets the pegs settle before playing on.
            Play.Do("press Yes", "wait 2.1");
            Assert.Contains("CanResurrectionUI", RoundsToRevive());
            // XP is the round times the settings' xpModifier, rounded up.
            int round = Scene.Game.GetRoundNumber(), xp = Mathf.CeilToInt(round * PlinkoGameSettingsManager.Instance.GetGameSettings().xpSystemSettings.xpModifier);
            // The second offer is ignored: 5 s of countdown, then 1.5 s until the finish screen.
            string over = Play.Do("wait 5", "wait 1.5", "show");
            Assert.DoesNotContain("CanResurrectionUI", over);
            Assert.Contains("LevelFinished: \"Game over\" \"Round " + round + "\" \"Best " + round + "\" \"+" + xp + " XP\" [Restart] [Home]", over);
            // Game over clears the endless save.
            Assert.Equal("", SaveHelpers.Instance.GetEndlessSave());
            Leave("Restart");
            string again = Play.Show();
            Assert.Contains("round 1 ENDLESS", again);
            Assert.DoesNotContain("LevelFinished", again);
            RoundsToRevive();
            // Pressing No after 2.5 s, once the button is on, ends this shorter game at once; the
            // best stays the first game's round.
            Assert.Equal("", Play.Do("wait 2.5", "press No"));
            Assert.InRange(Scene.Game.GetRoundNumber(), 1, round - 1);
            Assert.Contains("\"Round " + Scene.Game.GetRoundNumber() + "\" \"Best " + round + "\"", Play.Do("wait 1.5", "show"));
            Leave("Home");
            Assert.Contains("HomeMenu", Play.Show());
            // With the save cleared, Play starts again at round 1.
            Assert.Contains("round 1 ENDLESS", Play.Do("press Play", "show"));
        }

        [Fact]
        public void HitsLowerAPegsValueAndAtZeroItDiesAndLeaves()
        {
            PlaySaved(5, 2, 3, 2, 1, 3, 4);
            Fire();
            // The hit prints nothing and drops the peg at row 2, column 3 from 2 to 1.
            Assert.Equal("2 3 1,1 3 4", Play.Do("hit 2 3") + Pegs());
            Assert.Contains("peg 2 3 ROUND 0 dying", Play.Do("hit 2 3", "show"));
            // A dying peg at 0 can no longer be hit.
            Assert.Contains("no peg there", Play.Do("hit 2 3"));
            Play.Do("wait 1");
            Assert.Equal("1 3 4", Pegs());
            // After a second the dead peg is removed, leaving only the row 1 peg object.
            Assert.Single(Object.FindObjectsOfType<Peg>());
        }

        [Fact]
        public void BasketCountsDownKeepsItsCountAndWhenFullGivesOneBallMore()
        {
            PlaySaved(6, 2, 3, 9);
            // The basket starts needing 2 balls.
            Assert.Contains("basket NormalBasket 2", Play.Show());
            Fire();
            // A ball that falls out without the basket leaves the count at 2.
            Assert.Contains("basket NormalBasket 2", Play.Do("out", "show"));
            Assert.Contains("basket NormalBasket 1", Play.Do("basket", "show"));
            // Two of the 6 balls have left, 4 are still in play.
            Assert.Equal(4, Hits.Balls().Count);
            string next = Play.Do("allout", "wait 2", "show");
            Assert.Contains("balls 6", next);
            // The basket count carries over to the next round.
            Assert.Contains("basket NormalBasket 1", next);
            Fire();
            Play.Do("basket", "allout", "wait 2");
            next = Play.Show();
            Assert.Contains("round 3", next);
            Assert.Contains("balls 7", next);
            // Filling the basket gives one more ball, 7, and resets its count to 2.
            Assert.Contains("basket NormalBasket 2", next);
        }

        [Fact]
        public void LowFieldsGetSeveralNewRowsAndAnEmptyFieldFour()
        {
            PlaySaved(5, 0, 3, 9);
            Round();
            var pegs = Hits.Pegs();
            // The row 0 peg has been pushed to row 3, so rows 0, 1 and 2 were added in one round.
            Assert.Equal("3 3 9", Pegs().Split(',')[0]);
            Assert.Equal(new[] { 0, 1, 2, 3 }, pegs.Select(p => p.GetPosY()).Distinct().OrderBy(y => y));
            // Row times 10 plus column keys each cell, so no two pegs share one.
            Assert.DoesNotContain(pegs.GroupBy(p => p.GetPosY() * 10 + p.GetPosX()), g => g.Count() > 1);
            PlaySaved(5);
            Round();
            // An empty field also gets rows 0 to 3.
            Assert.Equal(new[] { 0, 1, 2, 3 }, Hits.Pegs().Select(p => p.GetPosY()).Distinct().OrderBy(y => y));
        }

        [Fact]
        public void SaveJsonRoundTripKeepsRoundPegsAndBalls()
        {
            PlayFromHome();
            Round();
            string json = SaveHelpers.Instance.GetEndlessSave();
            var state = JsonUtility.FromJson<GameManager.SaveState>(json);
            // Writing the parsed state again must give the same JSON text.
            Assert.Equal(json, JsonUtility.ToJson(state));
            // After one round the saved level score is 2.
            Assert.Equal(2, state.m_currentLevelScore);
            Assert.Equal(5, state.m_levelSaveState.m_cannonControllerSaveState.m_gameBalls);
            Assert.Equal(Pegs(), string.Join(",", state.m_pegSpawnerSaveState.pegSaveSaveList.OrderByDescending(p => p.m_pegHeight).ThenBy(p => p.m_pegX).Select(p => p.m_pegHeight + " " + p.m_pegX + " " + p.m_pegValue)));
        }

        [Fact]
        public void ReviveCountsDownFiveSecondsAndThenEndsTheGame()
        {
            PlaySaved(5, 5, 3, 9, 4, 3, 9);
            Fire();
            // The pegs on rows 5 and 4 trigger the revive offer half a second after the balls are
            // out.
            string shown = Play.Do("allout", "wait 0.5", "show");
            Assert.Contains("CanResurrectionUI: \"Continue?\"", shown);
            Assert.DoesNotContain("[No", shown);
            Assert.Contains("no ball in play", Play.Do("touch down 540 1000", "touch up 540 1000", "wait 1", "allout"));
            // The No button is first shown switched off.
            Assert.Contains("[No \"No thanks\" off]", Play.Show());
            float mask = CanResurrectionUI.Instance().m_Mask.fillAmount;
            shown = Play.Do("wait 1.5", "show");
            Assert.Contains("[No \"No thanks\"]", shown);
            // The countdown mask loses 0.085 every half second, 0.255 over 1.5 s.
            Assert.Equal(mask - 3 * 0.085f, CanResurrectionUI.Instance().m_Mask.fillAmount, 3);
            Assert.Contains("CanResurrectionUI", Play.Do("wait 1.5", "show"));
            shown = Play.Do("wait 0.5", "show");
            // About five seconds after the balls went out the offer closes, and the finish screen
            // follows within a second.
            Assert.DoesNotContain("CanResurrectionUI", shown);
            Assert.DoesNotContain("LevelFinished", shown);
            Assert.Contains("LevelFinished", Play.Do("wait 1", "show"));
        }

        [Fact]
        public void ReviveWithoutNetworkWaitsAndWithItMovesPegsDownTwiceAGameAtMost()
        {
            PlaySaved(5, 5, 3, 9, 4, 2, 9, 1, 1, 9);
            Round();
            string shown = Play.Do("net off", "press Yes", "wait 6", "show");
            // Without network the offer stays and the pegs do not move, and audio stays on.
            Assert.Contains("NoNetworkFTUE", shown);
            Assert.True(Core.Audio.AudioManager.Instance.AudioEnabled);
            Assert.Contains("CanResurrectionUI", shown);
            Assert.Equal("5 3 9,4 2 9,1 1 9", Pegs());
            shown = Play.Do("press Continue", "net on", "press Yes", "wait 2.1", "show");
            Assert.DoesNotContain("CanResurrectionUI", shown);
            // With network every peg moves two rows down; the row 1 peg would fall below row 0 and
            // is removed.
            Assert.Equal("3 3 9,2 2 9", Pegs());
            Assert.Equal(2, Object.FindObjectsOfType<Peg>().Length);
            // Each taken revive adds one to ResurrectionNum in PlayerPrefs.
            Assert.Equal(1, PlayerPrefs.GetInt("ResurrectionNum"));
            Assert.Contains("CanResurrectionUI", RoundsToRevive());
            Play.Do("press Yes", "wait 2.1");
            Assert.Equal(2, PlayerPrefs.GetInt("ResurrectionNum"));
            shown = RoundsToRevive();
            // After two revives no third is offered and the game ends.
            Assert.DoesNotContain("CanResurrectionUI", shown);
            Assert.Contains("LevelFinished", Play.Do("wait 1", "show"));
            // Game over resets the revive count to 0.
            Assert.Equal(0, PlayerPrefs.GetInt("ResurrectionNum"));
        }
    }
}
