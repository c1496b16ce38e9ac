/*
 * Base popup for power-up selection. Subclasses override Initialise and the button handlers. They
 * share the stored reason and the toggle for the confirm and spin-again button group.
 */
using Core.Utils;
using UnityEngine;

public class PowerUpSelection : PopupBase 
{
    [SerializeField] private GameObject m_confirmOrSpinAgainButtons = null;

    protected PowerUpAvailable.PowerUpReason m_powerUpReason;

    public virtual void Initialise(System.Action<GameManager.PowerUpType> selectedAction, System.Action cancelAction, PowerUpAvailable.PowerUpReason powerUpReason)
    {
        
    }

    // use spin again in the random powerup
	public virtual void OnSpinAgainPressed()
    {
        // The base spin-again only hides the confirm and spin-again button group.
        ShowConfirmOrSpinAgainButtons(false);
    }

    public virtual void OnUsePowerupPressed()
    {
        
    }

    protected void ShowConfirmOrSpinAgainButtons(bool show)
    {
        m_confirmOrSpinAgainButtons.SetActive(show);
    }
}
