/*
 * No-connection pop-up; closing it plays the back sound and destroys the pop-up's own object.
 */
using Core.Audio;
using Core.Utils;

public class PopupNoConnection : PopupBase
{
	public void OnClosePressed()
	{
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_BACK);
		Destroy(gameObject);
	}
}
