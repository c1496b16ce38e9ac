/*
 * Runs the laser cannon's shot. Fire records a drain rate, plays the charge animation and starts
 * one delayed coroutine per ball. The coroutines create a single laser object whenever none is
 * held. Update counts the displayed loaded-ball number down to zero while charging. When the
 * charge animation finishes, the held laser is fired along the first spawn point's negated up
 * direction and the charge visuals are turned off. During aim preview, peg and ball layers stop
 * colliding, so the predicted arc passes through pegs.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Audio;
using Core.Utils;
using TMPro;
using UI;
using UnityEngine;

public class CannonLaser : Cannon
{
    private const string ANIM_STARTSTATE = "StartState";
    private const string ANIM_CHARGE = "Charge";

    private const float CHARGE_ANIM_TIME = 3.0f;
    private const float DECREASE_BALL_COUNT_TIME = 1.0f;

    [SerializeField]
    private Transform m_LaserSpawn;

    [SerializeField]
    private LayerMask m_pegLayer;

    [SerializeField]
    private LayerMask m_BallLayer;

    [SerializeField]
    private UIAnimator m_anim;

    [SerializeField]
    private GameObject m_prefabLaserToFire;
    [SerializeField]
    private GameObject m_chargeObject;
    [SerializeField]
    private GameObject m_chargePS;

    private GameObject m_laserGO;

    private bool m_firedLaser;

    private float m_ballsPerSecond;
    private float m_laserBallCount;

    /// <summary>
    /// Returns true, as the shotgun cannon does and the normal cannon does not.
    /// </summary>
    public override bool ShouldSpecialCannonBeRemoved()
    {
        return true;
    }

    public override CannonController.CannonType GetCannonType()
    {
        return CannonController.CannonType.LASER;
    }

    protected override void Fire()
    {
        var ballCount = m_delegate.GetTotalBallCount();
        // The drain rate comes from the total ball count, but the countdown starts from the loaded
        // count. For example, 20 balls over 1.0 s drains 20 per second.
        m_ballsPerSecond = ballCount / DECREASE_BALL_COUNT_TIME;
        m_laserBallCount = m_loadedBallsCount;

        m_hasCannonFired = true;

        // Important as this gets used for our plot simulation
        m_aimHistory.Clear();

        // We want all the bounce ball removed as we dont need them for here
        RemoveAllBounceBalls();
        ClearAllArcLines();

        GameEvents.SendCannonFiredEvent();

        GameManager.Instance.SetCannonInteractionAllowed(false);
        
        // OnFireAnimFinished runs as the charge animation's completion callback, and it is what
        // actually fires the laser.
        m_anim.PlayAnimation( ANIM_CHARGE, OnFireAnimFinished);

        // Every coroutine tries to create the laser, but the null check in CreateBall lets only
        // one that finds no held laser instantiate it.
        for (var index = 0; index < ballCount; index ++)
        {
            StartCoroutine(CreateBall(index));
        }
    }

    public void OnFireAnimFinished()
    {
        // FireLaser reads m_laserGO, so a CreateBall coroutine must already have created it.
        FireLaser();
        m_anim.StopAnimator();
        m_chargePS.SetActive( false );
        m_chargeObject.SetActive( false );
    }

    protected override void Update()
    {
        base.Update();

        if (!m_firedLaser && m_hasCannonFired)
        {
            // For example, at 20 per second and a 0.05 s frame, one ball is removed per frame.
            // Flooring and clamping keep the shown count a non-negative integer, and reaching zero
            // sets m_firedLaser, which stops the countdown.
            m_laserBallCount -= m_ballsPerSecond * Time.deltaTime;
            m_loadedBallsCount = Mathf.Clamp(Mathf.FloorToInt(m_laserBallCount), 0, int.MaxValue );
            m_text.text = m_loadedBallsCount.ToString();
            if ( m_loadedBallsCount <= 0 )
            {
                m_firedLaser = true;
            }
        }

    }

    public override IEnumerator CreateBall(int index)
    {
        // The delay is index × 0.3 s, so index 0 waits no time and index 3 waits 0.9 s.
        yield return new WaitForSeconds(index * 0.1f * CHARGE_ANIM_TIME);

        if (m_laserGO == null)
        {
            m_laserGO = Instantiate(m_prefabLaserToFire, m_LaserSpawn);
        }
    }

    private void FireLaser()
    {
        var baseLaser = m_laserGO.GetComponent<LaserBeam>();
        // The reference is dropped after firing, so the next shot's CreateBall builds a fresh
        // laser object.
        baseLaser.OnFire(- m_spawnPos[0].transform.up, m_fireForce);

        m_laserGO = null;
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.P_LASER_FIRED, AudioChannels.CHANNEL_SFX);

    }

    public override Vector3[] PlotSimulate(GameObject simulatedBall, Vector2 pos, Vector2 velocity, int steps)
    {
        var ballLayer = LayerMaskToInt(m_BallLayer.value);
        var pegLayer = LayerMaskToInt(m_pegLayer.value);
        // IgnoreLayerCollision takes layer indices rather than masks, hence the conversion.
        // Collision is switched back on straight after the simulation so live play still hits
        // pegs.
        Physics2D.IgnoreLayerCollision(pegLayer, ballLayer);
        var arcVectors = base.PlotSimulate(simulatedBall, pos, velocity, steps);
        Physics2D.IgnoreLayerCollision(pegLayer, ballLayer, false);
        return arcVectors;
    }

    private int LayerMaskToInt(int bitmask)
    {
        // Returns the index of the highest set bit. Mask 256 (1 << 8) shifts eight times and gives
        // 8. A zero or negative mask skips the loop and gives 31.
        var result = bitmask > 0 ? 0 : 31;

        while (bitmask > 1)
        {
            bitmask = bitmask >> 1;
            result++;
        }

        return result;
    }

    public void AnimEventPlayChargingSound()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.P_LASER_CHARGED, AudioChannels.CHANNEL_SFX);
    }

}
