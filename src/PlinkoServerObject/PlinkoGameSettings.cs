/*
 * Serializable tuning data, grouped into nested classes for the cannon, balls, baskets, power-ups,
 * peg spawning, tutorials and endless XP, with the field initialisers as defaults.
 * PegSpawnerSettings also makes random draws from its data: a weighted peg count and a
 * level-scaled peg value with optional doubling and jitter. Its draws share one System.Random per
 * instance.
 */
using System;

namespace PlinkoServerObject
{
[Serializable]
public class PlinkoGameSettings : LanneVik.GameSettings
{
    public bool isChallengeMainGameMode = false;
    public GameSettings.IntersitialLocation[] interstitialLocations;
    public int noAdsProductNumber;
    public bool rateUsGoesToAppStore = true;
    public CannonSettings cannonSettings = new CannonSettings();
    public BallSettings ballSettings = new BallSettings();
    public BasketSettings basketSettings = new BasketSettings();
    public PowerUpSettings powerUpSettings = new PowerUpSettings();
    public PegSpawnerSettings pegSpawnSettings = new PegSpawnerSettings();
    public FTUESettings ftueSettings = new FTUESettings();
    public EndlessXPLevelSettings endlessXPLevelSettings = new EndlessXPLevelSettings();

    [Serializable]
    public class EndlessXPLevelSettings
    {
        public bool giveXPPerLevel;
        public int xpToGivePerLevel;
    }

    [Serializable]
    public class FTUESettings
    {
        public bool forcePowerUpFTUE;
        public bool firstRoundsFTUEOn = true;
        public int showFirstRoundsFTUEForXRounds = 3;
        public bool showDeathLineFTUE;
        public bool simpleFTUEAlwaysOn;
    }

    [Serializable]
    public class BallSettings
    {
        public float minimumValocitySqMagnitude = 0.0025f;
        public float applyHorizontalVelocityAsMinimum = 0.05f;
        public float explosiveRadius = 3f;
    }

    [Serializable]
    public class BasketSettings
    {
        public int requiredCountDivisor = 5;
        public int turnsBetweenBonusBucketMin = 2;
        public int turnsBetweenBonusBucketMax = 3;
        public int bonusBucketRequiredCountDivisor = 10;
        public int xlBasketActiveTurns = 1;
        public int bumperBasketActiveTurns = 1;
        public int noBudge = 1;
    }

    [Serializable]
    public class CannonSettings
    {
        public int startBallsCount = 10;
        public int arcSimulationBounceStepLength = 8;
        public int explosiveActiveTurns = 1;
        public int extraAimActiveTurns = 1;
        public int laserActiveTurns = 1;
        public int shotgunActiveTurns = 1;
        public int extraAimBounces = 5;
        public int extraAimLineLength = 120;
        public int aimLineLength = 80;
        public int shotGunAimLineLength = 10;
        public float laserFireTime = 2f;
    }

    [Serializable]
    public class PegSpawnerSettings
    {
        /// <summary>
        /// Weights for spawning 1 to 7 pegs: entry i weights i + 1 pegs.
        /// </summary>
        public int[] pegSpawnChance = {10, 30, 30, 30, 10, 3, 1};
        public float percentChanceOfDoublePegValue = 10f;
        public float pegValueMultiplier = 0.07f;
        public int pegValueAddition = 15;
        public int pegValuePlusMinus = 2;
        public int pegDeathHeight = 7;
        public float shrinkPegSize = 7f;

        private System.Random m_random = new System.Random();

        public int GetPegsToSpawn()
        {
            var totalWeight = 0;
            foreach (var chance in pegSpawnChance)
            {
                totalWeight += chance;
            }

            // n lies in [0, total). With the defaults the total is 114: 0 to 9 gives 1 peg, 10 to
            // 39 gives 2, and only 113 gives 7.
            var n = m_random.Next(0, totalWeight);
            var total = 0;
            var index = 0;
            foreach (var chance in pegSpawnChance)
            {
                total += chance;
                if (total > n)
                {
                    return index + 1;
                }

                index++;
            }

            // Reached only when no running total exceeds n, for example when every weight is zero,
            // since Next(0, 0) returns 0; the result is then one peg.
            return 1;
        }

        public bool ShouldDoublePegValue()
        {
            // result is 0 to 99, so a value of 10 doubles on 10 of the 100 outcomes. A value of 0
            // never doubles, and 100 or more always does.
            var result = m_random.Next(0, 100);
            return percentChanceOfDoublePegValue > result;
        }

        public int GetPegValue(int level)
        {
            // For example, level 5 gives ceil(0.07 × 25) = 2, plus 15 = 17, or 34 when doubled.
            var pegValue = (int) UnityEngine.Mathf.Ceil(pegValueMultiplier * level * level) + pegValueAddition;
            pegValue *= ShouldDoublePegValue() ? 2 : 1;
            // addition runs from 0 to 2 × plusMinus inclusive, so subtracting plusMinus centres
            // the jitter: with 2, the offset is −2 to +2.
            var addition = m_random.Next(0, pegValuePlusMinus * 2 + 1);
            pegValue = pegValue - pegValuePlusMinus + addition;
            return pegValue;
        }
    }

    [Serializable]
    public class PowerUpProbabilities
    {
        public float[] turnProbabilities;
    }

    [Serializable]
    public class PowerUpSettings
    {
        public PowerUpProbabilities[] probabilities;
        public bool allowRespin;
        public bool noAdForPowerupIfPurchasedNoAds;
        public bool alwaysOn;
        public bool useSpinner = true;
        public float randomTime = 3f;
        public int numberOfHighlightAnimations = 3;
        public int minRoundForPowerUpAlwaysOn = 3;
    }
}
}
