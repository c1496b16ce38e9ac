/*
 * Power-up tutorial panel: Init sets the localised text, and Continue re-enables cannon input,
 * swaps this panel for the pointing hand, marks the tutorial as seen and grants a shotgun
 * power-up.
 */
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpFTUE : MonoBehaviour
{
    [SerializeField]
    private Text m_text;
    
    public void Init()
    {
        m_text.text = Core.Localisation.TextManager.Get("FTUEPowerUp.Text");
    }

    public void OnContinuePressed()
    {
        GameManager.Instance.SetCannonInteractionAllowed(true);

        FTUEManager.Instance.CreatePowerUpHandFTUE();
        FTUEManager.Instance.RemovePowerUpFTUE();

        SaveHelpers.Instance.SetHasSeenPowerUpFTUE();

        // Give the player a powerup
        GameEvents.SendPowerUpSelectedEvent(GameManager.PowerUpType.CANNON_SHOTGUN, true);
    }
}
