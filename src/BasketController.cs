/*
 * Owns the single active basket and swaps its prefab between the normal, bonus, bumper and XL
 * kinds. Initialise restores or creates the save state, which holds the round at which the bonus
 * basket next appears, and then spawns a normal basket. A swap stores the new prefab and plays a
 * change animation, and AnimEventChangeBucket later destroys the old basket and builds the new
 * one. Picking a bumper or XL power-up swaps at once, while SetupForNextLevel decides each level
 * whether to bring in the bonus basket, revert a special basket to normal, or just reset the
 * current one.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Core.Utils;
using PlinkoCore;
using Core.Localisation;
using Core.Audio;

public class BasketController : PlinkoBaseBehaviour
{
    public enum BasketType
    {
        NORMAL = 0,
        BUMPER,
        XL,
        BONUS,
        NUM
    }

    /// <summary>
    /// Persisted data, where m_levelForBonusCannon is the round from which the bonus basket may
    /// appear.
    /// </summary>
    [System.Serializable]
    public class SaveState
    {
        public int m_levelForBonusCannon;

        /// <summary>
        /// The level argument is not read. The method only sets the bonus round to -1, which is
        /// below any non-negative round number, so the next check in SetupForNextLevel finds the
        /// bonus round reached.
        /// </summary>
        public void FillFromLevel(PlinkoServerObject.Level level)
        {
            m_levelForBonusCannon = -1;
        }
    }

    [SerializeField]
    private GameObject m_prefabBasketNormal;

    [SerializeField]
    private GameObject m_prefabBasketBonus;

    [SerializeField]
    private GameObject m_prefabBumperBasket;

    [SerializeField]
    private GameObject m_prefabXLBasket;

    [SerializeField]
    private Transform m_basketContainer;

    private const string ANIM_CHANGEBASKET = "ChangeBasket";
    private const string ANIM_STARTSTATE = "StartState";

    /// <summary>
    /// m_basketToChangeTo is the prefab that CreateBasket instantiates, and m_toBucketGameBalls is
    /// the ball count handed to the new basket.
    /// </summary>
    private SaveState m_saveState;
    private Basket m_activeBasket;
    private GameObject m_basketToChangeTo;
    private int m_toBucketGameBalls;
    /// <summary>
    /// Returned by GetBasketType and set when a swap starts, before the new basket exists.
    /// </summary>
    private BasketType m_basketType;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void AddEventHandlers()
    {
        base.AddEventHandlers();

        GameEvents.PowerUpSelected += HandlePowerUpSelected;
    }

    protected override void RemoveEventHandlers()
    {
        base.RemoveEventHandlers();

        GameEvents.PowerUpSelected -= HandlePowerUpSelected;
    }

    public void Initialise(SaveState saveState, int gameBalls)
    {
        if (saveState != null)
        {
            m_saveState = saveState;
        }
        else
        {
            // With no saved state, a new bonus round is rolled from the current round.
            m_saveState = new SaveState();
            SetNewLevelForBonusRound();
        }
        m_basketToChangeTo = m_prefabBasketNormal;
        m_basketType = BasketType.NORMAL;

        m_toBucketGameBalls = gameBalls;

        CreateBasket();
    }

    /// <summary>
    /// The next bonus round is rolled with the power-up's active turns added to the offset.
    /// Power-up types other than these two are ignored.
    /// </summary>
    public void HandlePowerUpSelected(GameManager.PowerUpType powerUp)
    {
        PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        switch (powerUp)
        {
            case GameManager.PowerUpType.BASKET_BUMPER:
                SetNewLevelForBonusRound(gameSettings.basketSettings.bumperBasketActiveTurns);
                ChangeBasketFromPowerUpSelection(m_prefabBumperBasket);
                m_basketType = BasketType.BUMPER;
                Core.Utils.MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.P_BUMPER_EQUIPPED, AudioChannels.CHANNEL_SFX, 1f);
                break;
            case GameManager.PowerUpType.BASKET_XL:
                SetNewLevelForBonusRound(gameSettings.basketSettings.xlBasketActiveTurns);
                ChangeBasketFromPowerUpSelection(m_prefabXLBasket);
                m_basketType = BasketType.XL;
                Core.Utils.MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.P_XLBASKET_EQUIPPED, AudioChannels.CHANNEL_SFX, 1f);
                break;
        }
    }

    /// <summary>
    /// Does nothing while a basket exists, so AnimEventChangeBucket clears m_activeBasket first to
    /// let the replacement be created.
    /// </summary>
    private void CreateBasket()
    {
        if (m_activeBasket == null)
        {
            GameObject basketGO = Instantiate(m_basketToChangeTo);
            m_activeBasket = basketGO.GetComponent<Basket>();
            m_activeBasket.transform.SetParent(m_basketContainer, false);

            m_activeBasket.Initialise(m_toBucketGameBalls);
        }
    }

    public BasketType GetBasketType()
    {
        return m_basketType;
    }

    /// <summary>
    /// Challenge games never swap baskets. In other games the bonus basket appears once the saved
    /// bonus round is reached, unless the always-on endless mode applies or a power-up is
    /// available. Otherwise a special basket whose turns have run out goes back to normal. A basket
    /// that is being swapped is not reset here, because its replacement is initialised with
    /// m_toBucketGameBalls.
    /// </summary>
    public void SetupForNextLevel(int gameBalls)
    {
        m_toBucketGameBalls = gameBalls;

        if (Core.Utils.MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.CHALLENGE)
        {
            m_activeBasket.SetupForNextLevel(gameBalls);
        }
        else
        {
            bool onlyCustom = Core.Utils.MonoSingleton<GameManager>.Instance.IsPowerUpAlwaysOn() && Core.Utils.MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS;
            bool specialAvailable = Core.Utils.MonoSingleton<GameManager>.Instance.IsPowerUpAvailable();
            bool shouldSwitchBasket = false;

            // If the bonus round is reached but blocked, nothing swaps and the saved round stays
            // the same, so the check repeats next level. ShouldSpecialBasketBeRemoved is not
            // called in that case, so no bumper turn is used up.
            if (Core.Utils.MonoSingleton<GameManager>.Instance.GetRoundNumber() >= m_saveState.m_levelForBonusCannon)
            {
                if (!onlyCustom && !specialAvailable)
                {
                    shouldSwitchBasket = true;
                    ChangeBasket(m_prefabBasketBonus);
                    m_basketType = BasketType.BONUS;
                    SetNewLevelForBonusRound();
                    if (!Core.Utils.MonoSingleton<SaveHelpers>.Instance.GetHasSeenBucketFTUE())
                    {
                        Core.Utils.MonoSingleton<FTUEManager>.Instance.CreateBucketFTUE();
                    }
                }
            }
            else if (m_activeBasket.ShouldSpecialBasketBeRemoved() == true)
            {
                // This branch runs only before the bonus round is reached, and for bumper baskets
                // each ShouldSpecialBasketBeRemoved call uses up one turn. In the always-on
                // endless mode, an expiring special basket also sends the power-up won event.
                if (onlyCustom)
                {
                    GameEvents.SendPowerUpWonEvent();
                }
                shouldSwitchBasket = true;
                ChangeBasket(m_prefabBasketNormal);
                m_basketType = BasketType.NORMAL;
            }

            if (!shouldSwitchBasket)
            {
                m_activeBasket.SetupForNextLevel(gameBalls);
            }
        }
    }

    /// <summary>
    /// Rolls the next bonus round as current round + offset + a random value from min to max
    /// inclusive, because the upper bound of Random.Next is exclusive. Both bounds are clamped to
    /// at least 1. Example: round 10, min 3, max 5 and offset 0 give Next(3, 6), so the bonus round
    /// is 13 to 15. If the clamped upper bound is below the lower one, Random.Next throws.
    /// </summary>
    private void SetNewLevelForBonusRound(int bonusOffset = 0)
    {
        PlinkoServerObject.PlinkoGameSettings serverSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        System.Random random = new System.Random();

        int minRound = Mathf.Clamp(serverSettings.basketSettings.turnsBetweenBonusBucketMin, 1, int.MaxValue);
        int maxRound = Mathf.Clamp(serverSettings.basketSettings.turnsBetweenBonusBucketMax + 1, 1, int.MaxValue);
        int rngOffset = bonusOffset + random.Next(minRound, maxRound);

        m_saveState.m_levelForBonusCannon = Core.Utils.MonoSingleton<GameManager>.Instance.GetRoundNumber() + rngOffset;
    }

    /// <summary>
    /// The swap itself happens only when AnimEventChangeBucket runs.
    /// </summary>
    private void ChangeBasket(GameObject bucket)
    {
        m_basketToChangeTo = bucket;
        m_uiAnimator.PlayAnimation(ANIM_CHANGEBASKET);
    }

    /// <summary>
    /// Works like ChangeBasket, but cannon interaction is turned back on when the animation
    /// finishes.
    /// </summary>
    private void ChangeBasketFromPowerUpSelection(GameObject bucket)
    {
        m_basketToChangeTo = bucket;
        m_uiAnimator.PlayAnimation(ANIM_CHANGEBASKET, OnAnimFinished);
    }

    private void OnAnimFinished()
    {
        Core.Utils.MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);
    }

    /// <summary>
    /// Returns the live object rather than a copy, so later changes show up in what was returned.
    /// </summary>
    public SaveState GenerateSaveState()
    {
        return m_saveState;
    }

    /// <summary>
    /// Destroys the current basket, then CreateBasket builds the pending prefab with the stored
    /// ball count.
    /// </summary>
    public void AnimEventChangeBucket()
    {
        Destroy(m_activeBasket.gameObject);
        m_activeBasket = null;
        CreateBasket();
    }
}
