/*
 * Special basket that stays for a configured number of level setups, read in Awake from the bumper
 * active-turns setting. Its target is the number of game balls divided by five, rounded up.
 * Filling it awards a ball and, after its animation, signals readiness for the next round. At the
 * next level setup, a filled basket plays its move-back-up animation.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Core.Utils;

public class BumperBucket : Basket
{
    private const string ANIM_STARTSTATE = "StartState";
    private const string ANIM_MOVEBACKUP = "MoveBackUp";
    private const string ANIM_BUMPERBALLCOUNTCOMPLETE = "BumperBallCountComplete";

    public bool m_requiresMoveUp = false;
    protected int m_numberOfTurnsRemaining = 1;

    protected override void Awake()
    {
        base.Awake();

        GrabBucketActiveTurns();
    }

    protected virtual void GrabBucketActiveTurns()
    {
        PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        m_numberOfTurnsRemaining = gameSettings.basketSettings.bumperBasketActiveTurns;
    }

    protected override int GetBucketCountFromBalls(int gameBalls)
    {
        PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        // Uses a fixed divisor of 5 and ignores the settings. Example: 7 balls give ceil(1.4) = 2.
        return Mathf.CeilToInt(gameBalls / 5f);
    }

    protected override void BucketFull()
    {
        m_basketFull = true;
        Core.Utils.MonoSingleton<GameManager>.Instance.AwardNewGameBall();
        m_uiAnimator.PlayAnimation(ANIM_BUMPERBALLCOUNTCOMPLETE, AnimCompleteBucketFull);
    }

    public void AnimCompleteBucketFull()
    {
        m_requiresMoveUp = true;
        ReadyForNextRound();
    }

    /// <summary>
    /// Each call uses up one turn. Example: with 2 turns, the first call returns false and the
    /// second returns true.
    /// </summary>
    public override bool ShouldSpecialBasketBeRemoved()
    {
        m_numberOfTurnsRemaining--;
        return m_numberOfTurnsRemaining <= 0;
    }

    public override void SetupForNextLevel(int gameBalls)
    {
        base.SetupForNextLevel(gameBalls);

        if (m_requiresMoveUp)
        {
            m_requiresMoveUp = false;
        }

        if (m_basketFull)
        {
            m_basketFull = false;
            m_uiAnimator.PlayAnimation(ANIM_MOVEBACKUP);
        }
    }
}
