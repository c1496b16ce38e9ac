/*
 * Stores, from the inspector, which power-up type a selection button stands for.
 */
using UnityEngine;

public class PowerUpMenuItem : MonoBehaviour 
{
    [SerializeField] private GameManager.PowerUpType m_type;

    public GameManager.PowerUpType GetItemType()
    {
        return m_type;
    }
}
