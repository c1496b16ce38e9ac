/*
 * Runs a weighted, animated power-up picker. Initialise copies one probability row from the server
 * settings, chosen by how often the selection has been opened. It also enables buttons up to the
 * saved tutorial stage and starts highlighting the first button. The highlight loops on the
 * current button until the player taps another button through SelectedBuntton, which records that
 * index. Pressing use mutes audio and asks TTAD to show a rewarded ad. The first callback grants
 * the chosen power-up and sends analytics, while a false return shows a no-network FTUE.
 */
using System.Collections.Generic;
using Core.Utils;
using UI;
using UnityEngine;
public class PowerUpSelectionRandomiser : PowerUpSelection
{
	private const string DEFAULT_ANIM_NAME = "Default";
	private const string HIGHLIGHT_ANIM_NAME = "Highlight";
	private const string SELECTED_ANIM_NAME = "Selected";
	private const string SELECTION_SFX = "powerUpSelected";
	private const string RANDOM_SFX = "powerUpRandomSFX";

	private System.Action<GameManager.PowerUpType> m_selectedCallback;
	[SerializeField] private List<GameObject> m_buttons = null;
	[SerializeField]private GameObject m_spinAgainButton = null;

	private GameObject m_currentRandPowerUp;
	/// <summary>
	/// The number of times the Selected animation plays in the OnSelectionFinished loop; it is
	/// reloaded from the settings before each sequence.
	/// </summary>
	private int m_maxFlashTimes = 3;
	private float m_selecionTime = 3.0f;
	/// <summary>
	/// An element-by-element copy, so SuccessfulSpinAgain can zero weights without altering the
	/// shared settings array.
	/// </summary>
	private float[] m_powerupProbabilities;
	/// <summary>
	/// Indexes m_buttons and the probabilities together, and is also cast to PowerUpType, so button
	/// order must follow the enum order.
	/// </summary>
	private int m_chosenPowerup = 0;

	private const float ALPHA_VALUE = 0.2f;
	private bool m_stopSelecting = false;
	/// <summary>
	/// Set by ChoosePowerupAtRandom to the number of other entries with a positive weight;
	/// OnSelectionFinished shows spin-again only when it is above 1.
	/// </summary>
	private int m_remainingOptionsCount = 0;

	private const string AD_LOCATION = "PowerUpSelectionRandomiser";

	public override void Initialise(System.Action<GameManager.PowerUpType> selectedAction, System.Action cancelAction, PowerUpAvailable.PowerUpReason powerUpReason)
	{
		m_selectedCallback = selectedAction;
		m_powerUpReason = powerUpReason;

		PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
		PlinkoServerObject.PlinkoGameSettings.PowerUpSettings powerUpSettings = gameSettings.powerUpSettings;
		int numPowerupUses = SaveDataManager.GetInt("power_up_num_uses", 0);
		int probabilityTableCount = powerUpSettings.probabilities.Length;
		// The use count selects the row, and the last row repeats after that: with 3 rows and 5
		// uses the index is 2.
		int probArrayIndex = Mathf.Min(numPowerupUses, probabilityTableCount - 1);
		float[] probsToCopy = powerUpSettings.probabilities[probArrayIndex].turnProbabilities;
		m_powerupProbabilities = new float[probsToCopy.Length];
		for (int i = 0; i < probsToCopy.Length; i++)
		{
			m_powerupProbabilities[i] = probsToCopy[i];
		}

		m_selecionTime = powerUpSettings.randomTime;
		m_maxFlashTimes = powerUpSettings.numberOfHighlightAnimations;
		m_currentRandPowerUp = m_buttons[0];

		// Button i is interactable only when the stage is at least i. For example, stage 2 enables
		// buttons 0 to 2, and a missing key reads as 0, so only button 0 is enabled.
		int currentTutorialStage = PlayerPrefs.GetInt("NewGuidance");
		for (int i = 0; i < m_buttons.Count; i++)
		{
			if(currentTutorialStage >= i)
			{
				m_buttons[i].GetComponent<UnityEngine.UI.Button>().interactable = true;
			}
			else
			{
				m_buttons[i].GetComponent<UnityEngine.UI.Button>().interactable = false;
			}
		}

		StartRandomSelectionSequence();
	}

	private void StartRandomSelectionSequence()
	{
		// Firing is blocked while the player picks.
		MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);

		PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
		PlinkoServerObject.PlinkoGameSettings.PowerUpSettings powerUpSettings = gameSettings.powerUpSettings;

		m_selecionTime = powerUpSettings.randomTime;
		m_maxFlashTimes = powerUpSettings.numberOfHighlightAnimations;

		ShowConfirmOrSpinAgainButtons(true);

