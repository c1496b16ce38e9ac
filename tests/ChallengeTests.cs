// Challenge mode and the special pegs, and the rules they rest on.
using System.Linq;
using PlinkoHost;
using UnityEngine;
using Xunit;
using Cell = PlinkoServerObject.Level.LevelCell;

namespace Tests
{
    /// <summary>
    /// Each test drives the game through Play commands and reads back the printed screen, so the
    /// asserted strings follow the host's show format: a peg line is row, column, type, value.
    /// </summary>
    public class ChallengeTests
    {
        /// <summary>
        /// One shot: press at the centre, drag up 100 pixels and release.
        /// </summary>
        const string Fire = "touch down 540 900|touch drag 540 800|touch up 540 800";
        /// <summary>
        /// A round that clears nothing: fire, let the balls fly, drop them all out and wait for the
        /// next round to be set up.
        /// </summary>
        const string LoseRound = Fire + "|wait 1|allout|wait 3";

        // A later launch on a new save, at home, with levels below `unlocked` (1-based) completed.
        static string Home(int unlocked = 1)
        {
            // The first Start and its wait pass the first launch; the second Start on the same
            // save is the later launch the tests want.
            string save = Play.NewSave();
            Play.Start(save);
            Play.Do("wait 4");
            Play.Start(save);
            // Home(3) passes 2 here, which the lock test shows leaves HighestChallengeLevel at 3,
            // Level 3 open and Level 4 locked.
            SaveHelpers.Instance.ChallengeCompleted(unlocked - 1);
            return save;
        }

        static string Do(string cmds)
        {
            // Commands are written pipe-joined so a test reads as one script; the output of all of
            // them comes back as one string.
            return Play.Do(cmds.Split('|'));
        }

        // Opens the challenge menu, starts level n and closes its first-time popup.
        static string Level(int n)
        {
            // The show before Continue returns the level screen with its first-time popup, which
            // is what Level hands back.
            return Do("press Challenge|press Level " + n + "|show|press Continue");
        }

        static Peg PegAt(int y, int x)
        {
            // Single throws when no peg, or more than one, sits at that row and column, so a moved
            // or missing peg fails the test here.
            return Hits.Pegs().Single(p => p.GetPosY() == y && p.GetPosX() == x);
        }

        static float Speed()
        {
            // Reads the first ball in play; with no ball the index throws.
            return Hits.Balls()[0].GetComponent<Rigidbody2D>().velocity.magnitude;
        }

        [Fact]
        public void WinningALevelShowsTheWonMenuAndKeepsTheNextUnlocked()
        {
            string save = Home();
            // On a new save only Level 1 is open, so pressing the locked Level 2 must not start
            // gameplay.
            string menu = Do("press Challenge|press Level 2|show");
            Assert.Contains("LevelSelectCell: [Level \"Level 2\"] \"locked\"", menu);
            Assert.DoesNotContain("GameplayScreen", menu);
            string level = Do("press Level 1|show|press Continue");
            Assert.Contains("cannon NORMAL balls 5", level);
            Assert.Contains("peg 2 3 SQUARE 2", level);
            // The square on row 2, column 3 has value 2 and takes two hits; the other pegs die on
            // one, which wins the level.
            string won = Do(Fire + "|hit 2 1|hit 2 3|hit 2 3|hit 2 5|hit 1 2|hit 1 4|wait 2|show");
            Assert.Contains("ChallengeWonMenu", won);
            // The doubled XP is given on the first win only; the replay below must not show it.
            Assert.Contains("Double XP: +20", won);
            Play.Start(save);
            // The newline right after the label means Level 2 no longer carries the locked mark
            // after the restart.
            Assert.Contains("LevelSelectCell: [Level \"Level 2\"]\n", Do("press Challenge|show"));
            string replay = Do("press Level 1|" + Fire + "|hit 2 1|hit 2 3|hit 2 3|hit 2 5|hit 1 2|hit 1 4|wait 2|show");
            Assert.Contains("ChallengeWonMenu", replay);
            Assert.DoesNotContain("Double XP", replay);
            string next = Do("press Next level|show");
            Assert.Contains("GameplayScreen: \"Level 2\"", next);
            Assert.Contains("peg 1 3 SPINNING 2", next);
        }

