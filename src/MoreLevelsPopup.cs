/*
 * Closes the popup by destroying its own GameObject when pressed.
 */
using UnityEngine;

public class MoreLevelsPopup : MonoBehaviour
{
    public void OnPressed( )
    {
        Destroy( gameObject );
    }
}
