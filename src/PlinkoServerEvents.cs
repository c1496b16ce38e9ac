/*
 * Static event raised when server game settings change; the Send method invokes it only when
 * something is subscribed.
 */
using UnityEngine;

public class PlinkoServerEvents : MonoBehaviour
{
    public delegate void GameSettingsUpdatedDelegate();
    
    public static event GameSettingsUpdatedDelegate GameSettingsUpdated;
    
    public static void SendGameSettingsUpdatedEvent()
    {
        if (GameSettingsUpdated != null)
        {
            GameSettingsUpdated();
        }
    }
}