		StartHighlightAnim();
	}

	protected override void Update()
	{
		base.Update();
	}

	private GameObject GetRandomButton()
	{
		return m_buttons[ChoosePowerupAtRandom()];
	}

	private void StartHighlightAnim()
	{
		// PlayHighlightAnim registers OnAnimFinished, which resets the current button and calls
		// back here, so the highlight repeats on whichever object m_currentRandPowerUp holds.
		PlayHighlightAnim(m_currentRandPowerUp);
	}

	private void OnAnimFinished()
	{
		StopHighlightingPowerup();
		StartHighlightAnim();
	}

	private void StopHighlightingPowerup()
	{
		// The Unity object check is false for both null and destroyed objects.
		if(m_currentRandPowerUp)
		{	
			PlayDefaultAnim(m_currentRandPowerUp);
		}
	}

	private void HandleTimerFinished()
	{
		// Plays the selected sound once, then starts the Selected animation loop.
		MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.POWERUP_SPINNER_SELECTED, AudioChannels.CHANNEL_SFX, 1f);
		PlayHighlightSelected(m_currentRandPowerUp);
	}

	//Animation
	public UIAnimator GetUIAnimator(GameObject go)
    {
        return go.GetComponent<UIAnimator>();
    }

	public void PlayDefaultAnim(GameObject go)
    {
		UIAnimator anim = go.GetComponent<UIAnimator>();
		anim.PlayAnimation(DEFAULT_ANIM_NAME);
	}

	public void PlayHighlightAnim(GameObject go)
    {
		UIAnimator anim = go.GetComponent<UIAnimator>();
		anim.PlayAnimation(HIGHLIGHT_ANIM_NAME, OnAnimFinished);

		MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.POWERUP_RANDOMISER_MOVE, AudioChannels.CHANNEL_SFX, 1f);
	}

	public void PlayHighlightSelected(GameObject go)
    {
		UIAnimator anim = go.GetComponent<UIAnimator>();
		anim.PlayAnimation(SELECTED_ANIM_NAME, OnSelectionFinished);
	}

	private void OnSelectionFinished()
	{
		// Decrement happens before the check. With numberOfHighlightAnimations at 3, Selected
		// plays three times in all: 3→2 replays, 2→1 replays, 1→0 stops.
		m_maxFlashTimes--;
        if(m_maxFlashTimes > 0)
        {
			PlayHighlightSelected(m_currentRandPowerUp);
			return;
        }

		m_spinAgainButton.SetActive(m_remainingOptionsCount > 1);
		ShowConfirmOrSpinAgainButtons(true);
	}

	public void HandlePowerUpPicked()
	{
		// The granted type comes from the button's PowerUpMenuItem, while the event and the
		// analytics switch use the raw index cast to PowerUpType.
		PowerUpMenuItem powerUpSelection = m_buttons[m_chosenPowerup].GetComponent<PowerUpMenuItem>();

		m_selectedCallback.Invoke(powerUpSelection.GetItemType());

		GameEvents.SendPowerUpSelectedEvent((GameManager.PowerUpType)m_chosenPowerup, false);
		switch (m_chosenPowerup)
        {
            case (int)GameManager.PowerUpType.CANNON_SHOTGUN:
				EventPush.PushEvent("shotgun_click");
                break;
            case (int)GameManager.PowerUpType.CANNON_EXTRA_AIM:
				EventPush.PushEvent("extra_aim_click");
                break;
            case (int)GameManager.PowerUpType.CANNON_EXPLOSIVE:
				EventPush.PushEvent("explosive_shot_click");
                break;
            case (int)GameManager.PowerUpType.CANNON_LASER:
				EventPush.PushEvent("laser_shot_click");
                break;
            case (int)GameManager.PowerUpType.BASKET_BUMPER:
				EventPush.PushEvent("bumper_bucket_click");
                break;
            case (int)GameManager.PowerUpType.BASKET_XL:
				EventPush.PushEvent("XLBucket_click");
                break;
            case (int)GameManager.PowerUpType.NO_BUDGE:
				EventPush.PushEvent("No_Budge_click");
                break;
        }
	}

	private int ChoosePowerupAtRandom()
	{
		// The current choice gets zero weight, so a successful draw moves to a different power-up.
		float[] calcedProbs = new float[m_powerupProbabilities.Length];
		float totalProbs = 0.0f;         
        
        m_remainingOptionsCount = 0;
		for (int i = 0; i < m_powerupProbabilities.Length; i++)
		{
			if (i == m_chosenPowerup)
			{
				calcedProbs[i] = 0.0f;
			}
			else
			{
				calcedProbs[i] = m_powerupProbabilities[i];

                if(calcedProbs[i] > 0.0f)
                {
                    m_remainingOptionsCount++;
                }
			}
			totalProbs += calcedProbs[i];
		}

		// When no other weight is positive, the current choice is returned unchanged.
		if(totalProbs == 0.0f)
		{
			return m_chosenPowerup;
		}

		// Cumulative pick. For weights [0 (current), 0.3, 0.2], the total is 0.5. A Random.value
		// of 0.8 gives 0.4, which passes 0.3 at index 1 and lands on index 2 at 0.5.
		float chosenProb = Random.value * totalProbs;

		float probSoFar = 0;
		for (int i = 0; i < calcedProbs.Length; i++)
		{
			probSoFar += calcedProbs[i];

			if (chosenProb <= probSoFar)
			{
				m_chosenPowerup = i;
				break;
			}
		}
		return m_chosenPowerup;        
	}
    /// <summary>
    /// Empty override: pressing spin again on this popup does nothing, not even the base hide.
    /// </summary>
    public override void OnSpinAgainPressed()
	{
	}

	public void SelectedBuntton(int buttonIndex)
	{
        // Resets the previously highlighted button to Default before moving the highlight to the
        // tapped one.
        StopHighlightingPowerup();

		MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);

		PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
		PlinkoServerObject.PlinkoGameSettings.PowerUpSettings powerUpSettings = gameSettings.powerUpSettings;

		// Reloads the timing so a later Selected sequence starts from the full count.
		m_selecionTime = powerUpSettings.randomTime;
		m_maxFlashTimes = powerUpSettings.numberOfHighlightAnimations;

		m_currentRandPowerUp = m_buttons[buttonIndex];
		PlayHighlightAnim(m_currentRandPowerUp);

		// The tapped index becomes the choice that HandlePowerUpPicked grants.
		m_chosenPowerup = buttonIndex;
	}

	private void SuccessfulSpinAgain()
	{
		base.OnSpinAgainPressed();

        StopHighlightingPowerup();

		//hide the selected powerup
		m_powerupProbabilities[m_chosenPowerup] = 0.0f;
		// The weight is zeroed and the button faded to ALPHA_VALUE (0.2), so later draws in this
		// popup skip this index.
		CanvasGroup cg = m_buttons[m_chosenPowerup].GetComponent<CanvasGroup>();
		cg.alpha = ALPHA_VALUE;

		ShowConfirmOrSpinAgainButtons(false);

		StartRandomSelectionSequence();
	}

	public override void OnUsePowerupPressed()
	{
		base.OnUsePowerupPressed();

		// Both lambdas capture this flag. Whichever runs restores audio once and clears the flag,
		// so a second call does not restore again.
		bool audioWasEnabled = false;

		// m_LookAd stays false while the ad runs; both callbacks set it back to true.
		MonoSingleton<GameManager>.Instance.m_LookAd = false;
        if (MonoSingleton<Core.Audio.AudioManager>.Instance.AudioEnabled)
        {
            MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.MENU_TOGGLE_OFF, AudioChannels.CHANNEL_MASTER, 1f);
            MonoSingleton<Core.Audio.AudioManager>.Instance.SetAudioEnable(false, true);

            audioWasEnabled = true;
        }
		// The first callback restores audio and grants the power-up; the second only restores
		// audio and m_LookAd. When ShowRewardAd returns false, the cannon stays locked and the
		// no-network FTUE is shown.
		if(!TTAD.instance.ShowRewardAd(()=>
		{
			if(audioWasEnabled)
			{
				MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.MENU_TOGGLE_ON, AudioChannels.CHANNEL_MASTER, 1f);
				MonoSingleton<Core.Audio.AudioManager>.Instance.SetAudioEnable(true, true);
				audioWasEnabled = false;
			}
			
			this.HandlePowerUpPicked();
			MonoSingleton<GameManager>.Instance.m_LookAd = true;
        },()=>{
			if(audioWasEnabled)
			{
				MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.MENU_TOGGLE_ON, AudioChannels.CHANNEL_MASTER, 1f);
				MonoSingleton<Core.Audio.AudioManager>.Instance.SetAudioEnable(true, true);
				audioWasEnabled = false;
			}
			MonoSingleton<GameManager>.Instance.m_LookAd = true;
		}))
				{
					MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);		
				    MonoSingleton<FTUEManager>.Instance.CreateNoNetworkFTUE(-1);		
				}
	}

	/// <summary>
	/// Deactivates rather than destroys the popup, gives cannon control back and reports the window
	/// as closed.
	/// </summary>
	public void Hide()
	{
		gameObject.SetActive(false);
		MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);
		EventPush.PushEvent("powerup_window_closed");
	}
}
