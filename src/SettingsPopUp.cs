/*
 * Drives the settings popup. Init matches the audio on/off indicators to AudioManager's state.
 * Each button handler plays a click sound, then toggles audio, closes the popup, or opens a web
 * page or mail draft through Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Core.Utils;
using Core.Audio;

using Core.Localisation;
using System;

public class SettingsPopUp : MonoBehaviour {

	[SerializeField]
	private GameObject m_audioOffObject;

	[SerializeField]
	private GameObject m_audioOnObject;

	[SerializeField]
	private GameObject m_crossPromoAmbientContainer;

	[SerializeField]
	private GameObject m_crossPromoAmbientModel;

	[SerializeField]
	private Text m_restoreText;

	public const string CROSS_PROMOLOCATION = "settings";

	const string ONE_LINK_TENS = "http://onelink.to/example";
	const string ELLAVIO_FACEBOOK = "https://www.facebook.com/ExampleGamePage/";
	const string ELLAVIO_TWITTER = "https://twitter.com/ExampleGamePage";

	public void  Init()
	{
		// The restore text is hidden again on every Init.
		m_restoreText.gameObject.SetActive(false);

		// Exactly one of the two indicators ends up active, matching the current audio state.
		if(AudioManager.Instance.AudioEnabled) 
		{
			m_audioOffObject.SetActive (false);
			m_audioOnObject.SetActive(true);
		}
		else
		{
			m_audioOffObject.SetActive(true);
			m_audioOnObject.SetActive (false);
		}
	}

	void Start()
	{
	}

	public void Evaluation()
	{		
		AudioManager.Instance.PlayOneShot(AudioClips.MENU_SELECT, AudioChannels.CHANNEL_SFX);	
	}

	public void OnQuitPressed()
	{
		AudioManager.Instance.PlayOneShot(AudioClips.MENU_BACK);
		gameObject.SetActive(false);
	}

	public void OnEmailPressed() 
	{
		AudioManager.Instance.PlayOneShot(AudioClips.MENU_SELECT);

		CreateEmail();
	}

	public void OnTwitterPressed() 
	{
		AudioManager.Instance.PlayOneShot(AudioClips.MENU_SELECT);
		Application.OpenURL(ELLAVIO_TWITTER);
	}

	public void OnFacebookPressed() {
		AudioManager.Instance.PlayOneShot(AudioClips.MENU_SELECT);
		Application.OpenURL(ELLAVIO_FACEBOOK);
	}

	public void OnTensPressed() {
		AudioManager.Instance.PlayOneShot(AudioClips.MENU_SELECT);
		Application.OpenURL(ONE_LINK_TENS);
	}

	public void OnRestorePurchases() {
		AudioManager.Instance.PlayOneShot(AudioClips.MENU_SELECT);
	}

	/// <summary>
	/// Builds a mailto URL from a localised recipient and subject; only the subject is escaped, and
	/// the body is left empty.
	/// </summary>
	void CreateEmail() 
	{
		string emailAddress = TextManager.Get("SettingsScreen.EmailRecipient");
		string subject = MyEscapeURL(TextManager.Get("SettingsScreen.EmailSubject"));

		string url = "mailto:" + emailAddress + "?subject=" + subject + "&body=";
		Application.OpenURL(url);        
	}

	string MyEscapeURL (string url)
	{
		return WWW.EscapeURL(url).Replace("+","%20");
	}

	/// <summary>
	/// Requests the matching toggle sound first, then flips AudioManager's state and both
	/// indicators together so they stay opposite.
	/// </summary>
	public void OnSoundPress() 
	{
		if(AudioManager.Instance.AudioEnabled) 
		{
			AudioManager.Instance.PlayOneShot(AudioClips.MENU_TOGGLE_OFF);
			AudioManager.Instance.SetAudioEnable(false, true, true);
			m_audioOffObject.SetActive(true);
			m_audioOnObject.SetActive (false);
		}
		else 
		{
			AudioManager.Instance.PlayOneShot(AudioClips.MENU_TOGGLE_ON);
			AudioManager.Instance.SetAudioEnable(true, true, true);
			m_audioOffObject.SetActive (false);
			m_audioOnObject.SetActive(true);
		}
	}
}
