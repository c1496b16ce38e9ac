/*
 * End-of-run pop-up: shows the round reached, the best round and the XP earned, and awards that
 * XP. Both buttons pass their action to the XP bar's InterruptBar, which is handed the restart or
 * home call as a callback.
 */
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using Core.XP;
using UnityEngine;
using UnityEngine.UI;

public class LevelFinished : PopupBase
{
	[SerializeField] private Text m_roundText;
	[SerializeField] private Text m_bestText;
	[SerializeField] private Text m_xpText;

	private XPBar m_xpBar;

	public void Initialise(int round, int previousBest, XPBar bar)
	{
		m_xpBar = bar;
		m_roundText.text = string.Format(TextManager.Get("LevelFinished.Round"), round);
		// The best includes this run: round 12 against a previous best of 9 shows 12.
		m_bestText.text = string.Format(TextManager.Get("LevelFinished.Best"), Mathf.Max(round, previousBest));

		int xp = MonoSingleton<LevelManager>.Instance.AwardEndlessXP(round);
		m_xpText.text = string.Format(TextManager.Get("LevelFinished.XP"), xp);
		// Zero XP is shown but not passed to XPManager.
		if (xp > 0)
		{
			MonoSingleton<XPManager>.Instance.GiveXP(xp);
		}
	}

	public void OnRestartPressed()
	{
		m_xpBar.InterruptBar(() =>
		{
			MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_START);
			MonoSingleton<GameManager>.Instance.RestartLevel();
		}
		);
	}

	public void OnHomePressed()
	{
		m_xpBar.InterruptBar(() =>
		{
			MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_BACK);
			MonoSingleton<GameManager>.Instance.PopBackToMainMenu();
		}
		);
	}
}
