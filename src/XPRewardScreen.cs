/*
 * Runs the level-up reward box: Config picks or receives an item, fills in its picture, name and
 * rarity text, and plays the reveal. While m_isUnlockAnimPlaying is set, every press handler does
 * nothing; animation end callbacks clear it. Tapping the box shows a rewarded ad, and either ad
 * callback opens the box and lays out the buttons through InitButtons. OnRerollPressed can swap
 * the item once. Close and equip both add the item to the inventory and play the exit animation,
 * whose end runs CloseCallback; Hide does that closing work at once and then follows GameManager
 * routing flags.
 */
using Core;
using Core.Audio;
using Core.Localisation;
using Core.Notifications;
using Core.Utils;
using UI;
using Evrario.Market;
using UnityEngine;
using UnityEngine.UI;
using LanneVik;
using System;
using Core.XP;

public class XPRewardScreen : UI.Screen
{
    private const string INVENTORY = "inventory";

    private const string REWARD_REROLL = "RewardReroll";
    private const string REWARD_SCREEN_EQUIP_REWARD_AD = "customise_screen_equip_reward_ad";

    private const string ANIM_XPREWARDSEQUENCEREVEAL = "XPRewardSequenceReveal";
    private const string ANIM_XPBOXATTRACTLOOP = "XPBoxAttractLoop";
    private const string ANIM_REWARDOPEN = "RewardOpen";
    private const string ANIM_XPREWARDSEQUENCEEXIT = "XPRewardSequenceExit";
    private const string ANIM_REWARDOPENEDLOOP = "RewardOpenedLoop";
    private const string ANIM_DEFAULT = "Default";

    private const string AUDIO_REROLL_PRESSED = "AUDIO_XP_REROLL";
    private const string AUDIO_EQUIP_PRESSED = "AUDIO_XP_CUSTOMIZE_ITEM_EQUIPPED";
    private const string AUDIO_BACK = "AUDIO_XP_AUDIO_BACK";
    private const string AUDIO_SELECT = "AUDIO_SFX_CONFIRM";
    private const string AUDIO_NO_THANKS = "AUDIO_NO_THANKS";

    private const string GIFT_BOX_FALLS = "GIFT_BOX_FALLS";
    private const string GIFT_BOX_SQUEEZE = "GIFT_BOX_SQUEEZE";
    private const string GIFT_BOX_OPEN = "GIFT_BOX_OPEN";

    private const float DELAY_AFTER_REROLL_BUTTON_PRESSED = 0.5f;

    [SerializeField] private Text m_cupName;
    [SerializeField] private Image m_cupImage;
    [SerializeField] private Text m_chanceText;

    [SerializeField] private GameObject m_rerollButton;
    [SerializeField] private GameObject m_laterButton;
    [SerializeField] private GameObject m_noThanksButton;
    [SerializeField] private GameObject m_equipButton;
    [SerializeField] private GameObject m_buttonsGroup;

