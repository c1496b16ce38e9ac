/*
 * Continue handler for the bucket tutorial: it plays a select sound, removes the tutorial and
 * saves that it was viewed.
 */
using Core.Audio;
using Core.Utils;
using UnityEngine;

public class BasketFTUE : MonoBehaviour
{
	public void OnContinuePressed()
	{
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, AudioChannels.CHANNEL_SFX);
		MonoSingleton<FTUEManager>.Instance.RemoveBucketFTUE();
		MonoSingleton<SaveHelpers>.Instance.SetViewedBucketFTUE();
	}
}
