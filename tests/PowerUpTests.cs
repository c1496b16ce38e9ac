// Power-ups, the explosive ball and the laser: bonus basket, both selections, each power-up's effect and turns, the description popup.
using System.Collections.Generic;
using System.Linq;
using PlinkoHost;
using UnityEngine;
using Xunit;
using PT = GameManager.PowerUpType;

namespace Tests
{
    /// <summary>
    /// Starts endless games, edits fields of the live game settings (draw weight tables, spinner or
    /// randomiser, respin, active turns) and then sends power-up events or fires, asserting on the
    /// printed state and on the balls and pegs listed by Hits. The helpers chain: NewEndless gives
    /// round 1 with the first power-up popup already recorded, Select applies one type, and
    /// NextRound plays a round out and closes the next round's popups. Settings are changed after
    /// NewEndless because each Start builds a new scene. Each draw table has seven weights, one per
    /// type in the order the tests rely on, with index 2 the explosive ball, 5 the XL basket and 6
    /// no budge.
    /// </summary>
    public class PowerUpTests
    {
        /// <summary>
        /// Read on each use, so edits reach the settings the running game holds.
        /// </summary>
        static PlinkoServerObject.PlinkoGameSettings Settings => PlinkoGameSettingsManager.Instance.GetGameSettings();

        // A fresh endless game at round 1, its popup closed and the first power-up tutorial already seen.
        static void NewEndless()
        {
            Play.Start(Play.NewSave());
            Play.Do("wait 4", "press Continue");
            // Marking the first power-up popup as seen keeps it from covering the selections under
            // test.
            SaveHelpers.Instance.SetHasSeenPowerUpFTUE();
        }

        static string Fire(params string[] then)
        {
            // Taps straight ahead, waits a second for the shot, then runs any extra commands.
            return Play.Do(new[] { "touch down 540 1200", "touch up 540 1200", "wait 1" }.Concat(then).ToArray());
        }

        // Plays the round out (all balls out) and shows the next one, its first-time popups closed.
        static string NextRound(float wait = 0f)
        {
            // The wait lets a long shot, such as the laser, finish before "allout"; Continue and
            // Close are there to close that round's popups.
            return Fire("wait " + wait, "allout", "wait 3", "press Continue", "press Close", "show");
        }

        static string Select(PT type)
        {
            // The selection is sent straight as an event; the 1.5 seconds let it apply before the
            // show, and Continue closes its description popup.
            GameEvents.SendPowerUpSelectedEvent(type, false);
            return Play.Do("wait 1.5", "show", "press Continue", "wait 0.2");
        }

        static float[] Probs(params float[] p)
        {
            // Only lets a weight table be written inline.
            return p;
        }

        [Fact]
        public void FilledBonusBasketWinsAPowerUpThatTheSpinnerApplies()
        {
            NewEndless();
            // Only index 5 has weight, so the spinner can only land on the XL basket.
            Settings.powerUpSettings.probabilities[0].turnProbabilities = Probs(0, 0, 0, 0, 0, 1, 0);
            NextRound();
            // The second round brings the bonus basket, and nothing is won before it is filled.
            Assert.Contains("basket BonusBasket", NextRound());
            Assert.DoesNotContain("PowerUpAvailable", Play.Show());
            // The "basket" command fills it, and the power-up shows once the round has ended.
            Assert.Contains("PowerUpAvailable: [PowerUp]", Fire("basket", "allout", "wait 3", "press Close", "show"));
            Assert.Contains("PowerUpSelectionSpinner: \"Power-up!\"", Play.Do("press PowerUp", "show"));
            string shown = Play.Do("wait 3.5", "show");
            Assert.Contains("PowerUpDescriptionFTUE: \"XL Basket\"", shown);
            Assert.Contains("basket XLBucket", shown);
            Assert.DoesNotContain("PowerUpSelectionSpinner", shown);
            Assert.DoesNotContain("PowerUpAvailable", shown);
            // The XL description is recorded as seen only when its popup is closed.
            Assert.False(SaveHelpers.Instance.GetHasSeenPowerUpFTUE(PT.BASKET_XL));
            Assert.DoesNotContain("PowerUpDescriptionFTUE", Play.Do("press Continue", "show"));
            Assert.True(SaveHelpers.Instance.GetHasSeenPowerUpFTUE(PT.BASKET_XL));
        }

        [Fact]
        public void RandomiserPowerUpLastsItsTurnThenTheNormalCannonIsBack()
        {
            NewEndless();
            // With the spinner off the randomiser list is used, where the shotgun can be chosen
            // and the laser is locked.
            Settings.powerUpSettings.useSpinner = false;
            GameEvents.SendPowerUpWonEvent();
            string shown = Play.Do("press PowerUp", "wait 1", "show");
            Assert.Contains("[Shotgun]", shown);
            Assert.Contains("[Laser off]", shown);
            Play.Do("press Use", "wait 3.5", "press Continue", "wait 0.5");
            Assert.Contains("cannon SHOTGUN balls 5 angle 0 spawns 3 arc 10/80/10", Play.Show());
            Fire();
            // The shotgun fires three spawns per ball, so five balls give 15.
            Assert.Equal(15, Hits.Balls().Count);
            Assert.Contains("cannon NORMAL balls 5 angle 0 spawns 1 arc 80", NextRound(0.5f));
        }

