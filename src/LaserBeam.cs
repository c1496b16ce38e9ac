/*
 * Projectile that stays kinematic until fired, then moves under physics with a launch velocity of
 * direction times force. While active, each physics step applies the same minimum-speed rule as
 * Ball and turns the beam to face against its velocity.
 */
using UnityEngine;

public class LaserBeam : MonoBehaviour
{
    private bool m_isActive = false;

    private Rigidbody2D m_rigidbody;
	
	void Start ()
    {
        m_rigidbody = GetComponent<Rigidbody2D>();
        // Being kinematic until OnFire means gravity and contacts do not move the beam before it
        // is launched.
        m_rigidbody.isKinematic = true;
	}
	
	public void OnFire(Vector3 forceDir, float fireForce)
    {
        m_isActive = true;
        Vector3 forceImp = forceDir * fireForce;
        Rigidbody2D myBody = this.GetComponent<Rigidbody2D>();
        myBody.velocity = new Vector2(forceImp.x, forceImp.y);
        myBody.isKinematic = false;
    }

    private void RotateToFaceDirection()
    {
        if (m_rigidbody != null)
        {
            transform.rotation = Quaternion.LookRotation(Vector3.forward, -m_rigidbody.velocity);
        }
    }

    /// <summary>
    /// Nothing runs before OnFire. The rule keeps the sign of x and treats an x of 0 as positive.
    /// </summary>
    private void FixedUpdate()
    {
        if (m_isActive)
        {
            PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
            if (m_rigidbody.velocity.sqrMagnitude < gameSettings.ballSettings.minimumValocitySqMagnitude)
            {
                Vector2 v = m_rigidbody.velocity;
                v.x = v.x < 0 ? gameSettings.ballSettings.applyHorizontalVelocityAsMinimum * -1 : gameSettings.ballSettings.applyHorizontalVelocityAsMinimum;
                m_rigidbody.velocity = v;
            }
            RotateToFaceDirection();
        }
    }
}
