/*
 * Checks the primary mouse button for a press or a release each frame, but only while m_winner is
 * false.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour
{
    private bool m_winner;

    #region UNITY CALLS
    public void Update()
    {
        if(!m_winner)
        {
            if(Input.GetMouseButtonDown(0))
            {
            }
            else if(Input.GetMouseButtonUp(0))
            {
            }
        }

    }
    #endregion
}
