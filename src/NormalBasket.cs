/*
 * Default basket that awards an extra ball when its target count is met. In endless games the
 * remaining count is mirrored in save data under "NORMAL_BASKET_BALL_COUNT", while other game
 * types recalculate it each time. It never asks to be removed. After the fill animation it signals
 * readiness for the next round.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Core.Utils;

public class NormalBasket : Basket
{
    private const string ANIM_STARTSTATE = "StartState";
    private const string ANIM_BALLCOUNTCOMPLETE = "BallCountComplete";
    private const string ANIM_MOVEBACKUP = "MoveBackUp";

    public bool m_requiresMoveUp = false;

    /// <summary>
    /// Only in endless games is a saved value above zero reused. Example: 10 balls with divisor 4
    /// give ceil(2.5) = 3.
    /// </summary>
    protected override int GetBucketCountFromBalls(int gameBalls)
    {
        if (Core.Utils.MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS)
        {
            int savedCount = SaveDataManager.GetInt("NORMAL_BASKET_BALL_COUNT", -1);
            if (savedCount > 0)
            {
                return savedCount;
            }
        }
        PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        int val = Mathf.CeilToInt((float)gameBalls / (float)gameSettings.basketSettings.requiredCountDivisor);

        if (Core.Utils.MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS)
        {
            SaveDataManager.SetInt("NORMAL_BASKET_BALL_COUNT", val);
            return val;
        }
        return val;
    }

    protected override void BucketFull()
    {
        m_basketFull = true;
        Core.Utils.MonoSingleton<GameManager>.Instance.AwardNewGameBall();
        m_uiAnimator.PlayAnimation(ANIM_BALLCOUNTCOMPLETE, AnimCompleteBucketFull);
        if (!Core.Utils.MonoSingleton<GameManager>.Instance.IsGameOver())
        {
            Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.INGAME_BONUSBALL_REQUIREMENT_DONE, AudioChannels.CHANNEL_SFX, 1f);
        }

        // -1 means no saved count. The decrement in CapturedBall that runs right after then stores
        // -2, which is still ignored.
        if (Core.Utils.MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS)
        {
            SaveDataManager.SetInt("NORMAL_BASKET_BALL_COUNT", -1);
        }
    }

    public void AnimCompleteBucketFull()
    {
        m_requiresMoveUp = true;
        ReadyForNextRound();
    }

    public override void CapturedBall()
    {
        base.CapturedBall();

        if (Core.Utils.MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS)
        {
            int savedCount = SaveDataManager.GetInt("NORMAL_BASKET_BALL_COUNT", -1);
            savedCount--;
            SaveDataManager.SetInt("NORMAL_BASKET_BALL_COUNT", savedCount);
        }
    }

    /// <summary>
    /// Always false, so BasketController replaces this basket only with the bonus basket.
    /// </summary>
    public override bool ShouldSpecialBasketBeRemoved()
    {
        return false;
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
        }
    }
}
