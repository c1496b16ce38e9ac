/*
 * Moves a Rigidbody2D around a looping list of points at constant speed. Each frame it sets
 * velocity toward the current target. Once within about 0.316 units (squared distance under 0.1),
 * it advances to the next point, wrapping to index 0.
 */
using UnityEngine;

public class MoveBetween : MonoBehaviour
{
    [SerializeField]
    private Vector3[] m_movePostions;

    [SerializeField]
    private float m_moveSpeed;

    /// <summary>
    /// Stays -1 until Awake sets it to 0. Awake needs at least one point, or indexing throws.
    /// </summary>
    private int m_currentMovePosIndex = -1;
    private Vector3 m_moveToPos;

    private Rigidbody2D m_rigidBody;

    protected void Awake()
    {
        m_currentMovePosIndex = 0;
        m_moveToPos = m_movePostions[m_currentMovePosIndex];

        m_rigidBody = gameObject.GetComponent<Rigidbody2D>();

    }

    private void Update()
    {
        var velocity = m_moveToPos - transform.position;
        // The squared distance is taken before Normalize, which would make the length 1.
        var magSqr = velocity.sqrMagnitude;
        velocity.Normalize();

        m_rigidBody.velocity = velocity * m_moveSpeed;

        if( magSqr < 0.1f )
        {
            FindNextMoveToPos();
        }
    }

    private void FindNextMoveToPos()
    {
        m_currentMovePosIndex++;

        if( m_currentMovePosIndex >= m_movePostions.Length)
        {
            m_currentMovePosIndex = 0;
        }
        m_moveToPos = m_movePostions[m_currentMovePosIndex];
    }
}
