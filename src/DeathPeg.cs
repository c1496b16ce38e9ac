/*
 * A peg whose ball hits never lower any value. In live play (autoSimulation on) a tagged ball hit
 * spawns an oriented hit effect when contacts exist, calls the ball's death-peg handler and plays
 * a sound unless the game is over. In manual simulation for aim preview it stops the ball and
 * passes the first contact to the ball's simulated-collision handler.
 */
using UnityEngine;
using Core.Utils;

public class DeathPeg : Peg
{
    [SerializeField]
    GameObject m_deathVFX;

    [SerializeField]
    Transform m_VFXSpawn;

    protected override void OnCollisionEnter2D(Collision2D coll)
    {
        Ball _ball = coll.gameObject.GetComponent<Ball>();

        // If this is the main game we should handle the collision
        if(Physics2D.autoSimulation)
        {
            if(_ball != null && _ball.tag == "BALL")
            {
                // Spawn the vfx if contacts is valid
                if (coll.contacts.Length > 0)
                {
                    // A rotation from the peg's up to the reversed contact normal. DeathPegVFX
                    // keeps only its z and w parts.
                    var deathPegDir = Quaternion.FromToRotation(transform.up, -coll.contacts[0].normal);
                    var deathPegVFX = Instantiate(m_deathVFX, m_VFXSpawn);
                    var hitVFX = deathPegVFX.GetComponent<DeathPegVFX>();
                    hitVFX.PlayHitVFX(deathPegDir);
                }
                _ball.DeathPegCollision();
                
                // Sound
                if (!GameManager.Instance.IsGameOver())
                {
                    MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.PEG_DEATH_HIT, AudioChannels.CHANNEL_SFXOTHERBALLSOUNDS);
                }
            }
        }
        else
        {
            if (_ball != null && _ball.tag == "BALL" && coll.contacts != null)
            {
                if( coll.contacts.Length > 0 )
                {
                    // Velocity is cleared before the contact is handed on, so the simulated
                    // handler starts from a stopped ball.
                    _ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                    var contactpoint = coll.contacts[0];
                    _ball.SimulatedPhysicsCollisionWithPeg(contactpoint);
                }
            }

        }


    }
}
