/*
 * Runs the power-up slot spinner. On Initialise it copies a row of weights from game settings,
 * makes a weighted random pick and zeroes that weight so a respin cannot repeat it. It then lays
 * out the final cell icons and starts the spin animation. When the spin ends it shows the
 * localised name, then either offers spin-again and use buttons (respin allowed and weight left)
 * or lets the result animation report the pick. A respin repeats the pick, carries the last three
 * icons into the first three cells and swaps the end icons after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using Core.Audio;
using UnityEngine;
using Core.Localisation;
using UI;
using PlinkoServerObject;
using UnityEngine.UI;

public class PowerUpSelectionSpinner : PowerUpSelection {

	const string SPIN_ANIM_NAME = "Spin";
	const string RESULT_ANIM_NAME = "Result";
	const float RESPIN_CHANGE_IMAGE_DELAY = 2f;

	[SerializeField]
	PowerUpSelectionSpinnerCell[] m_lastFewCells;
	[SerializeField]
	Text m_powerUpNameText;
	[SerializeField]
	string[] m_powerupNames;

	[SerializeField]
	PowerUpSelectionSpinnerCell[] m_firstThreeCells;

	System.Action<GameManager.PowerUpType> m_selectedCallback;

	/// <summary>
	/// -1 means nothing picked yet; ChoosePowerupAtRandom redraws until its index differs from this
	/// one.
	/// </summary>
	int m_chosenPowerup = -1;
	/// <summary>
	/// Element-by-element copy of the settings row, so zeroing picked entries does not change the
	/// settings.
	/// </summary>
	float[] m_powerupProbabilities;
	GameManager.PowerUpType m_chosenPowerUpType;

	const string AD_LOCATION = "PowerUpSelectionSpinner";

	public override void Initialise(Action<GameManager.PowerUpType> selectedAction, Action cancelAction, PowerUpAvailable.PowerUpReason powerUpReason) {
		this.m_selectedCallback = selectedAction;
		m_powerUpReason = powerUpReason;
		ShowConfirmOrSpinAgainButtons(show: false);

		var settings = PlinkoGameSettingsManager.Instance.GetGameSettings ();
		var powerupSettings = settings.powerUpSettings;

		int numUses = Core.Utils.SaveDataManager.GetInt ("power_up_num_uses", 0);
		int numProbsAvailable = powerupSettings.probabilities.Length;
		// The row follows the saved use count, clamped to the last row: with 3 rows, 0 uses picks
		// row 0, 1 picks row 1, and 5 picks row 2.
		int usingThisProb = Mathf.Min (numUses, numProbsAvailable - 1);

		float[] powerupProbs = powerupSettings.probabilities [usingThisProb].turnProbabilities;
		m_powerupProbabilities = new float[powerupProbs.Length];
		for (int i = 0; i < powerupProbs.Length; ++i) {
			m_powerupProbabilities [i] = powerupProbs [i];
		}

		ChoosePowerupAtRandom ();
		// With the winner's weight at zero, later respins draw only from the other power-ups.
		m_powerupProbabilities [m_chosenPowerup] = 0f;

		ApplyImageChangeForChosenPowerUp();

		PlaySpinningAnim ();
	}

	/// <summary>
	/// Puts the chosen type on the second-to-last cell and type i on every other cell i, except the
	/// cell whose index equals the chosen type, which takes type Length-2 instead. With 5 cells and
	/// chosen type 1, the cells show 0, 3, 2, 1, 4.
	/// </summary>
	void ApplyImageChangeForChosenPowerUp() {
		for(int i = 0; i < m_lastFewCells.Length; ++i) {
			PowerUpSelectionSpinnerCell cell = m_lastFewCells[i];
			if(i == m_lastFewCells.Length - 2) {
				cell.EnableIcon (m_chosenPowerUpType);
			} else if(i == (int)m_chosenPowerUpType) {
				cell.EnableIcon ((GameManager.PowerUpType)(m_lastFewCells.Length - 2));
			} else {
				cell.EnableIcon ((GameManager.PowerUpType)i);
			}
		}
	}

	/// <summary>
	/// Copies the last three cells' types into the first three, so a respin opens on the icons the
	/// previous spin ended on. It must run before ApplyImageChangeForChosenPowerUp rewrites the
	/// last cells.
	/// </summary>
	void SetStartImagesFromLastSpin() {
		PowerUpSelectionSpinnerCell cell0 = m_firstThreeCells [0];
		PowerUpSelectionSpinnerCell previousCell0 = m_lastFewCells [m_lastFewCells.Length - 3];
		cell0.EnableIcon (previousCell0.GetPowerUpType ());

		PowerUpSelectionSpinnerCell cell1 = m_firstThreeCells [1];
		PowerUpSelectionSpinnerCell previousCell1 = m_lastFewCells [m_lastFewCells.Length - 2];
		cell1.EnableIcon (previousCell1.GetPowerUpType ());

		PowerUpSelectionSpinnerCell cell2 = m_firstThreeCells [2];
		PowerUpSelectionSpinnerCell previousCell2 = m_lastFewCells [m_lastFewCells.Length - 1];
		cell2.EnableIcon (previousCell2.GetPowerUpType ());
	}

	/// <summary>
	/// Each pick zeroes its weight, so this turns false once every power-up with a positive weight
	/// has been drawn.
	/// </summary>
	bool HasChanceOfAnoterPowerUp() {
		bool anyPowerUpLeft = false;
		for(int i = 0; i < m_powerupProbabilities.Length; ++i) {
			if (m_powerupProbabilities [i] > 0f) {
				anyPowerUpLeft = true;
			}
		}
		return anyPowerUpLeft;
	}

	/// <summary>
	/// Weighted draw: a value in [0, sum] is matched against running totals. With weights {2, 0,
	/// 1}, the sum is 3 and a value of 2.4 passes total 2 and lands on total 3, which is index 2.
	/// </summary>
	void ChoosePowerupAtRandom() {
		int loopIndex = -1;
		do {
			float sum = 0f;
			for (int i = 0; i < m_powerupProbabilities.Length; ++i) {
				sum += m_powerupProbabilities [i];
			}

			float randomValue = UnityEngine.Random.value * sum;
			float cumulativeProb = 0f;
			for (int i = 0; i < m_powerupProbabilities.Length; ++i) {
				cumulativeProb += m_powerupProbabilities [i];

				if (randomValue <= cumulativeProb) {
					loopIndex = i;
					break;
				}
			}

		} while(m_chosenPowerup == loopIndex);

		m_chosenPowerup = loopIndex;

		// loopIndex stays -1 only if no running total reached the draw, such as with an empty
		// weight array; the type is then left as it was.
		if(m_chosenPowerup != -1) {
			m_chosenPowerUpType = (GameManager.PowerUpType)m_chosenPowerup;
		}

	}

	/// <summary>
	/// Cannon input is blocked while the spin plays; OnSpinFinished runs when the Spin animation
	/// completes.
	/// </summary>
	public void PlaySpinningAnim() {
		GameManager.Instance.SetCannonInteractionAllowed (false);
		UIAnimator uiAnim = GetComponent<UIAnimator> ();
		uiAnim.PlayAnimation (SPIN_ANIM_NAME, OnSpinFinished, only_play_additive: false);
	}

	void OnSpinFinished() {
		AudioManager.Instance.PlayOneShot(AudioClips.POWERUP_SPINNER_SELECTED, AudioChannels.CHANNEL_SFX);

		// m_powerupNames is indexed by power-up type and holds keys that TextManager.Get turns
		// into display text.
		string powerupName = m_powerupNames [(int)m_chosenPowerUpType];
		m_powerUpNameText.text = TextManager.Get (powerupName);

		UIAnimator uiAnim = GetComponent<UIAnimator> ();
		uiAnim.PlayAnimation (RESULT_ANIM_NAME, OnResultFinished, only_play_additive: false);

		var gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings ();
		// When a respin is allowed and weight is left, the result animation gets no completion
		// callback, so the pick waits for the spin-again or use button.
		if(gameSettings.powerUpSettings.allowRespin && HasChanceOfAnoterPowerUp()) {
			uiAnim.PlayAnimation(RESULT_ANIM_NAME, null, only_play_additive:false);
			ShowConfirmOrSpinAgainButtons (show: true);
		} else {
			uiAnim.PlayAnimation (RESULT_ANIM_NAME, OnResultFinished, only_play_additive: false);
		}
	}

	void OnResultFinished() {
		HandlePowerUpPicked ();
	}

	/// <summary>
	/// Reached from the result animation or the use button; it hands the pick to the Initialise
	/// caller and raises the selection event.
	/// </summary>
	void HandlePowerUpPicked() {
		m_selectedCallback (m_chosenPowerUpType);
		GameEvents.SendPowerUpSelectedEvent (m_chosenPowerUpType, false);
	}

	public override void OnSpinAgainPressed() {
		SuccessfulSpinAgain ();
	}

	/// <summary>
	/// The new pick and zeroed weight come first, then the first cells take the old end icons. The
	/// end cells are rewritten only RESPIN_CHANGE_IMAGE_DELAY seconds into the new spin.
	/// </summary>
	void SuccessfulSpinAgain() {
		base.OnSpinAgainPressed ();
		ShowConfirmOrSpinAgainButtons (show: false);
		ChoosePowerupAtRandom ();
		m_powerupProbabilities [m_chosenPowerup] = 0f;
		SetStartImagesFromLastSpin ();
		PlaySpinningAnim ();
		this.StartCoroutine(DelaySetImageForChosenPowerUp());
	}

	IEnumerator DelaySetImageForChosenPowerUp() {
		yield return new WaitForSeconds (RESPIN_CHANGE_IMAGE_DELAY);
		ApplyImageChangeForChosenPowerUp ();
	}

	public override void OnUsePowerupPressed() {
		base.OnUsePowerupPressed ();
		HandlePowerUpPicked ();
	}
}
