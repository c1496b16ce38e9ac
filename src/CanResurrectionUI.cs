/*
 * Runs the revive panel: SetActivity opens it and Update then drives a five-second countdown that
 * drains a radial mask, fades in the decline button after one second, enables it after three and
 * declines at five. Accepting mutes sound and requests a rewarded ad whose callbacks either revive
 * the run or decline; declining logs an event and ends the game through the peg spawner.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanResurrectionUI : MonoBehaviour
{

    private static CanResurrectionUI _instance = null;
    
    public Button m_YesButton;
    public Button m_NoButton;
    public GameObject g_ResurrectionUI;                     //复活UI面板
    public Image m_Mask;

    private float m_Time = 0;
    private int m_NextMaskStep = 0;
    private float m_MaskStepInterval = 0;

    public bool m_IsStart = false;

    private Text m_NoButtonText;
    private float m_NoButtonTextAlpha = 0;                   //文本显示背景色透明度初始值

    private bool m_NoButtonFadingIn = true;                     //文本显示渐变
    
    /// <summary>
    /// Guards ButtonYesEvent against repeat clicks; it is cleared on accept and set back once an ad
    /// callback runs or the ad cannot be shown.
    /// </summary>
    private bool m_YesClickAllowed = true;

    public CanResurrectionUI() { }

    public static CanResurrectionUI Instance()
    {
        return _instance;
    }

    private void Awake()
    {
        _instance = this;
        m_YesButton.onClick.AddListener(ButtonYesEvent);
        m_NoButton.onClick.AddListener(ButtonNoEvent);

        // Expects a child named Text with a Text component under the decline button.
        m_NoButtonText = m_NoButton.transform.Find("Text").GetComponent<Text>();
    }

    public void GameReset()
    {
        m_NoButton.gameObject.SetActive(false);
        m_NoButton.interactable = false;                    //让按钮不可用
        m_Mask.fillAmount = 1;
        m_Time = 0;
        m_NextMaskStep = 1;
        // With 1/2.4 ≈ 0.417 s per step and m_NextMaskStep starting at 1, the mask loses 0.085 at about
        // 0.42 s, 0.83 s, 1.25 s and so on, about twelve steps by five seconds.
        m_MaskStepInterval = 1f / 2.4f;                                 //计算出一格时间
        m_NoButtonText.color = new Color(0, 1, 1, 1);          //按钮文本
        m_NoButtonFadingIn = true;
        m_NoButtonTextAlpha = 0;
    }

    void Update()
    {
        if (m_IsStart)
        {
            //更新面板时间
            {
                m_Time += Time.deltaTime;
                //更新剩余时间
                if (m_Time >= m_MaskStepInterval * m_NextMaskStep)
                {
                    m_NextMaskStep++;
                    m_Mask.fillAmount -= 0.085f;
                }

                //文本设置渐变显示
                if (m_Time >= 1 && m_NoButtonFadingIn == true)
                {
                    //渐变显示
                    m_NoButton.gameObject.SetActive(true);
                    // Alpha rises by deltaTime·255/280 per frame, about 0.91 per second, so it
                    // reaches 140/255 ≈ 0.55 roughly 0.6 s after the fade starts, near 1.6 s into
                    // the countdown.
                    m_NoButtonText.color = new Color(255, 255, 255, m_NoButtonTextAlpha += Time.deltaTime / 2f / (140f / 255f) );
                    if (m_NoButtonText.color.a >= 140f / 255f)
                    {
                        m_NoButtonFadingIn = false;                
                    }
                }
            }

            //取消按钮可点击
            if (m_Time > 3f)
            {
                m_NoButton.interactable = true;
            }

            //结束复活
            if (m_Time > 5f)
            {
                // Timing out counts as declining; ButtonNoEvent already closes the panel and
                // clears m_IsStart through SetActivity.
                ButtonNoEvent();
                m_IsStart = false;
            }
        }
    }

    //更新复活UI面板状态
    public void SetActivity(bool IsActivity)
    {
        g_ResurrectionUI.SetActive(IsActivity);
        m_IsStart = IsActivity;
        // GameReset runs on both show and hide, so each showing starts from a full mask and a
        // hidden, disabled decline button.
        GameReset();
    }

    public void ButtonYesEvent()
    {
        if(m_YesClickAllowed == false)
        {
            return;
        }

        #region 通知
        //通知游戏数据统计以及后端分析
        m_YesClickAllowed = false;
        // Stops the countdown so it cannot auto-decline while the ad is pending.
        m_IsStart = false;
        bool audioWasEnabled = false;
        EventPush.PushEvent("video_continue");
        #endregion

        #region 关闭音频
        GameManager.Instance.m_LookAd = false;
        if (Core.Audio.AudioManager.Instance.AudioEnabled)
        {
            Core.Audio.AudioManager.Instance.PlayOneShot(AudioClips.MENU_TOGGLE_OFF, AudioChannels.CHANNEL_MASTER, 1f);
            Core.Audio.AudioManager.Instance.SetAudioEnable(false, true, true);
            audioWasEnabled = true;
        }
        #endregion

        // Both callbacks share audioWasEnabled, so sound is turned back on only if it was on before
        // the ad; the first callback continues the run, the second takes the decline path.
        if (!TTAD.instance.ShowRewardAd(()=>
        {
            #region 开启声音
            if (audioWasEnabled)
            {
                Core.Audio.AudioManager.Instance.PlayOneShot(AudioClips.MENU_TOGGLE_ON, AudioChannels.CHANNEL_MASTER, 1f);
                Core.Audio.AudioManager.Instance.SetAudioEnable(true, true, true);
                audioWasEnabled = false;
            }
            #endregion
            SetActivity(false);                                 //关闭复活面板
            GameManager.Instance.m_pegSpawner.GameOverResurrection();

            #region 继续游戏
            EventPush.PushEvent("video_continue_success");
            GameManager.Instance.m_LookAd = true;
            m_YesClickAllowed = true;
            #endregion
        }, () =>
        {
            #region 开启声音
            if (audioWasEnabled)
            {
                Core.Audio.AudioManager.Instance.PlayOneShot(AudioClips.MENU_TOGGLE_ON, AudioChannels.CHANNEL_MASTER, 1f);
                Core.Audio.AudioManager.Instance.SetAudioEnable(true, true, true);
                audioWasEnabled = false;
            }
            #endregion

            SetActivity(false);                                 //关闭复活面板
            GameManager.Instance.m_LookAd = true;
            ButtonNoEvent();
            m_YesClickAllowed = true;
        }))
        {
            // When the ad cannot be shown, the panel stays open with its countdown stopped until
            // the no-network popup's Continue starts it again (NoNetworkFTUE, num 1), clicks are
            // allowed again and the sound muted for the ad comes back.
            FTUEManager.Instance.CreateNoNetworkFTUE(1);
            if (audioWasEnabled)
            {
                Core.Audio.AudioManager.Instance.SetAudioEnable(true, true, true);
            }

            GameManager.Instance.m_LookAd = true;
            m_YesClickAllowed = true;
        }
    }

    public void ButtonNoEvent()
    {
        #region 通知
        //通知游戏数据统计以及后端分析
        EventPush.PushEvent("no_thanks");
        #endregion

        GameManager.Instance.m_pegSpawner.GameOverNotResurrection();
        SetActivity(false);                                 //关闭复活面板
    }

    

}
