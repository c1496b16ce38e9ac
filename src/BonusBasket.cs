/*
 * Bonus basket whose target count is kept in save data under "BONUS_BASKET_BALL_COUNT". The target
 * is the number of game balls divided by a configured divisor, rounded up. Each capture decrements
 * the saved value, and filling the basket awards an extra ball and resets the saved value to -1.
 * It asks to be removed at every level setup. After all balls die it plays a power-up-won
 * animation and then signals readiness for the next round.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Core.Utils;

public class BonusBasket : Basket
{
    private const string ANIM_BASKETFULL = "BasketFull";
    private const string ANIM_STARTSTATE = "StartState";
    private const string ANIM_POWERUPWON = "PowerUpWon";

    protected override int GetBucketCountFromBalls(int gameBalls)
    {
        // A saved value above zero is reused, and a value of zero or below leads to a fresh
        // calculation. Example: 12 balls with divisor 5 give ceil(2.4) = 3.
        int savedCount = SaveDataManager.GetInt("BONUS_BASKET_BALL_COUNT", -1);
        if (savedCount > 0)
        {
            return savedCount;
        }

        PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        int val = Mathf.CeilToInt((float)gameBalls / (float)gameSettings.basketSettings.bonusBucketRequiredCountDivisor);
        
        SaveDataManager.SetInt("BONUS_BASKET_BALL_COUNT", val);
        return val;
    }

    protected override void BucketFull()
    {
        Core.Utils.MonoSingleton<GameManager>.Instance.AwardNewGameBall();
        m_uiAnimator.PlayAnimation(ANIM_BASKETFULL);
        Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.B_BUCKET_REQUIREMENT_DONE, AudioChannels.CHANNEL_SFX, 1f);
        SaveDataManager.SetInt("BONUS_BASKET_BALL_COUNT", -1);
    }

    protected override void BallInBasketSound()
    {
        Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.B_BUCKET_BALL_IN, AudioChannels.CHANNEL_SFX, 1f);
    }

    public override bool ShouldSpecialBasketBeRemoved()
    {
        return true; //destroy every time we hit it as we will want a standard basket next
    }

    protected override void PostAllBallsDead()
    {
        base.PostAllBallsDead();
        m_uiAnimator.PlayAnimation(ANIM_POWERUPWON, PowerUpWonFinished);
    }

    public override void CapturedBall()
    {
        base.CapturedBall();

        // base.CapturedBall runs first. So on the filling ball, BucketFull has already stored -1,
        // and this decrement stores -2, which is still read as nothing saved.
        int savedCount = SaveDataManager.GetInt("BONUS_BASKET_BALL_COUNT", -1);
        savedCount--;
        SaveDataManager.SetInt("BONUS_BASKET_BALL_COUNT", savedCount);
    }

    private void PowerUpWonFinished()
    {
        ReadyForNextRound();
    }

    /// <summary>
    /// Public hook that sends the power-up won event.
    /// </summary>
    public void AnimEventShowPowerUpAvailable()
    {
        GameEvents.SendPowerUpWonEvent();
    }
}
