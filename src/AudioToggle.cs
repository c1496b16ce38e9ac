/*
 * Shows and flips the global audio setting. On Awake it plays the still on or off animation that
 * matches AudioManager's state, and each toggle inverts the setting and plays the transition away
 * from the old state.
 */
using Core.Audio;
using Core.Utils;
using PlinkoCore;

public class AudioToggle : PlinkoBaseBehaviour
{
	private const string ANIM_AUDIOON = "AudioOn";
	private const string ANIM_AUDIOOFF = "AudioOff";
	private const string ANIM_AUDIOON2OFF = "AudioOn2Off";
	private const string ANIM_AUDIOOFF2ON = "AudioOff2On";

	protected override void Awake()
	{
		base.Awake();
		SetInitialState();
	}

	private void SetInitialState()
	{
		if (AudioManager.Instance.AudioEnabled)
		{
			m_uiAnimator.PlayAnimation(ANIM_AUDIOON);
		}
		else
		{
			m_uiAnimator.PlayAnimation(ANIM_AUDIOOFF);
		}
	}

	public void OnToggleSFX()
	{
		bool enabled = AudioManager.Instance.AudioEnabled;
		AudioManager.Instance.SetAudioEnable(!enabled);
		// enabled holds the state from before the flip, so true plays the on-to-off transition.
		if (enabled)
		{
			m_uiAnimator.PlayAnimation(ANIM_AUDIOON2OFF);
		}
		else
		{
			m_uiAnimator.PlayAnimation(ANIM_AUDIOOFF2ON);
		}
	}
}