    /// <summary>
    /// May be null. CloseCallback and Hide both check it before calling.
    /// </summary>
    private System.Action m_closeCallback;
    private string m_oldClientIDOfReward = string.Empty;
    private InventoryItem m_item;
    private InventoryItemAccessor m_itemInfo;
    /// <summary>
    /// Set once in OnRerollPressed and never reset, so each screen instance allows only one reroll.
    /// </summary>
    private bool m_rerolled;
    private bool m_didEquip;
    /// <summary>
    /// Every press handler returns early while this is true. It is cleared by IntroAnimFinished and
    /// RewardOpenLoop, and by ShowRerollAd without waiting.
    /// </summary>
    private bool m_isUnlockAnimPlaying;
    /// <summary>
    /// Stops the open sequence from running twice. A reroll clears it so the new item's box can be
    /// opened.
    /// </summary>
    private bool m_hasOpened;
    private bool m_wasEquipLaterShown;
    private bool m_watchVideoToEquip;
    private bool m_shouldEquipBeFree;
    private bool m_shouldShowReollButton;
    /// <summary>
    /// OnUnlockItemPressed shows an ad only while this is true. It is cleared when an ad is
    /// requested and set again only by close or equip.
    /// </summary>
    private bool m_LookAd = true;
    /// <summary>
    /// Looked up by name in Config. Deactivated once either ad callback runs.
    /// </summary>
    private GameObject HideButton;
    protected override void Start()
    {
        base.Start();
    }
    /// <summary>
    /// 打开奖励
    /// </summary>
    public void Config(System.Action closeScreenCallBack, InventoryItem itemToGivePlayer = null, bool shouldEquipBeFree = false, bool showRerollButton = true)
    {
        // The screen needs a child named "Hide"; otherwise Find returns null and reading
        // gameObject throws.
        HideButton = transform.Find("Hide").gameObject;
        HideButton.SetActive(true);
        GameSettings gameSettings = MonoSingleton<Evrario.GameSettingsManager>.Instance.GetGameSettings();
        GameSettings.XPSystemSettings xpSystemSettings = gameSettings.xpSystemSettings;

        m_watchVideoToEquip = xpSystemSettings.watchVideoToEquip;

        m_shouldEquipBeFree = shouldEquipBeFree;

        m_closeCallback = closeScreenCallBack;

        m_shouldShowReollButton = showRerollButton;

        MonoSingleton<AudioManager>.Instance.PlayOneShot(GIFT_BOX_FALLS, AudioChannels.CHANNEL_SFX, 1);

        UIEvents.SendXPRewardOpened();

        // With no item passed in, one is generated, and the empty string means no client ID is
        // avoided.
        if (itemToGivePlayer == null)
        {

            //item not given so generate item
            m_item = MonoSingleton<XPManager>.Instance.CalculateItemToUnlock(string.Empty);

        }
        else
        {
            m_item = itemToGivePlayer;
        }

        // If no item comes back, nothing is left to give: the screen closes on the next frame as after
        // a close press, adding nothing.
        if (m_item != null)
        {
            m_itemInfo = MonoSingleton<InventoryItemThemeManager>.Instance.GetItemInformation( m_item);

            ConfigPopUp(shouldEquipBeFree);
        }
        else
        {
            Invoke(CloseCallback, 0f);
        }


        // The flag is raised right after the reveal starts, so taps during the reveal are ignored
        // until IntroAnimFinished clears it.
        m_uiAnimator.PlayAnimation(ANIM_XPREWARDSEQUENCEREVEAL, IntroAnimFinished);
        m_isUnlockAnimPlaying = true;

        m_rerollButton.SetActive(false);
    }

    private void TryShowLaterButton()
    {
        GameSettings gameSettings = MonoSingleton<Evrario.GameSettingsManager>.Instance.GetGameSettings();
        GameSettings.XPSystemSettings xpSystemSettings = gameSettings.xpSystemSettings;
        // The later button appears only when level minus one exceeds the setting. For example,
        // with delayLaterButtonForXLevels 3, level 5 gives 4 > 3 and shows it, while level 4 gives
        // 3 and hides it.
        int level = MonoSingleton<XPManager>.Instance.GetLevel() - 1;

        if (level > xpSystemSettings.delayLaterButtonForXLevels)
        {
            SetLaterButtonActive(true);
            m_wasEquipLaterShown = true;
        }
        else
        {
            SetLaterButtonActive(false);
            m_wasEquipLaterShown = false;
        }
    }
    /// <summary>
    /// The null check lets a prefab leave the later button unassigned.
    /// </summary>
    private void SetLaterButtonActive(bool active)
    {
        if (m_laterButton != null)
        {
            m_laterButton.SetActive(active);
        }
    }
    /// <summary>
    /// 设置详细信息
    /// </summary>
    private void ConfigPopUp(bool shouldEquipBeFree)
    {
        m_cupImage.sprite = m_itemInfo.displayImage;

        m_cupName.text = TextManager.Get(m_itemInfo.localisationKey);

        ItemRarity rarity = MonoSingleton<Evrario.Market.InventoryItemManager>.Instance.GetInventoryItemRarietyWithClientID(m_itemInfo.clientID);
        // The localised template receives the rarity name as argument 0 and the category name as
        // argument 1. For example, a template "{0} {1}" with Rare and Hat gives "Rare Hat".
        string chanceText = string.Format(TextManager.Get("XPRewardScreen.RarityItem"), TextManager.Get(rarity.name), TextManager.Get(m_itemInfo.categoryLocalisationKey));

        m_chanceText.text = chanceText;
    }

