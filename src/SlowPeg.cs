/*
 * Stops a ball by zeroing its Rigidbody2D velocity and plays a snail sound. Under auto-simulation
 * this happens once per peg visit: the peg's instance ID is recorded on the ball, and
 * SlowPegExitCol removes that ID when the ball leaves. Under manual simulation, every contact
 * zeroes the velocity and is forwarded to the ball.
 */
using UnityEngine;
using Core.Audio;
using Core.Utils;

public class SlowPeg : Peg
{
    #region COLLISION
    protected override void OnCollisionEnter2D(Collision2D coll)
    {
        // Check for ball collision
        var ball = coll.gameObject.GetComponent<Ball>();
        if (Physics2D.autoSimulation)
        {
            // The instance ID recorded here must match the one SlowPegExitCol removes. Until it is
            // removed, further contacts with this peg leave the ball moving.
            if (coll.gameObject.tag == "BALL" && ball != null && !ball.HasBallCollidedBefore(gameObject.GetInstanceID()))
            {
                ball.AddHitPeg(gameObject.GetInstanceID());
                ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.PEG_SNAIL_HIT, AudioChannels.CHANNEL_SFXOTHERBALLSOUNDS);
            }
        }
        else
        {
            if (coll.gameObject.tag == "BALL" && ball != null && coll.contacts != null && coll.contacts.Length > 0)
            {
                // The manual-simulation path keeps no hit record, so the ball is stopped on every
                // contact.
                ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                var collPoint = coll.contacts[0];
                ball.SimulatedPhysicsCollisionWithPeg(collPoint);
            }
        }
    }
    #endregion
}