        [Fact]
        public void RandomiserUnlocksByGuidanceAndNeedsTheVideo()
        {
            NewEndless();
            Settings.powerUpSettings.useSpinner = false;
            // Guidance step 3 unlocks the laser; the bumper basket stays off.
            PlayerPrefs.SetInt("NewGuidance", 3);
            GameEvents.SendPowerUpWonEvent();
            string shown = Play.Do("press PowerUp", "press Laser", "wait 1", "show");
            Assert.Contains("[Laser]", shown);
            Assert.Contains("[Bumper \"Bumper Basket\" off]", shown);
            // The laser needs a video, so with the network off Use gives the no-network popup,
            // leaves the randomiser open and keeps the normal cannon.
            shown = Play.Do("net off", "press Use", "wait 0.5", "show");
            Assert.Contains("NoNetworkFTUE", shown);
            Assert.Contains("PowerUpSelectionRandomiser", shown);
            Assert.Contains("cannon NORMAL", shown);
            Play.Do("net on", "press Continue", "press Use", "wait 3.5", "press Continue", "wait 0.5");
            Assert.Contains("cannon LASER", Play.Show());
        }

        [Fact]
        public void SpinnerDrawsByWeightRespinsToAnotherAndUsesTheLaterTable()
        {
            NewEndless();
            Settings.powerUpSettings.allowRespin = true;
            // Table 0 splits evenly between the explosive ball and the XL basket, and table 1
            // gives only no budge, which shows which table the second power-up is drawn from.
            Settings.powerUpSettings.probabilities[0].turnProbabilities = Probs(0, 0, 1, 0, 0, 1, 0);
            Settings.powerUpSettings.probabilities[1].turnProbabilities = Probs(0, 0, 0, 0, 0, 0, 1);
            GameEvents.SendPowerUpWonEvent();
            string first = Play.Do("press PowerUp", "wait 3.5", "show");
            bool explosive = first.Contains("[Use] \"Explosive\"");
            Assert.True(explosive || first.Contains("[Use] \"XL Basket\""));
            Assert.Contains("[SpinAgain \"Spin again\"]", first);
            // A respin lands on the other type, so the second result is fixed by the first, and
            // the respin button does not come back.
            string second = Play.Do("press Spin again", "wait 4.5", "show");
            Assert.Contains(explosive ? "basket XLBucket" : "cannon EXPLOSIVE", second);
            Assert.DoesNotContain("[SpinAgain", second);
            Play.Do("press Continue");
            NextRound();
            GameEvents.SendPowerUpWonEvent();
            Play.Do("wait 0.2", "press PowerUp", "wait 3.5", "press Continue");
            // After a round the second power-up comes from table 1, so it is no budge.
            Assert.Contains("no budge", NextRound());
        }

        [Theory]
        [InlineData(PT.CANNON_SHOTGUN, "cannon SHOTGUN")]
        [InlineData(PT.CANNON_EXTRA_AIM, "cannon EXTRA_AIM")]
        [InlineData(PT.CANNON_EXPLOSIVE, "cannon EXPLOSIVE")]
        [InlineData(PT.CANNON_LASER, "cannon LASER")]
        [InlineData(PT.BASKET_BUMPER, "basket BumperBucket")]
        [InlineData(PT.BASKET_XL, "basket XLBucket")]
        public void EachPowerUpLastsItsTurns(PT type, string special)
        {
            NewEndless();
            var c = Settings.cannonSettings;
            // Every duration is set to 2: the special shows on the round it is chosen and the
            // next, and is gone after the second round.
            c.shotgunActiveTurns = c.extraAimActiveTurns = c.explosiveActiveTurns = c.laserActiveTurns = 2;
            Settings.basketSettings.bumperBasketActiveTurns = Settings.basketSettings.xlBasketActiveTurns = 2;
            Assert.Contains(special, Select(type));
            // The laser shot runs longer, so its rounds wait six seconds before "allout".
            float wait = type == PT.CANNON_LASER ? 6f : 0f;
            Assert.Contains(special, NextRound(wait));
            string back = NextRound(wait);
            Assert.DoesNotContain(special, back);
            Assert.Contains(special.StartsWith("cannon") ? "cannon NORMAL" : "basket NormalBasket", back);
        }

