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
			int levelUnlockCount = PlayerPrefs.GetInt("_EndlessNumber");
			
			if (levelUnlockCount > 3)
			{
				int guideTime = PlayerPrefs.GetInt("NewGuidance");

				if (guideTime < 6)
				{
					guideTime = guideTime + 1;
					
					GameEvents.SendPowerUpSelectedEvent((GameManager.PowerUpType) guideTime, true);
				}
				else if (guideTime == 6)
				{
					EventPush.PushEvent("all_powerup_unlocked");
					guideTime = guideTime + 1;
				}

				PlayerPrefs.SetInt("NewGuidance", guideTime);
			}

			PlayerPrefs.SetInt("_EndlessNumber", (levelUnlockCount = levelUnlockCount + 1));
		}
	}
}