        [Fact]
        public void LosingALevelOffersRetryAndQuitAndBackLeadsHome()
        {
            Home();
            Level(1);
            // Close dismisses a popup shown after the third lost round; the later run of four lost
            // rounds needs no Close.
            string lost = Do(LoseRound + "|" + LoseRound + "|" + LoseRound + "|press Close|" + LoseRound + "|wait 2|show");
            Assert.Contains("GameOverChallenge", lost);
            // By game over the square that started on row 2 has been pushed up to row 5.
            Assert.Contains("peg 5 3 SQUARE 2", lost);
            string retry = Do("press Retry|show");
            Assert.DoesNotContain("GameOverChallenge", retry);
            // Retry restores the level as it started: peg back on row 2 and 5 balls.
            Assert.Contains("peg 2 3 SQUARE 2", retry);
            Assert.Contains("cannon NORMAL balls 5", retry);
            Do(string.Join("|", Enumerable.Repeat(LoseRound, 4)) + "|wait 2");
            Assert.Contains("ChallengeMenu", Do("press Quit|show"));
            Assert.Contains("HomeMenu", Do("back|show"));
            Assert.Contains("HomeMenu", Do("press Challenge|press Back|show"));
        }

        [Fact]
        public void LevelCellsBecomePegsAndForcefields()
        {
            // Cell types map as the asserts show: 1 gives SQUARE, 0 gives SPINNING with its
            // rotation direction and speed, 8 gives a forcefield.
            var level = new PlinkoServerObject.Level { cannon_balls = 3, cells = new[] {
                new Cell { cellType = 1, positionX = 2, positionY = 1, value = 4 },
                new Cell { cellType = 0, positionX = 5, positionY = 0, value = 2, rotationalDirection = -1, rotationalSpeed = 2 },
                new Cell { cellType = 8, positionX = 3, positionY = 2 } } };
            var state = new PegSpawner.SaveState();
            state.FillFromLevel(level);
            // The forcefield cell goes to its own list, leaving two entries in the peg list.
            Assert.Equal(2, state.pegSaveSaveList.Count);
            var square = state.pegSaveSaveList[0];
            // positionX becomes m_pegX and positionY becomes m_pegHeight.
            Assert.Equal((PegSpawner.TypeOfPegs.SQUARE, 4, 2, 1), (square.m_pegType, square.m_pegValue, square.m_pegX, square.m_pegHeight));
            Assert.Equal((PegSpawner.TypeOfPegs.SPINNING, -1, 2f), (state.pegSaveSaveList[1].m_pegType, state.pegSaveSaveList[1].m_rotDir, state.pegSaveSaveList[1].m_rotSpeed));
            var field = state.forceFieldSaveSaveList.Single();
            Assert.Equal((PegSpawner.TypeOfPegs.FORCE_FIELD, 3, 2), (field.m_pegType, field.m_pegX, field.m_pegHeight));
        }

        [Fact]
        public void LockStateAndXPFollowTheSavedHighestLevel()
        {
            Home(3);
            string menu = Do("press Challenge|show");
            Assert.Contains("[Level \"Level 3\"]\n", menu);
            Assert.Contains("[Level \"Level 4\"] \"locked\"", menu);
            SaveHelpers.Instance.ChallengeCompleted(1);
            // Completing an earlier level does not lower the saved highest level.
            Assert.Equal(3, SaveHelpers.Instance.HighestChallengeLevel());
            LevelManager.Instance.SetCurrentLevel(0);
            // AwardChallengeXP reads the current level index: index 0 gives 0 XP, index 2 (Level
            // 3) gives 30.
            Assert.Equal(0, LevelManager.Instance.AwardChallengeXP());
            LevelManager.Instance.SetCurrentLevel(2);
            Assert.Equal(30, LevelManager.Instance.AwardChallengeXP());
            Assert.Contains("GameplayScreen: \"Level 3\"", Do("press Level 3|show"));
        }

