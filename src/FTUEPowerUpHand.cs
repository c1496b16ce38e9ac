/*
 * Shows a pointing hand over the power-up button when server settings force the power-up tutorial,
 * blocking cannon input and putting the power-up UI into tutorial mode; otherwise it hides the
 * blocker and destroys itself after the serialized delay.
 */
using UnityEngine;

public class FTUEPowerUpHand : MonoBehaviour
{
    [SerializeField]
    private float m_killInXSeconds;

    [SerializeField]
    private GameObject m_forceBlocker;

    [SerializeField]
    private PowerUpAvailable m_powerUpAvailable;

	void Start ()
    {
        PlinkoServerObject.PlinkoGameSettings settings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        PlinkoServerObject.PlinkoGameSettings.FTUESettings ftueSettings = settings.ftueSettings;

        if (ftueSettings.forcePowerUpFTUE)
        {
            GameManager.Instance.SetCannonInteractionAllowed(false);

            m_forceBlocker.SetActive(true);
            m_powerUpAvailable.SetFTUE(true);
        }
        else
        {
            m_forceBlocker.SetActive(false);
            Destroy(gameObject, m_killInXSeconds);
        }
    }

    /// <summary>
    /// Destroys immediately, even when a timed destroy from Start is still pending.
    /// </summary>
    public void OnPowerUpButtonPress()
    {
        Destroy(gameObject);
    }
}
