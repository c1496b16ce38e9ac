/*
 * Each unpaused frame, spins this object about z by m_speed degrees and turns the text object by
 * the same amount in the opposite direction. The step is per frame, not scaled by deltaTime.
 */
using TMPro;
using UnityEngine;

public class FTUEPegSpinner : MonoBehaviour
{
    [SerializeField]
    private float m_speed;

    [SerializeField]
    private GameObject m_textObject;

    private void Update()
    {
        if (Time.timeScale > 0.0f)
        {
            var rotationVector = new Vector3(0, 0, m_speed);
            gameObject.transform.Rotate(rotationVector);
            m_textObject.transform.Rotate(rotationVector * -1);
        }
    }
}
