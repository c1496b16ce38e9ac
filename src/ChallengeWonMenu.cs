/*
 * Popup shown after a challenge is won. Start awards the challenge XP, saves completion, blocks
 * cannon input, removes the next-level button when all levels are complete and gives the same XP
 * amount to the double-XP button. Each button handler runs its sound and navigation inside
 * InterruptBar on the XPBar passed to Init, so Init must be called before any button is pressed.
 */
using Core.Audio;
using Core.Utils;
using Core.XP;
using UnityEngine;
using UnityEngine.UI;
using Core.Localisation;

public class ChallengeWonMenu : PopupBase
{
	[SerializeField] private Button m_nextLevelButton;
	[SerializeField] private Button m_customiseButton;
	[SerializeField] private Button m_homeButton;
	[SerializeField] private UI.DoubleXPButton m_doubleXPButton;
	[SerializeField]
	private GameObject m_crossPromoAmbientContainer;
	[SerializeField]
	private GameObject m_crossPromoAmbientModel;
    
    public const string CROSS_PROMOLOCATION = "challenge_won";

	private int levelToLoad;
	int m_xpToGive;

	private XPBar m_xpBar;

	public void Init(XPBar bar)
	{
		m_xpBar = bar;
	}
    
    protected override void Start()
    {
        m_xpToGive = MonoSingleton<LevelManager>.Instance.AwardChallengeXP();
        // Passes the index after the current one, so winning index 2 passes 3.
        int nextLevelNumber = MonoSingleton<LevelManager>.Instance.GetCurrentLevel() + 1;
        MonoSingleton<SaveHelpers>.Instance.ChallengeCompleted(nextLevelNumber);
        MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);
        if(MonoSingleton<LevelManager>.Instance.AllLevelsComplete())
        {
            Destroy(m_nextLevelButton.gameObject);
        }
        // Uses the same amount that is granted just below, so the button works from the base
        // award.
        m_doubleXPButton.Config(m_xpToGive, AwardDoubleXp);
        
        MonoSingleton<XPManager>.Instance.GiveXP(m_xpToGive);

    }

	private void AwardDoubleXp()
	{
	}

	public void OnChallengeMenuButtonPressed()
	{
		// The lambda runs through InterruptBar rather than straight away, so the navigation waits
		// on the XP bar.
		m_xpBar.InterruptBar(() => 
		{
			MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_BACK);
			MonoSingleton<GameManager>.Instance.ShowChallengeMenu();
		}
		);
	}

	public void OnNextLevelPressed()
	{
		m_xpBar.InterruptBar(() =>
		{
			MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_START);
			// Reads the current index again when the button is pressed. From index 2, this loads
			// levels[3] and saves 3 as the last viewed unlock.
			int levelIndex = MonoSingleton<LevelManager>.Instance.GetCurrentLevel() + 1;
			MonoSingleton<LevelManager>.Instance.SetCurrentLevel(levelIndex);
			MonoSingleton<GameManager>.Instance.LoadChallengeLevel(MonoSingleton<LevelManager>.Instance.GetLevels()[levelIndex]);
			MonoSingleton<SaveHelpers>.Instance.SetLastViewedLevelUnlock(levelIndex);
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
