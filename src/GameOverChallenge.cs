/*
 * Popup shown when a challenge is lost, offering quit to the challenge menu, retry or
 * customisation. Each handler runs its sound and navigation inside InterruptBar on the XPBar given
 * to Init, so Init must be called first.
 */
using Core.Audio;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class GameOverChallenge : Core.Utils.PopupBase
{
	private XPBar m_xpBar;

	public void Init(XPBar bar)
	{
		m_xpBar = bar;
	}

	public void OnQuitPressed()
	{
		m_xpBar.InterruptBar(() =>
		{
			MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_BACK);
			MonoSingleton<GameManager>.Instance.ShowChallengeMenu();
		}
		);
	}

	public void OnRetryPressed()
	{
		m_xpBar.InterruptBar(() =>
		{
			MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_START);
			MonoSingleton<GameManager>.Instance.RestartLevel();
		}
		);
	}

	public void OnCustomisePressed()
	{
		m_xpBar.InterruptBar(() =>
		{
			MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT);
			PlinkoScreenManager.PushScreen(PlinkoScreenManager.Screen.CUSTOMIZATION_SCREEN);
		}
		);
	}
}
