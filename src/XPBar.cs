/*
 * Runs an XP progress bar that fills step by step from m_barValue toward m_target whenever
 * XPSystemEvents reports new XP. The fill is drawn by scrubbing one Animator state to a normalized
 * time instead of playing it. On level-up a coroutine pushes a reward screen, rolls the overflow
 * XP into the next level, and freezes the fill until ReturnToScreen resumes it and runs any
 * deferred interrupt callback. Event handlers are added in Start and removed in OnDestroy. The
 * class also shows a treasure-box counter read from PlayerPrefs and wobbles that box sideways
 * while the count is positive.
 */
using UnityEngine;
using Core;
using UnityEngine.UI;
using Core.XP;
using Core.Utils;
using UI;
using Core.Events;
using System;
using Core.Localisation;
using Evrario;
using LanneVik;
using Core.Audio;
using System.Collections;


public class XPBar : UI.Screen
{
    /// <summary>
    /// Seconds between a level-up, or a treasure-box click, and the reward screen being pushed.
    /// </summary>
    private const float REWARD_SCREEN_DELAY = 0.5f;

    private const string ANIM_XPBAR0TO100PERCENT = "XPBar0to100Percent";
    private const string ANIM_DEFAULTSTATE = "DefaultState";
    private const string ANIM_XPBARNOTGLOW = "XPBarNotGlow";
    private const string ANIM_XPBARGLOW = "XPBarGlow";
    private const string ANIM_DEFAULT = "Default";
    private const string ANIM_XPTOOLTIPHIDE = "XPToolTipHide";
    private const string ANIM_XPTOOLTIPREVEAL = "XPToolTipReveal";

    [SerializeField]
    protected UIAnimator m_toolTipAnim;
    [SerializeField]
    protected Text m_XPText;
    [SerializeField]
    protected Text m_xpBarText;
    [SerializeField]
    private Text m_levelText;
    [SerializeField]
    protected Animator m_barAnim;
    [SerializeField]
    protected Animator m_flashingBarAnim;
    [SerializeField]
    private UI.Screen m_rewardScreen;
    [SerializeField]
    private ParticleSystem m_rewardBalls;
    [SerializeField]
    private AudioSource m_audioSource;

    private int m_barMax;
    private float m_barValue;
    /// <summary>
    /// Unclamped accumulator for the fill. m_barValue is the copy clamped to 0..m_barMax, so
    /// overshoot past the level maximum is kept only here and in m_target.
    /// </summary>
    private float m_floatTempBarValue;
    private bool m_isAllowedToLerp = true;
    private float m_numPerFrame;
    private float m_target;
    private float m_maxTime = 3f;
    private bool m_popBackAfterDismiss;
    private bool m_hasLeveledUp;
    /// <summary>
    /// Full SFX volume, taken from the AudioSource in SetValues. UpdateLoopingSFXVolume restores
    /// this value after muting.
    /// </summary>
    private float m_xpBarSFXVolume = 1f;
    private bool m_MainSceneToRewardUI;
	public RectTransform m_TreasureBox;
	float m_TreasureBoxStartX;
	bool m_TreasureBoxMovingRight=true;
	float m_TreasureBoxWobbleX;
	Image m_treasureBoxCountImage;
	Text m_treasureBoxCountText;

    /// <summary>
    /// Callback held back by InterruptBar until the reward screen is dismissed in ReturnToScreen.
    /// While it is set, further interrupts are ignored.
    /// </summary>
    private Action m_barInterruptCallback;

	int m_treasureBoxCount;

