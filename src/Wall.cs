/*
 * When a ball hits the wall while physics auto-simulates and the game is not over, the wall plays
 * one of four wall-hit sounds, picked at random.
 */
using Core.Audio;
using Core.Utils;
using PlinkoCore;
using UnityEngine;

public class Wall : PlinkoBaseBehaviour
{
    private AudioClipReference[] m_wallCollisionAudioClips;

    protected override void Start()
    {
        base.Start();

        // The clip array is only built in Start, so a collision before Start would find it null.
        m_wallCollisionAudioClips = new AudioClipReference[] { AudioClips.INGAME_BALL_WALL, AudioClips.INGAME_BALL_WALL_2, AudioClips.INGAME_BALL_WALL_3, AudioClips.INGAME_BALL_WALL_4 };
    }

    #region COLLISION
    protected virtual void OnCollisionEnter2D(Collision2D coll)
    {
        if(Physics2D.autoSimulation)
        {
            // Both tag values count, so explosive balls make sounds here as well.
            if (coll.gameObject.tag == "BALL" || coll.gameObject.tag == "EXPLOSIVE BALL")
            {
                if (!MonoSingleton<GameManager>.Instance.IsGameOver())
                {
                    // The integer overload of Random.Range excludes its maximum, so index ranges
                    // over 0 to 3.
                    int index = Random.Range(0, m_wallCollisionAudioClips.Length);
                    MonoSingleton<AudioManager>.Instance.PlayOneShot(m_wallCollisionAudioClips[index], AudioChannels.CHANNEL_SFXOTHERBALLSOUNDS);
                }
            }
        }
    }
    #endregion
}