    public void OnRerollPressed()
    {
        // The connection is checked first, so an offline press plays no sound and leaves the
        // reroll state untouched.
        var internet = Application.internetReachability != NetworkReachability.NotReachable;
        if (!internet)
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
            return;
        }

        if (!m_rerolled && !m_isUnlockAnimPlaying)
        {

            MonoSingleton<AudioManager>.Instance.PlayOneShot(AUDIO_REROLL_PRESSED, AudioChannels.CHANNEL_SFX, 1);
            m_rerolled = true;
            // Clearing m_hasOpened lets the reveal and open sequence run again for the replacement
            // item.
            m_hasOpened = false;
            // The new item is computed only after the delay, so the reroll sound plays before the
            // screen changes.
            Invoke(ShowRerollAd, DELAY_AFTER_REROLL_BUTTON_PRESSED);
        }
    }
    private void ShowRerollAd()
    {
        m_oldClientIDOfReward = m_item.clientID;
        string idToAvoid = m_item.clientID;
        // The current client ID goes in as the ID to avoid, and the true flag is passed alongside
        // it.
        m_item = MonoSingleton<XPManager>.Instance.CalculateItemToUnlock(idToAvoid, true);
        m_itemInfo = MonoSingleton<InventoryItemThemeManager>.Instance.GetItemInformation(m_item);

        ConfigPopUp(true);
        // The flag is cleared before the reveal plays, and the reveal gets no completion callback.
        // The new box can therefore be tapped at once, and the attract loop does not start.
        m_isUnlockAnimPlaying = false;

        m_uiAnimator.PlayAnimation(ANIM_XPREWARDSEQUENCEREVEAL);

        m_rerollButton.SetActive(false);
    }
    private bool TryShowReRoll()
    {
        // Config's showRerollButton argument can turn rerolling off entirely.
        if (!m_shouldShowReollButton)
        {
            m_rerollButton.SetActive(false);
            return false;
        }

        int itemsLeftToUnlock = MonoSingleton<XPManager>.Instance.NumberOfItemsLeftToUnlock();
        // All three must hold. For example, with one item left to unlock, or after a reroll, or
        // offline, the button is hidden.
        bool conditionsMet = itemsLeftToUnlock > 1 && !m_rerolled && Application.internetReachability != NetworkReachability.NotReachable;
        if (conditionsMet)
        {
            m_rerollButton.SetActive(true);
            return false;
        }

        m_rerollButton.SetActive(false);
        return false;
    }
    private void InitButtons()
    {
        GameSettings gameSettings = MonoSingleton<Evrario.GameSettingsManager>.Instance.GetGameSettings();
        GameSettings.XPSystemSettings xpSystemSettings = gameSettings.xpSystemSettings;

        // The one-screen layout is used unless the two-stage setting is on and TryShowReRoll
        // returns true.
        if (xpSystemSettings.twoStageUnlockReroll)
        {
            if (TryShowReRoll())
            {
                SetButtonsToTwoScreenFlow();
            }
            else
            {
                //No Readd since no ad
                SetButtonsToOneScreenFlow();
            }
        }
        else
        {
            SetButtonsToOneScreenFlow();
        }
    }
    /// <summary>
    /// Hides No Thanks, shows equip, and re-evaluates the later and reroll buttons. Null checks
    /// allow these objects to be unassigned.
    /// </summary>
    private void SetButtonsToOneScreenFlow()
    {
        if (m_noThanksButton != null)
        {
            m_noThanksButton.SetActive(false);
        }

        TryShowLaterButton();

        if (m_equipButton != null)
        {
            m_equipButton.SetActive(true);
        }

        TryShowReRoll();

        if (m_buttonsGroup != null)
        {
            m_buttonsGroup.SetActive(true);
        }
    }
    /// <summary>
    /// Leaves only No Thanks visible. OnNoThanksPressed later swaps in equip and, if the level
    /// allows, the later button.
    /// </summary>
    private void SetButtonsToTwoScreenFlow()
    {
        m_noThanksButton.SetActive(true);

        m_equipButton.SetActive(false);
        m_laterButton.SetActive(false);

    }
    public void OnUnlockItemPressed()
    {
        // Records whether this press muted the audio, so the ad callbacks restore only what it
        // turned off.
        bool audioWasEnabled = false;

        if (m_LookAd)
        {
            if (MonoSingleton<AudioManager>.Instance.AudioEnabled)
            {
                MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_TOGGLE_OFF);
                MonoSingleton<AudioManager>.Instance.SetAudioEnable(false, true, true);
                audioWasEnabled = true;
            }

            // Cleared before the ad is requested, so further taps are ignored until close or equip
            // sets it again.
            m_LookAd = false;
            // Both callbacks do the same steps: restore muted audio, hide the Hide object, open
            // the box if it is not opened or animating, then push the open event.
            if (!TTAD.instance.ShowRewardAd(
                () =>
                {
                    if (audioWasEnabled)
                    {
                        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_TOGGLE_ON);
                        MonoSingleton<AudioManager>.Instance.SetAudioEnable(true, true, true);
                        audioWasEnabled = false;
                    }
                    HideButton.SetActive(false);
                    // The guard keeps a late or repeated callback from replaying the open
                    // animation or rebuilding the buttons.
                    if (!m_isUnlockAnimPlaying && !m_hasOpened)
                    {
                        MonoSingleton<AudioManager>.Instance.PlayOneShot(GIFT_BOX_SQUEEZE, AudioChannels.CHANNEL_SFX, 1);
                        m_hasOpened = true;
                        m_isUnlockAnimPlaying = true;
                        m_uiAnimator.PlayAnimation(ANIM_REWARDOPEN, RewardOpenLoop);
                        InitButtons();
                    }
                    EventPush.PushEvent("loot_box_open");
                },
                () =>
                {
                    if (audioWasEnabled)
                    {
                        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_TOGGLE_ON);
                        MonoSingleton<AudioManager>.Instance.SetAudioEnable(true, true, true);
                        audioWasEnabled = false;
                    }
                    HideButton.SetActive(false);
                    if (!m_isUnlockAnimPlaying && !m_hasOpened)
                    {
                        MonoSingleton<AudioManager>.Instance.PlayOneShot(GIFT_BOX_SQUEEZE, AudioChannels.CHANNEL_SFX, 1);
                        m_hasOpened = true;
                        m_isUnlockAnimPlaying = true;
                        m_uiAnimator.PlayAnimation(ANIM_REWARDOPEN, RewardOpenLoop);
                        InitButtons();
                    }
                    EventPush.PushEvent("loot_box_open");
                }))
            {
                // When ShowRewardAd returns false, the sound muted for the ad comes back, cannon
                // interaction is turned off, the screen closes through Hide, and the no-network FTUE
                // is created.
                if (audioWasEnabled)
                {
                    MonoSingleton<AudioManager>.Instance.SetAudioEnable(true, true, true);
                }
                MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);
                Hide();
                MonoSingleton<FTUEManager>.Instance.CreateNoNetworkFTUE(-1);
            }
        }
    }
    public void OnNoThanksPressed()
    {

        // Switches from the two-stage layout to the final equip layout and hides the reroll
        // button.
        if (!m_isUnlockAnimPlaying)
        {

            MonoSingleton<AudioManager>.Instance.PlayOneShot(AUDIO_NO_THANKS, AudioChannels.CHANNEL_SFX, 1);
            m_rerollButton.SetActive(false);
            m_noThanksButton.SetActive(false);
            TryShowLaterButton();
            m_equipButton.SetActive(true);
            m_buttonsGroup.SetActive(true);
        }
    }
    /// <summary>
    /// 不要奖励
    /// </summary>
    public void OnClosePressed()
    {
        // Even on close, one of the item is added to the inventory and a local notification is
        // sent; only equipping is skipped. Raising the flag with nothing to clear it blocks
        // further presses during the exit.
        if (!m_isUnlockAnimPlaying)
        {
            m_LookAd = true;
            m_isUnlockAnimPlaying = true;
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AUDIO_BACK, AudioChannels.CHANNEL_SFX, 1);
            m_didEquip = false;
            MonoSingleton<Evrario.MutationHistoryManager>.Instance.DoInventoryTransaction(m_item.code, 1);
            MonoSingleton<NotificationRefresher>.Instance.SendLocalNotification(m_item.clientID, INVENTORY);

            m_uiAnimator.PlayAnimation(ANIM_XPREWARDSEQUENCEEXIT, CloseCallback);
        }
    }
    /// <summary>
    /// 关闭回调
    /// </summary>
    private void CloseCallback()
    {
        // Runs when the exit animation ends, after close or equip.
        UIEvents.SendXPRewardClosed();

        if (m_closeCallback != null)
        {
            m_closeCallback();
        }
    }

    public void OnEquipPressed()
    {
        if (!m_isUnlockAnimPlaying)
        {
            m_LookAd = true;
            // Raised with no reset, so a second equip or close press during the exit does nothing.
            m_isUnlockAnimPlaying = true;

            MonoSingleton<AudioManager>.Instance.PlayOneShot(AUDIO_EQUIP_PRESSED, AudioChannels.CHANNEL_SFX, 1);
            EquipItem();
        }
    }

    private void EquipItem()
    {
        m_didEquip = true;

        // The item is added to the inventory before it is equipped.
        MonoSingleton<Evrario.MutationHistoryManager>.Instance.DoInventoryTransaction(m_item.code, 1);
        MonoSingleton<InventoryItemThemeManager>.Instance.EquipItem(m_item);
        m_uiAnimator.PlayAnimation(ANIM_XPREWARDSEQUENCEEXIT, CloseCallback);
        // The item's category is reported as the slot it was equipped to.
        string itemSlot = m_itemInfo.category;
        UIEvents.SendXPRewardEquip(itemSlot);
    }
    public void RewardOpenLoop()
    {
        // The stored box count is decremented but never goes below zero. For example, 2 becomes 1,
        // and 0 stays 0. Hide increments the same key.
        int count = PlayerPrefs.GetInt("TreasureBox");
        if (count > 0)
        {
            count--;
            PlayerPrefs.SetInt("TreasureBox", count);
        }
        m_uiAnimator.PlayAnimation(ANIM_REWARDOPENEDLOOP);
        // Buttons accept presses only once the open animation has finished.
        m_isUnlockAnimPlaying = false;
    }
    private void LookAd()
    {
        HideButton.SetActive(false);
        if (!m_isUnlockAnimPlaying && !m_hasOpened)
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(GIFT_BOX_SQUEEZE, AudioChannels.CHANNEL_SFX, 1);
            m_hasOpened = true;
            m_isUnlockAnimPlaying = true;
            m_uiAnimator.PlayAnimation(ANIM_REWARDOPEN, RewardOpenLoop);
            InitButtons();
        }
    }
    public void IntroAnimFinished()
    {
        // The box then loops while waiting for a tap, and presses are allowed.
        m_uiAnimator.PlayAnimation(ANIM_XPBOXATTRACTLOOP);
        m_isUnlockAnimPlaying = false;
    }
    /// <summary>
    /// Closes immediately, without the exit animation or the m_isUnlockAnimPlaying guard. It sends
    /// the same closed event and callback as CloseCallback, then routes from GameManager flags.
    /// </summary>
    public void Hide()
    {
        EventPush.PushEvent("loot_box_close");
        UIEvents.SendXPRewardClosed();

        if (m_closeCallback != null)
        {
            m_closeCallback();
        }
        // Increments the same key that RewardOpenLoop decrements.
        if (MonoSingleton<GameManager>.Instance.m_LevelGetBox)
        {
            int count = PlayerPrefs.GetInt("TreasureBox");
            count++;
            PlayerPrefs.SetInt("TreasureBox", count);
        }
        if (MonoSingleton<GameManager>.Instance.m_GoToChallengeMenu)
        {
            MonoSingleton<GameManager>.Instance.ShowChallengeMenu();
        }
        if(MonoSingleton<GameManager>.Instance.m_GoToCustomise)
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, AudioChannels.CHANNEL_SFX, 1);
            UI.Screen screen = PlinkoScreenManager.PushScreen(PlinkoScreenManager.Screen.CUSTOMIZATION_SCREEN, false);
            CustomiseScreen customiseScreen = screen.GetComponent<CustomiseScreen>();
            // The customise screen is given an empty close callback.
            customiseScreen.Config(() => { });
        }
    }


}