    protected override void Awake()
    {
        base.Awake();
        SetValues();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public void SetValues()
    {
        // Speed 0 stops the Animator from advancing by itself, so the bar only moves when Play is
        // called with an explicit normalized time.
        m_barAnim.speed = 0f;

        int currentXP = XPManager.Instance.GetXP();
        m_barAnim.gameObject.SetActive(currentXP != 0);

        SetText(currentXP);
        SetInitBar();

        m_barMax = XPManager.Instance.GetNextLevelXPForLevel ();
        // XP already at or above the next level's requirement restarts the fill from 0, because
        // that XP belongs to a pending level-up.
        if (currentXP >= m_barMax) {
            m_barValue = 0;
        } else {
            m_barValue = XPManager.Instance.GetXP ();
        }
        m_floatTempBarValue = m_barValue;

        if (m_audioSource != null)
        {
            m_xpBarSFXVolume = m_audioSource.volume;
        }

        if (m_rewardBalls != null)
        {
            m_rewardBalls.Stop();
        }
    }

    protected override void Start()
    {
        base.Start();

        XPSystemEvents.XPUpdated += HandleXPUpdated;
        XPSystemEvents.LevelUp += LevelUpEvent;
        XPSystemEvents.DoubleXPLevelUp += SetBarFlash;
        UIEvents.XPRewardClosed += XPRewardScreenClosed;

        XPManager.Instance.CheckLevelUpSinceReturning();
		m_TreasureBoxStartX = m_TreasureBox.offsetMin.x;

		// Expects a child named "Image" holding a child "Text". Find returns null if either is
		// missing, and the following calls would then fail.
		m_treasureBoxCountImage = m_TreasureBox.transform.Find("Image").GetComponent<Image>();
		m_treasureBoxCountText = m_TreasureBox.transform.Find("Image").Find("Text").GetComponent<Text>();
		m_treasureBoxCountImage.gameObject.SetActive (false);
    }
	void FixedUpdate()
	{
		if (GameManager.Instance.m_GoToChallengeMenu) {
			return;
		}
		if (GameManager.Instance.m_GoToCustomise) {
			return;
		}
		// Polls the saved treasure-box count on every physics step. OpenRewardBar and
		// UpdateTreasureBox read this cached value.
		m_treasureBoxCount = PlayerPrefs.GetInt("TreasureBox");
		if (m_treasureBoxCount > 0) {
			m_treasureBoxCountImage.gameObject.SetActive(true);
			m_treasureBoxCountText.text=m_treasureBoxCount.ToString();
		} else {
			m_treasureBoxCountImage.gameObject.SetActive (false);
		}
	}

    private void XPRewardScreenClosed() {
        SetBarFlash(false);
        // Clears the shown progress after the reward screen closes, and lets lerping resume.
        m_barValue = 0;
        SetText(m_barValue);
        m_isAllowedToLerp = true;
        SetInitBar();
    }

    protected virtual void SetText(float textValue)
    {
        int nextLevelXP = XPManager.Instance.GetNextLevelXPForLevel();

        // The value is truncated for display: 99.8 with a next level of 100 shows "99/100".
        m_XPText.text = ((int)textValue).ToString() + "/" + nextLevelXP;
    }

    public void SetInitBar()
    {
        if (m_levelText != null)
        {
            int level = XPManager.Instance.GetLevel();
            m_levelText.text = (level).ToString();
        }

        int nextLevelXP = XPManager.Instance.GetNextLevelXPForLevel();
        // Current XP as a fraction of the next level gives the normalized time. For example, 30 of
        // 120 XP plays the fill clip at 0.25.
        float percentageBarValue = (float)XPManager.Instance.GetXP() / (float)nextLevelXP;

        m_barAnim.Play(ANIM_XPBAR0TO100PERCENT, 0, percentageBarValue);
    }

    public void SetBarFlash(bool flash) {
        if (m_flashingBarAnim != null) {
            if (flash == false) {
                m_flashingBarAnim.Play(ANIM_XPBARNOTGLOW);
            }
            else {
                m_flashingBarAnim.Play(ANIM_XPBARGLOW);
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        XPSystemEvents.XPUpdated -= HandleXPUpdated;
        XPSystemEvents.LevelUp -= LevelUpEvent;
        XPSystemEvents.DoubleXPLevelUp -= SetBarFlash;
        UIEvents.XPRewardClosed -= XPRewardScreenClosed;
    }

    protected virtual void HandleXPUpdated(int xp)
    {
        GameSettings gameSettings = GameSettingsManager.Instance.GetGameSettings();
        GameSettings.XPSystemSettings xpSystemSettings = gameSettings.xpSystemSettings;

        m_barAnim.gameObject.SetActive(true);
        m_target = xp;

        // Example: new xp 150, bar at 100 and 2 per frame with a fixed step of 0.02 s gives
        // (50/2)*0.02 = 0.5 s. With a max wait of 0.25 s the step is scaled by 2 to 4 per frame,
        // so the fill ends sooner.
        float amountOfXPToGive = m_target - m_barValue;
        m_numPerFrame = xpSystemSettings.xpBarValueToGivePerFrame;
        float timeToGiveXP = (amountOfXPToGive / m_numPerFrame) * Time.fixedDeltaTime;

        m_maxTime = xpSystemSettings.xpBarMaxWaitTime;

        if (timeToGiveXP > m_maxTime)
        {
            m_numPerFrame *= timeToGiveXP / m_maxTime;
        }

        // Resyncs the accumulator with the clamped value before a new fill starts.
        m_floatTempBarValue = m_barValue;

        if (m_rewardBalls != null)
        {
            // Particles and the looping sound start only when no burst is already playing, so the
            // duration comes from the first update of a run.
            if (!m_rewardBalls.isPlaying)
            {
                var main = m_rewardBalls.main;
                main.duration = timeToGiveXP;
                m_rewardBalls.Play();
                m_rewardBalls.gameObject.SetActive(true);
                PlayLoopingXPSound();
            }
        }
    }

    private void PlayLoopingXPSound()
    {
        if (m_audioSource != null)
        {
            m_audioSource.Play();
        }
    }

    private void StopLoopingXPSound()
    {
        if (m_audioSource != null)
        {
            m_audioSource.Stop();
        }
    }

    private IEnumerator ShowRewardScreenAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        UI.Screen rewardScreenUI = ScreenManager.Instance.PushScreen(m_rewardScreen, false);
        XPRewardScreen rewardScreen = rewardScreenUI.gameObject.GetComponent<XPRewardScreen>();
        rewardScreen.Config(ReturnToScreen, null);

        m_isAllowedToLerp = false;

        m_floatTempBarValue = 0f;
        // Rolls overflow into the next level. A target of 120 against a bar max of 100 leaves 20,
        // which is passed to LeftOverXP. A target of 80 goes negative and is set to 0.
        m_target -= m_barMax;

        if (m_target < 0)
        {
            m_target = 0f;
        }
        else
        {
            XPManager.Instance.LeftOverXP((int)m_target);
        }

        // The bar max is re-read after the overflow step, so that later clamping and percentages
        // use the next level's requirement.
        m_barMax = XPManager.Instance.GetNextLevelXPForLevel();
        SetText(m_barValue);
        SetInitBar();
        m_barValue = 0;
    }

    public bool GetHasLeveledUp()
    {
        return m_hasLeveledUp;
    }

    protected virtual void LevelUpEvent()
    {
		// Marks the reward as coming from a level-up. OpenRewardBar sets the opposite flags, and
		// ReturnToScreen uses m_MainSceneToRewardUI to decide whether to refresh.
		GameManager.Instance.m_LevelGetBox=true;
		m_MainSceneToRewardUI = false;
        m_hasLeveledUp = true;

        // No coroutine starts while the object is inactive. m_hasLeveledUp stays true in that
        // case, which keeps Update from lerping.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(ShowRewardScreenAfterDelay(REWARD_SCREEN_DELAY));
        }
    }

	public void OpenRewardBar()
	{
		if (GameManager.Instance.m_GoToChallengeMenu) {
			return;
		}
		if (GameManager.Instance.m_GoToCustomise) {
			return;
		}
		// Uses the count cached by FixedUpdate, so a click does nothing until a physics step has
		// seen a positive PlayerPrefs value.
		if (m_treasureBoxCount > 0) {

			EventPush.PushEvent ("loot_box_click");
			GameManager.Instance.m_LevelGetBox = false;
			m_MainSceneToRewardUI = true;
			m_hasLeveledUp = true;

			if (gameObject.activeInHierarchy) {
				StartCoroutine (ShowRewardScreenAfterDelay (REWARD_SCREEN_DELAY));
			}
		}
	}

    public void InterruptBar(Action callBack, bool popBackAfterDismiss = true)
    {
        // A pending callback or a level-up in progress makes further interrupts return without
        // doing anything.
        if (m_barInterruptCallback != null || m_hasLeveledUp)
        {
            return;
        }

        SetBarFlash(false);
        m_isAllowedToLerp = false;
        m_popBackAfterDismiss = popBackAfterDismiss;

        // If reaching the target would level up, the callback is kept and later run by
        // ReturnToScreen. Otherwise it runs at once.
        if (XPManager.Instance.CheckLevelUp((int)m_target))
        {
            m_barInterruptCallback = callBack;
        }
        else
        {
            if (callBack != null)
            {
                callBack();
            }
        }

        // Jumps the displayed bar to the target, clamped to the level max, without updating
        // m_barValue. The next Update step continues from this accumulator.
        m_floatTempBarValue = Mathf.Clamp(m_target, 0, m_barMax);
        HandleXPBarAnimInterrupt();

        m_isAllowedToLerp = true;
    }

    public void ReturnToScreen()
    {
        m_hasLeveledUp = false;

        if (XPManager.Instance.HasUserHitLevelCap())
        {
            XPManager.Instance.SetXPToLevelCap();
            SetText(XPManager.Instance.GetXP());
            SetInitBar();
        }

        if (m_target > m_barValue)
        {
            m_isAllowedToLerp = true;
            PlayLoopingXPSound();
        }
        else if (m_rewardBalls != null)
        {
            m_rewardBalls.Stop();
            m_rewardBalls.gameObject.SetActive(false);
        }

        // The reward screen is popped before the callback runs. It is left on the stack only when
        // a callback exists and popBackAfterDismiss was false.
        if (m_popBackAfterDismiss || (m_barInterruptCallback == null))
        {
            ScreenManager.Instance.PopScreen();
        }

        if (m_barInterruptCallback != null)
        {
            m_barInterruptCallback();
            m_barInterruptCallback = null;
        }
		// After a treasure-box reward, the bar is rebuilt from XPManager and reactivated.
		if (m_MainSceneToRewardUI) {
			SetValues();
			this.gameObject.SetActive (true);
		}
    }

    protected override void Update()
    {
        base.Update();

        if (m_target > m_barValue)
        {
            if (m_isAllowedToLerp && (!m_hasLeveledUp))
            {
                // Each frame adds m_numPerFrame, so the per-frame step, not elapsed time, sets the
                // speed. The clamp keeps the shown value within the current level.
                m_floatTempBarValue += m_numPerFrame;
                m_barValue = m_floatTempBarValue;
                m_barValue = Mathf.Clamp(m_barValue, 0, m_barMax);

                HandleUpdateXP();
                // Once LevelUpEvent sets m_hasLeveledUp, this branch stops advancing until
                // ReturnToScreen clears the flag.
                XPManager.Instance.CheckLevelUp((int)m_barValue);
            }
        }
        else
        {
            StopLoopingXPSound();
        }

        UpdateLoopingSFXVolume();
		UpdateTreasureBox ();
    }

	void UpdateTreasureBox()
	{
		if (GameManager.Instance.m_GoToChallengeMenu) {
			return;
		}
		if (GameManager.Instance.m_GoToCustomise) {
			return;
		}

		if (m_treasureBoxCount > 0) {
			// The offset climbs 40 units per second to +4, then falls to -4 and turns back.
			// Starting from 0, one full swing back to +4 takes 0.4 s.
			if (m_TreasureBoxWobbleX < 4&&m_TreasureBoxMovingRight) {
				m_TreasureBoxWobbleX += Time.deltaTime *40;
			} else {
				m_TreasureBoxMovingRight = false;
				m_TreasureBoxWobbleX -= Time.deltaTime *40;
				if (m_TreasureBoxWobbleX < -4) {
					m_TreasureBoxMovingRight=!m_TreasureBoxMovingRight;
				}
			}
			m_TreasureBox.offsetMin = new Vector2 (m_TreasureBoxStartX+m_TreasureBoxWobbleX, m_TreasureBox.offsetMin.y);
		}
	}
	
    private void UpdateLoopingSFXVolume()
    {
        if (m_audioSource != null)
        {
            // The loop is muted while audio or SFX is disabled or the game is paused with
            // timeScale 0, and restored otherwise.
            if (!AudioManager.Instance.AudioEnabled || !AudioManager.Instance.SFXEnabled || Time.timeScale == 0f)
            {
                m_audioSource.volume = 0f;
            }
            else
            {
                m_audioSource.volume = m_xpBarSFXVolume;
            }
        }
    }

    private void HandleXPBarAnimInterrupt()
    {
        float percentageBarValue = m_target / m_barMax;
        
        m_barAnim.Play(ANIM_XPBAR0TO100PERCENT, 0, percentageBarValue);
        SetText(m_target);
    }

    private void HandleUpdateXP()
    {
        float percentageBarValue = m_barValue / m_barMax;

        m_barAnim.Play(ANIM_XPBAR0TO100PERCENT, 0, percentageBarValue);
        SetText(m_barValue);
    }

    private void UpdateToolTip()
    {
        // Remaining XP shown in the tooltip, with the bar value truncated. A bar max of 100 and a
        // value of 63.7 gives 37.
        int amount = m_barMax - (int)m_barValue;
        m_xpBarText.text = string.Format(TextManager.Get("XPBar.ToolTipText"), amount.ToString());
    }

    public void ShowToolTip(float duration)
    {
        UpdateToolTip();
        m_toolTipAnim.PlayAnimation(ANIM_XPTOOLTIPREVEAL);
        StartCoroutine(HideToolTip(duration));
    }

    public void ShowToolTip()
    {
        UpdateToolTip();
        m_toolTipAnim.PlayAnimation(ANIM_XPTOOLTIPREVEAL);
    }

    private IEnumerator HideToolTip(float duration)
    {
        yield return new WaitForSeconds(duration);
        m_toolTipAnim.PlayAnimation(ANIM_XPTOOLTIPHIDE);
    }

    public float GetRemaining()
    {
        // Positive while a fill is still pending. It is 0 or negative once the bar has caught up
        // with the target.
        return (m_target - m_barValue);
    }
}
