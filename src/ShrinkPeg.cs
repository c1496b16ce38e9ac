/*
 * When a ball hits this peg, the peg resizes the ball and plays a hit sound. The resize uses a
 * size read from the game settings. If physics is not auto-simulating, the peg instead passes the
 * first contact to the ball's own simulated collision handling.
 */
using Core.Audio;
using Core.Utils;
using UnityEngine;

public class ShrinkPeg : Peg
{
    #region COLLISION
    protected override void OnCollisionEnter2D(Collision2D coll)
    {
        // Check for ball collision
        var ball = coll.gameObject.GetComponent<Ball>();
        // Auto-simulation decides the path: normal physics rescales the ball, while manual
        // stepping only forwards the contact.
        if (Physics2D.autoSimulation)
        {
            if (coll.gameObject.tag == "BALL" && ball != null)
            {
                PlinkoServerObject.PlinkoGameSettings settings = PlinkoGameSettingsManager.Instance.GetGameSettings();
                // Every ball hit sets the same absolute size from the settings, so repeated hits
                // on this peg do not shrink the ball any further.
                float newSize = settings.pegSpawnSettings.shrinkPegSize;
                ball.transform.localScale = new Vector2(newSize, newSize);
                // Channel 5 is used only if the AudioManager has more than five mixer-group
                // channels. Otherwise the sound goes to the one-shot rotation, or to
                // PlayClipAtPoint.
                MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.PEG_SHRINK_HIT, AudioChannels.CHANNEL_SFXOTHERBALLSOUNDS);
            }
        }
        else
        {
            // The contacts are checked for being non-empty before contacts[0] is indexed.
            if (coll.gameObject.tag == "BALL" && ball != null && coll.contacts != null && coll.contacts.Length > 0)
            {
                var collPoint = coll.contacts[0];
                ball.SimulatedPhysicsCollisionWithPeg(collPoint);
            }
        }
    }
    #endregion
}
