using Core.Audio;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class NoNetworkFTUE : MonoBehaviour
{
    [SerializeField]
    private Text m_text;

    private int m_ClikeNum;

    public void Init(int num)
    {
        m_ClikeNum = num; 
    }

    public void OnContinuePressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, 2);
        FTUEManager.Instance.RemoveNoNetworkFTUE();

        if(m_ClikeNum == 1)
        {
            CanResurrectionUI.Instance().m_IsStart = true;
            m_ClikeNum = -1;
        }
    }
}
