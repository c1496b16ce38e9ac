/*
 * Runs the power-up button that opens a selection popup on the GameManager canvas. Server settings
 * choose whether the spinner or the randomiser prefab is used. The normal press, the FTUE use and
 * the reward-advert route all end in RewardAdvertCallback, which only shows the selection. These
 * entry points differ only in the PowerUpReason they record and pass to the popup. Update ties the
 * button's interactability to GameManager's weapon flag, except in FTUE mode. The popup reports
 * back through selected and cancelled callbacks, which destroy it and clear the on-screen flag.
 */
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpAvailable : BaseBehaviour
{
	private const string ANIM_INTRO = "Intro";
	private const string ANIM_DEFAULT = "Default";

	private const string ENDLESS_POWER_UP_AD = "endless_power_up";

	/// <summary>
	/// True from the moment a selection popup is created until PowerUpSelected or PowerUpCancelled
	/// destroys it.
	/// </summary>
	private bool m_powerUpOnScreen = false;

	public enum PowerUpReason
    {
        NO_ADS,
        TUTORIAL,
        VIDEO,

        NUM
    }

	[SerializeField] private GameObject m_prefabVideoConfirm = null;
	[SerializeField] private GameObject m_prefabPowerUpSelectionSpinner = null;
	[SerializeField] private GameObject m_prefabPowerUpSelectionRandomiser = null;

	[SerializeField] private Button m_powerUpButton = null;
	[SerializeField] private RectTransform m_hitArea = null;
	private IDelegate m_delegate;
	private WatchVideoForPowerUp m_watchVideoForPowerUp = null;
	private PowerUpSelection m_powerUpSelection = null;
	private bool m_isFTUE = false;
	/// <summary>
	/// Each entry path overwrites this just before calling RewardAdvertCallback, so the popup
	/// always receives the reason of the latest path.
	/// </summary>
	private PowerUpReason m_powerUpReason = PowerUpReason.NO_ADS;

	public interface IDelegate
	{
		void RemovePowerUp();
	}

	public void Initialise( IDelegate myDelegate )
	{
		m_delegate = myDelegate;
	}

    public void SetFTUE( bool isFTUE )
    {
        m_isFTUE = isFTUE;
    }

	public RectTransform GetHitArea()
	{
		return m_hitArea;
	}

	private bool ShouldNoAdsGivePowerUp()
	{
		// Returns the server setting's noAdForPowerupIfPurchasedNoAds flag.
		PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
		PlinkoServerObject.PlinkoGameSettings.PowerUpSettings powerUpSettings = gameSettings.powerUpSettings;

		return powerUpSettings.noAdForPowerupIfPurchasedNoAds;

	}

	public bool IsPowerUpSelectionOnScreen()
	{
		return m_powerUpOnScreen;
	}

	public void FTUEUseButton()
	{
		 m_powerUpReason = PowerUpReason.TUTORIAL;
         RewardAdvertCallback();
	}

	public void OnUsePowerUpPressed()
    {
		// Presses are ignored while GetIsShowWithWeapon is false; Update uses the same flag to
		// grey out the button.
		if (!MonoSingleton<GameManager>.Instance.GetIsShowWithWeapon())
		{
			return;
		}

		m_powerUpReason = PowerUpReason.NO_ADS;
		RewardAdvertCallback();

		EventPush.PushEvent("powerup_click");
		// A PlayerPrefs counter that reads 0 when missing. The tutorial event is sent only when
		// the stored count is 0, then the count is saved as 1, so later presses skip it.
		int count = PlayerPrefs.GetInt("ClickPropsNum");
		if(count == 0){
			EventPush.PushEvent("Tutorial_first_powerup_click");
		}
		count++;
		PlayerPrefs.SetInt("ClickPropsNum",count);
    }

    protected override void Update()
    {
        base.Update();
        
        // Skipped during FTUE, leaving the button's interactable state as set elsewhere.
        if (m_isFTUE == false && m_powerUpButton != null)
		{
			m_powerUpButton.interactable = MonoSingleton<GameManager>.Instance.GetIsShowWithWeapon();
		}
    }

	private void ShowPowerUpAdvert()
	{
		// Proceeds only while cannon interaction is allowed, and locks the cannon before the
		// advert flow starts.
		if (MonoSingleton<GameManager>.Instance.GetCannonInteractionAllowed())
		{
			MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);

			ShowRewardAdvertForPowerUp();
		}
	}

	private void ShowConfirmWatchVideo()
	{
		// The confirmation popup is parented to the canvas; both of its callbacks destroy it and
		// clear the reference.
		GameObject video = Instantiate(m_prefabVideoConfirm);

		video.transform.SetParent(MonoSingleton<GameManager>.Instance.GetCanvas().transform, false);
		m_watchVideoForPowerUp = video.GetComponent<WatchVideoForPowerUp>();
		m_watchVideoForPowerUp.Initialise(WatchVideoConfirmed, WatchVideoCancelled);
	}

	private void WatchVideoConfirmed()
	{
		Destroy(m_watchVideoForPowerUp.gameObject);
		m_watchVideoForPowerUp = null;

		ShowRewardAdvertForPowerUp();
	}

	private void WatchVideoCancelled()
	{
		// Cancelling gives cannon control back, since ShowPowerUpAdvert had locked it.
		MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);

		Destroy(m_watchVideoForPowerUp.gameObject);
		m_watchVideoForPowerUp = null;
	}

	private void OnNoConnectionClosed(int buttonIndex)
	{
		// Closing the no-connection dialog restores cannon interaction whatever the button index.
		MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);
	}

	private void ShowRewardAdvertForPowerUp()
	{
		m_powerUpReason = PowerUpReason.VIDEO;
		RewardAdvertCallback();
	}

	private void RewardAdvertCallback()
	{
		ShowPowerUpSelection();
	}

	private void ShowPowerUpSelection()
	{
		m_powerUpOnScreen = true;

		PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
		PlinkoServerObject.PlinkoGameSettings.PowerUpSettings powerUpSettings = gameSettings.powerUpSettings;

		// useSpinner true selects the spinner prefab; false selects the randomiser.
		GameObject powerupSelectionObj = powerUpSettings.useSpinner ? m_prefabPowerUpSelectionSpinner : m_prefabPowerUpSelectionRandomiser;
		GameObject go = Instantiate(powerupSelectionObj);

		go.transform.SetParent(MonoSingleton<GameManager>.Instance.GetCanvas().transform, false);

		m_powerUpSelection = go.GetComponent<PowerUpSelection>();
		// Initialise runs before the counter below is incremented, so the popup reads the previous
		// count: 0 on the first opening, 1 on the second.
		m_powerUpSelection.Initialise(PowerUpSelected, PowerUpCancelled, m_powerUpReason);

		// Counts every opening of the selection popup, including ones later cancelled.
		int numPowerupUses = SaveDataManager.GetInt("power_up_num_uses", 0);
		numPowerupUses++;
		SaveDataManager.SetInt("power_up_num_uses", numPowerupUses);
	}

	public void PlayIntro(bool playIntro)
	{
		// Plays the Intro or Default state on this object's Animator.
		Animator anim = GetComponent<Animator>();
		if (playIntro)
		{
			anim.Play(ANIM_INTRO);
		}
		else
		{
			anim.Play(ANIM_DEFAULT);
		}
	}

	private void PowerUpCancelled()
	{
		m_powerUpOnScreen = false;

		Destroy(m_powerUpSelection.gameObject);
		m_powerUpSelection = null;
	}

	private void PowerUpSelected(GameManager.PowerUpType powerUpType)
	{
		m_powerUpOnScreen = false;

		Destroy(m_powerUpSelection.gameObject);
		m_powerUpSelection = null;

		// Separate persistent count raised only on selection; cancelling leaves it unchanged.
		SaveDataManager.SetInt("POWERUPS_USED_COUNT", SaveDataManager.GetInt("POWERUPS_USED_COUNT", 0) + 1);
	}
}