        [Fact]
        public void NoBudgeKeepsThePegsStillForItsRound()
        {
            NewEndless();
            Select(PT.NO_BUDGE);
            var before = Pegs();
            string held = NextRound();
            Assert.Contains("round 2", held);
            Assert.Contains("no budge: pegs stay", held);
            Assert.Equal(before, Pegs());
            string moved = NextRound();
            Assert.DoesNotContain("no budge", moved);
            // Pegs are (row, column) pairs; after the held round each peg that stayed is one row
            // further down, for example (3, 2) becomes (4, 2), while pegs newly brought in are
            // left out.
            Assert.Equal(before.Select(p => (p.Item1 + 1, p.Item2)), Pegs().Where(p => before.Contains((p.Item1 - 1, p.Item2))));
        }

        static List<(int, int)> Pegs()
        {
            return Hits.Pegs().Select(p => (p.GetPosY(), p.GetPosX())).OrderBy(p => p).ToList();
        }

        [Fact]
        public void ExplosiveBallKillsThePegsWithinItsRadius()
        {
            NewEndless();
            Select(PT.CANNON_EXPLOSIVE);
            Fire();
            // The target is the peg with the most neighbours within 1.6, so the blast has pegs to
            // catch.
            var target = Hits.Pegs().OrderByDescending(p => Hits.Pegs().Count(q => Vector2.Distance(p.transform.position, q.transform.position) < 1.6f)).First();
            Play.Do("hit " + target.GetPosY() + " " + target.GetPosX());
            var ball = Hits.Balls()[0];
            Assert.Contains(" explosive", Play.Show());
            float radius = Settings.ballSettings.explosiveRadius;
            foreach (var p in Hits.Pegs())
            {
                float d = Vector2.Distance(ball.transform.position, p.transform.position);
                // Pegs within the radius must be dying and pegs past radius plus 0.75 must not;
                // the band in between is not checked.
                Assert.True(d <= radius ? p.GetIsAwaitingDeath() : d > radius + 0.75f ? !p.GetIsAwaitingDeath() : true, "peg at " + d);
            }
            // More than one peg must be dying unless the target had no neighbour within 1.5.
            Assert.True(Hits.Pegs().Count(p => p.GetIsAwaitingDeath()) > 1 || !Hits.Pegs().Any(p => p != target && Vector2.Distance(p.transform.position, target.transform.position) < 1.5f));
            Play.Do("wait 1");
            Assert.DoesNotContain(ball, Hits.Balls());
        }

        [Fact]
        public void LaserKillsThePegsOnItsLineThenEndsTheRound()
        {
            NewEndless();
            Select(PT.CANNON_LASER);
            // The cannon's rotation root is read through the harness, as the origin of the laser
            // line.
            Vector2 from = ((Transform)Build.Get(GameManager.Instance.GetLevel().GetCannonController().GetCurrentCannon(), "m_rotationRoot")).position;
            // Among pegs within 0.25 radians of straight down from the cannon, the one farthest
            // from x = 0 is taken.
            var target = Hits.Pegs().OrderBy(p => Mathf.Abs(p.transform.position.x)).Last(p => Mathf.Abs(System.MathF.Atan2(p.transform.position.x, from.y - p.transform.position.y)) < 0.25f);
            Vector2 dir = ((Vector2)target.transform.position - from).normalized;
            // A screen x from 0 to 1080 maps to aim angles of -70 to 70 degrees, so straight down
            // gives 540.
            float x = (System.MathF.Atan2(dir.x, -dir.y) * Mathf.Rad2Deg + 70f) / 140f * 1080f;
            // Pegs more than 1.3 from the aim line must survive the laser.
            var far = Hits.Pegs().Where(p => Mathf.Abs(Vector3.Cross(dir, (Vector2)p.transform.position - from).z) > 1.3f).ToList();
            Play.Do("touch down " + x + " 1200", "touch drag " + x + " 1200", "touch up " + x + " 1200", "wait 3.5");
            Assert.Contains("laser", Play.Show());
            Play.Do("wait 2");
            Assert.True(target == null || target.GetIsAwaitingDeath());
            Assert.All(far, p => Assert.False(p.GetIsAwaitingDeath()));
            // The laser round ends by itself: round 2 starts with the normal cannon.
            string next = Play.Do("wait 2", "show");
            Assert.Contains("round 2", next);
            Assert.Contains("cannon NORMAL", next);
            Assert.DoesNotContain("laser", next);
        }

        [Fact]
        public void BonusBasketComesEveryFewRoundsButNotWhileAPowerUpIsHeld()
        {
            NewEndless();
            Assert.Contains("basket NormalBasket", NextRound());
            // With nothing held, round 3 brings the bonus basket between normal rounds 2 and 4.
            Assert.Contains("basket BonusBasket", NextRound());
            Assert.Contains("basket NormalBasket", NextRound());
            GameEvents.SendPowerUpWonEvent();
            // While a power-up is held, round 5 keeps the normal basket.
            string held = NextRound();
            Assert.Contains("round 5", held);
            Assert.Contains("basket NormalBasket", held);
        }
    }
}
