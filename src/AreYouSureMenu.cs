/*
 * A confirmation popup. Initialise sets the confirm button's localised label and stores the two
 * callbacks, and each button handler plays a sound and invokes its callback if one is set. A
 * confirm with a callback also resets "ResurrectionNum" to 0 and increments "_EndlessNumber". Once
 * that count is above 3, it also advances the "NewGuidance" stage, raising a power-up selection
 * event for each stage up to 6 and pushing one event when it passes 6.
 */
using System;
using Core.Audio;
using Core.Events;
using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class AreYouSureMenu : PopupBase
{
	[SerializeField] private Text m_cancelText;
	[SerializeField] private Text m_confirmText;

	private Action m_confirmCallback;
	private Action m_cancelCallback;

	public void Initialise(string confirmKey, Action confirmCallback, Action cancelCallback)
	{
		m_confirmText.text = TextManager.Get(confirmKey);
		m_confirmCallback = confirmCallback;
		m_cancelCallback = cancelCallback;
	}

	public void OnCancelPressed()
	{
		AudioManager.Instance.PlayOneShot(AudioClips.MENU_BACK);

		if (m_cancelCallback != null)
		{
			m_cancelCallback();
		}
	}

	public void OnConfirmPressed()
	{
		AudioManager.Instance.PlayOneShot(AudioClips.MENU_SELECT);

		if (m_confirmCallback != null)
		{
			m_confirmCallback();
			PlayerPrefs.SetInt("ResurrectionNum", 0);
			// This is the count before this confirm, 0 when the key is missing. The fifth confirm
			// reads 4, passes the check, and writes 5.
			int levelUnlockCount = PlayerPrefs.GetInt("_EndlessNumber");
			
			if (levelUnlockCount > 3)
			{
				int guidanceStage = PlayerPrefs.GetInt("NewGuidance");

				// Stages 0 to 5 become 1 to 6 and are cast to a power-up type. Stage 6 becomes 7
				// once, and stage 7 or more is written back unchanged.
				if (guidanceStage < 6)
				{
					guidanceStage = guidanceStage + 1;
					
					GameEvents.SendPowerUpSelectedEvent((GameManager.PowerUpType) guidanceStage, true);
				}
				else if (guidanceStage == 6)
				{
					EventPush.PushEvent("all_powerup_unlocked");
					guidanceStage = guidanceStage + 1;
				}

				PlayerPrefs.SetInt("NewGuidance", guidanceStage);
			}

			PlayerPrefs.SetInt("_EndlessNumber", levelUnlockCount + 1);
		}
	}
}