        [Fact]
        public void SpinningPegTurnsLoopsAndBreaksAndTheLevelIsWonWithUnkillablePegsLeft()
        {
            Home(2);
            Level(2);
            var spinner = PegAt(1, 3);
            float angle = spinner.transform.eulerAngles.z;
            Play.Do("wait 0.1");
            // Over 0.1 s of game time the spinning peg's z angle must change.
            Assert.NotEqual(angle, spinner.transform.eulerAngles.z);
            Assert.Contains("turn", Play.Show());
            Assert.Contains(" loop", Play.Show());
            // Every other peg is killed; the triangle at row 2, column 0 is still listed after the
            // win, so it does not have to die for the level to end.
            string won = Do(Fire + "|hit 1 3|hit 1 3|hit 2 2|hit 2 2|hit 2 4|hit 2 4|hit 1 1|hit 1 5|wait 2|show");
            Assert.Contains("ChallengeWonMenu", won);
            Assert.Contains("peg 2 0 TRIANGLE 2", won);
            // Once the level is won the spinning peg's loop line is gone.
            Assert.DoesNotContain(" loop", won);
        }

        [Fact]
        public void SlowPegStopsTheBallOncePerVisit()
        {
            Home(3);
            Level(3);
            Do(Fire + "|hit 2 1");
            // The first hit on the slow peg at row 2, column 1 nearly stops the ball.
            Assert.True(Speed() < 1f);
            Do("wait 0.3|hit 2 1");
            // A second hit in the same visit leaves the speed up.
            Assert.True(Speed() > 2f);
            // After the ball touches the wall, the next hit counts as a new visit and slows it
            // again.
            Do("wall|hit 2 1");
            Assert.True(Speed() < 1f);
            Assert.Equal(0, PegAt(2, 1).GetValue());
        }

        [Fact]
        public void ShrinkPegShrinksTheBallAndDeathPegKillsIt()
        {
            Home(4);
            Level(4);
            Do(Fire + "|hit 2 2");
            var ball = Hits.Balls()[0];
            // The shrink peg scales the ball to 0.6 and stays in play rather than awaiting death.
            Assert.Equal(0.6f, ball.transform.localScale.x, 3);
            Assert.False(PegAt(2, 2).GetIsAwaitingDeath());
            Do("hit 2 4");
            // After the death peg the ball reference compares equal to null, the sign it was
            // destroyed.
            Assert.True(ball == null);
            Assert.Contains("peg 2 4 DEATH 0 hit-vfx", Play.Show());
            // The hit effect on the death peg is gone a second later.
            Assert.DoesNotContain("hit-vfx", Do("wait 1|show"));
        }

        [Fact]
        public void ForcefieldHoldsItsPegAndShiftsEachRound()
        {
            Home(5);
            string start = Level(5);
            // At the start the forcefield at row 2, column 3 holds the round peg there, marked
            // held.
            Assert.Contains("peg 2 3 ROUND 2 held", start);
            Assert.Contains("forcefield 2 3 x 0.0", start);
            Do(Fire);
            // A held peg cannot be hit: the host reports no peg there.
            Assert.Contains("no peg there", Do("hit 2 3"));
            string next = Do("wait 1|allout|wait 3|show");
            // After a round the peg that was held has moved up to row 3 without the held mark, and
            // a square now sits held at row 2, column 4.
            Assert.Contains("peg 3 3 ROUND 2\n", next);
            Assert.Contains("peg 2 4 SQUARE 1 held", next);
            // The first forcefield's x value has gone from 0.0 to 0.7, and a second forcefield
            // appears at column 4 with 2.1.
            Assert.Contains("forcefield 2 3 x 0.7", next);
            Assert.Contains("forcefield 2 4 x 2.1", next);
            var saved = GameManager.Instance.m_pegSpawner.GenerateSaveState();
            // The save state lists both forcefields in order as row and column, and no FORCE_FIELD
            // entry leaks into the peg list.
            Assert.Equal(new[] { "2 3", "2 4" }, saved.forceFieldSaveSaveList.Select(f => f.m_pegHeight + " " + f.m_pegX));
            Assert.DoesNotContain(saved.pegSaveSaveList, p => p.m_pegType == PegSpawner.TypeOfPegs.FORCE_FIELD);
        }
    }
}
