/*
 * Offers extra XP for watching a rewarded ad. Config decides by chance whether to show the button.
 * A completed ad hides the button, gives the stored XP again and runs the caller's callback.
 */
using System;
using Core.Events;
using Core.Localisation;
using Core.Utils;
using Core.XP;
using Evrario;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class DoubleXPButton : MonoBehaviour
	{
		[SerializeField] private Text m_xpText;

		private int m_xp;
		private Action m_callback;

		public void Config(int xp, Action callback)
		{
			m_xp = xp;
			m_callback = callback;
			m_xpText.text = string.Format(TextManager.Get("DoubleXP.Button"), xp);

			XPManager xpManager = MonoSingleton<XPManager>.Instance;
			float showPercentage = GameSettingsManager.Instance.GetGameSettings().xpSystemSettings.xpDoubleButtonShowPercentage;
			// Shown only if there is XP to give, the player is below the level cap, and a roll
			// passes: with showPercentage 25, about one time in four.
			bool show = xp > 0 && !xpManager.HasUserHitLevelCap() && UnityEngine.Random.Range(0f, 100f) < showPercentage;
			gameObject.SetActive(show);

			if (show)
			{
				// The flag is true only when doubling would cause a level-up that the base amount
				// alone would not.
				XPSystemEvents.SendDoubleXPLevelUp(!xpManager.WillLevelUp(xp) && xpManager.WillLevelUp(xp * 2));
			}
		}

		public void OnPressed()
		{
			// A false result from ShowRewardAd opens the no-connection pop-up. The closed-early
			// callback does nothing, so the button stays up.
			if (!TTAD.instance.ShowRewardAd(GiveDoubleXP, () => { }))
			{
				PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
			}
		}

		private void GiveDoubleXP()
		{
			gameObject.SetActive(false);
			// Adds m_xp once more; this class never gives the base amount itself.
			MonoSingleton<XPManager>.Instance.GiveXP(m_xp);

			if (m_callback != null)
			{
				m_callback();
			}
		}
	}
}
