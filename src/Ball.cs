/*
 * Moves a launched ball across the board and reports its end to a delegate. Initialise must run
 * first: it stores the delegate, sets the starting velocity to direction times force, and creates
 * the list of hit peg ids that the peg-tracking methods read. On each physics step, a ball that
 * has slowed too much gets its horizontal speed reset to a configured value. A "Finish" trigger, a
 * "WINNER" trigger or a death peg ends the ball through BallDead, and a winner trigger also spawns
 * an effect and credits the basket.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ball : PlinkoCore.PlinkoBaseBehaviour
{
    /// <summary>
    /// Implemented by the owner passed to Initialise, which receives ball deaths and contacts from
    /// manually stepped physics.
    /// </summary>
    public interface IDelegate
    {
        void BallDead(Ball ball);

        void SimulatedBallCollision(ContactPoint2D contactPoint);
    }

    [SerializeField]
    private GameObject m_VFX_Winner;

    /// <summary>
    /// Ids of pegs this ball has touched. It stays null until Initialise runs, so the three peg
    /// methods throw if called before then. Duplicates are allowed, and Remove drops only the first
    /// match.
    /// </summary>
    private List<int> m_collidedPegs;

    protected IDelegate m_delegate;

    public void AddHitPeg(int pegToAdd)
    {
        m_collidedPegs.Add(pegToAdd);
    }

    public void RemoveHitPeg(int pegId)
    {
        m_collidedPegs.Remove(pegId);
    }

    public bool HasBallCollidedBefore(int pegId)
    {
        return m_collidedPegs.Contains(pegId);
    }

    /// <summary>
    /// Stops a ball from stalling. When the squared speed drops below the minimum, x is replaced
    /// with the configured horizontal speed, keeping its sign, and an x of 0 counts as positive.
    /// Example: velocity (0.1, 0.2), minimum 0.25 and applied value 1 give (1, 0.2). y is left as
    /// it is.
    /// </summary>
    private void FixedUpdate()
    {
        PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        Rigidbody2D myBody = this.GetComponent<Rigidbody2D>();
        if (myBody.velocity.sqrMagnitude < gameSettings.ballSettings.minimumValocitySqMagnitude)
        {
            Vector2 v = myBody.velocity;
            v.x = v.x < 0 ? gameSettings.ballSettings.applyHorizontalVelocityAsMinimum * -1 : gameSettings.ballSettings.applyHorizontalVelocityAsMinimum;
            myBody.velocity = v;
        }
    }

    public void Initialise(IDelegate myDelegate, Vector3 forceDir, float force)
    {
        m_delegate = myDelegate;

        // Example: direction (0, 1, 0) with force 10 gives velocity (0, 10), and the z part is
        // dropped.
        Vector3 forceImp = forceDir * force;
        Rigidbody2D myBody = this.GetComponent<Rigidbody2D>();
        myBody.velocity = new Vector2(forceImp.x, forceImp.y);
        m_collidedPegs = new List<int>();
    }

    public void SetVelocity(Vector3 forceDir, float fireForce)
    {
        Vector3 force = forceDir * fireForce;
        Rigidbody2D myBody = this.GetComponent<Rigidbody2D>();
        myBody.velocity = new Vector2(force.x, force.y);
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        // Triggers count only while Unity steps physics automatically.
        if (Physics2D.autoSimulation == false)
        {
            return;
        }
        // Once the game is over the out sound is skipped, but BallDead is still reported.
        if (other.gameObject.tag == "Finish")
        {
            if (Core.Utils.MonoSingleton<GameManager>.Instance.IsGameOver() == false)
            {
                Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.INGAME_BALL_OUT, AudioChannels.CHANNEL_SFXOTHERBALLSOUNDS, 1f);
            }
            m_delegate.BallDead(this);
        }
        if (other.gameObject.tag == "WINNER")
        {
            Vector3 startPos = other.transform.position;
            // The effect appears one unit above the winner trigger and is parented to the game
            // manager's ball transform.
            GameObject newText = Instantiate(m_VFX_Winner, new Vector3(startPos.x, startPos.y + 1.0f, startPos.z), m_VFX_Winner.transform.rotation);
            newText.transform.SetParent(Core.Utils.MonoSingleton<GameManager>.Instance.GetBallTransform());
            if (Core.Utils.MonoSingleton<GameManager>.Instance.IsGameOver() == false)
            {
                Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.Play(AudioClips.INGAME_BALL_IN_LONG, AudioChannels.CHANNEL_SFXCHORE);
                Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.INGAME_BALL_IN, AudioChannels.CHANNEL_SFXOTHERBALLSOUNDS, 1f);
            }
            // The basket is found among the trigger's parents, and its count is updated before the
            // ball is reported dead.
            Basket receptor = other.gameObject.GetComponentInParent<Basket>();
            receptor.CapturedBall();
            m_delegate.BallDead(this);
        }
    }

    /// <summary>
    /// Passes a contact from manual physics stepping on to the delegate.
    /// </summary>
    public void SimulatedPhysicsCollisionWithPeg(ContactPoint2D contactPoint)
    {
        m_delegate.SimulatedBallCollision(contactPoint);
    }

    public void DeathPegCollision()
    {
        m_delegate.BallDead(this);
    }
}
