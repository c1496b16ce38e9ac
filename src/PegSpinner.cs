/*
 * A peg that spins and shares one looping spin sound with the other spinners. A static count of
 * live spinners stops the loop when the last one starts dying. Game-over events stop it, and pause
 * stops or resumes it.
 */
using Core.Audio;
using Core.Utils;
using UnityEngine;

public class PegSpinner : Peg
{
	/* Prefab References */
	[SerializeField] private GameObject m_textObject   = null;
    /// <summary>
    /// Start increments it, StartPegDeath decrements it, and PegSpawner.Reset zeroes it.
    /// </summary>
    private static int s_spinnerCount = 0;

	protected override void Start()
	{
		base.Start();
        MonoSingleton<AudioManager>.Instance.Play(AudioClips.PEG_SPINNING_LOOP, (int)AudioRepetitionHandler.RepetitionTypes.PEG_SPINNING, 0UL, false, true, null);

        GameEvents.ChallengeGameOver += ChallengeOver;
        GameEvents.EndlessGameOver += StopSound;
        GameEvents.IngamePause += IngameMenuAction;

        s_spinnerCount++;
    }

    protected override void OnDestroy()
    {
        GameEvents.ChallengeGameOver -= ChallengeOver;
        GameEvents.EndlessGameOver -= StopSound;
        GameEvents.IngamePause -= IngameMenuAction;
    }

    public static void Reset()
    {
        s_spinnerCount = 0;
    }

    public override void StartPegDeath()
    {
        base.StartPegDeath();

        s_spinnerCount--;

        if(s_spinnerCount == 0)
        {
            StopSound();
        }
    }

    /// <summary>
    /// Opening the in-game menu stops the loop, and closing it resumes it.
    /// </summary>
    private void IngameMenuAction(bool open)
    {
        if (open == true)
        {
            StopSound();
        }
        else
        {
            ResumeSound();
        }
    }

    private void ChallengeOver(bool won)
    {
        StopSound();
    }

    private void StopSound()
    {
        MonoSingleton<AudioManager>.Instance.Stop((int)AudioRepetitionHandler.RepetitionTypes.PEG_SPINNING);
    }

    private void ResumeSound()
    {
        MonoSingleton<AudioManager>.Instance.Play(AudioClips.PEG_SPINNING_LOOP, (int)AudioRepetitionHandler.RepetitionTypes.PEG_SPINNING, 0UL, false, true, null);
    }
	
	/// <summary>
	/// Rotates by a fixed amount each frame (direction times speed, in degrees) and turns the text
	/// the opposite way so it stays unrotated. It does nothing while the time scale is 0.
	/// </summary>
	protected override void Update()
	{
		base.Update();

        if (Time.timeScale > 0.0f)
        {
            var dir = new Vector3(0, 0, m_saveState.m_rotDir * m_saveState.m_rotSpeed);
            gameObject.transform.Rotate(dir);
            m_textObject.transform.Rotate(dir * -1);
        }


	}
	
	protected override void PlayPegSound()
	{
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.PEG_SPINNING_HIT, AudioChannels.CHANNEL_SFXOTHERBALLSOUNDS, 1.0f);
	}
}
