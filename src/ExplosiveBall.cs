/*
 * Ball variant that explodes on its first peg collision and destroys every peg within a configured
 * radius. The explosion disables its collider, freezes its body and plays an animation, and the
 * ball is reported dead only when that animation finishes. Each frame it rotates so that its up
 * axis points against its velocity.
 */
using UnityEngine;
using TMPro;
using Core.Utils;

public class ExplosiveBall : Ball
{
    private const string ANIM_EXPLODE = "Explode";
    private const string ANIM_STARTSTATE = "StartState";

    private Rigidbody2D m_rigidbody;

    [SerializeField]
    private TextMeshPro m_boomText;

    protected override void Awake()
    {
        base.Awake();

        if (m_rigidbody == null)
        {
            m_rigidbody = gameObject.GetComponent<Rigidbody2D>();
        }

        m_boomText.SetText(Core.Localisation.TextManager.Get("ExplosiveBall.Boom"));
    }

    /// <summary>
    /// This handler returns at once during manual stepping, and once the collider is disabled on
    /// explosion no further contacts arrive.
    /// </summary>
    public void OnCollisionEnter2D(Collision2D coll)
    {
        if (Physics2D.autoSimulation == false)
        {
            return;
        }
        if (coll.gameObject.tag == "PEG")
        {
            FindAllPegsWithinExplosiveDistance();
            Explode();
            Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.P_BOMB_HITANDEXPLODE, AudioChannels.CHANNEL_SFX, 1f);
        }
    }

    private void FindAllPegsWithinExplosiveDistance()
    {
        PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        float boomDistance = gameSettings.ballSettings.explosiveRadius;

        // Every collider in the radius is checked, and only those tagged "PEG" that carry a Peg
        // component are destroyed, including the peg just struck.
        Collider2D[] hitPegs = Physics2D.OverlapCircleAll(transform.position, boomDistance);
        if (hitPegs != null && hitPegs.Length > 0)
        {
            foreach (Collider2D peg in hitPegs)
            {
                if ("PEG" == peg.gameObject.tag)
                {
                    Peg hitPeg = peg.gameObject.GetComponent<Peg>();
                    if (hitPeg != null)
                    {
                        hitPeg.PerformDeathFromExplosion();
                    }
                }
            }
        }
    }

    protected override void Update()
    {
        base.Update();

        RotateToFaceDirection();
    }

    private void RotateToFaceDirection()
    {
        if (m_rigidbody != null)
        {
            // Turns the up axis against the motion. Example: falling straight down at (0, -1)
            // gives up = (0, 1), which is no rotation.
            transform.rotation = Quaternion.LookRotation(Vector3.forward, -m_rigidbody.velocity);
        }
    }

    private void Explode()
    {
        // The disabled collider and static body stop any further contacts and movement while the
        // explosion plays.
        CircleCollider2D circleCollider = this.GetComponent<CircleCollider2D>();
        circleCollider.enabled = false;

        Rigidbody2D body = this.GetComponent<Rigidbody2D>();
        body.bodyType = RigidbodyType2D.Static;

        m_uiAnimator.PlayAnimation(ANIM_EXPLODE, FinishedExplode);
    }

    private void FinishedExplode()
    {
        m_delegate.BallDead(this);
    }
}
