/*
 * Explains a power-up: Init picks a localised title and description for the given type and shows
 * its sprite, and Continue removes the panel through the FTUE manager and records that power-up as
 * seen in save data.
 */
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpDescriptionFTUE : MonoBehaviour
{
    [SerializeField]
    private Text m_title;

    [SerializeField]
    private Text m_desc;

    /// <summary>
    /// Indexed by position: 0 bumper, 1 XL basket, 2 explosive, 3 extra aim, 4 laser, 5 shotgun, 6
    /// no budge; at least seven entries are needed or the no-budge case throws, and only the chosen
    /// sprite is switched on.
    /// </summary>
    [SerializeField]
    private GameObject[] m_powerUpSprites;

    /// <summary>
    /// Kept from Init so that Continue saves the same power-up that was explained.
    /// </summary>
    private GameManager.PowerUpType m_powerUp;

    public void Init(GameManager.PowerUpType powerUp)
    {
        m_powerUp = powerUp;

        switch (m_powerUp)
        {
            case GameManager.PowerUpType.BASKET_BUMPER:
                m_title.text = Core.Localisation.TextManager.Get("FTUEPowerUp.BumperTitle");
                m_desc.text = Core.Localisation.TextManager.Get("FTUEPowerUp.BumperDesc");
                m_powerUpSprites[0].SetActive(true);
                break;
            case GameManager.PowerUpType.BASKET_XL:
                m_title.text = Core.Localisation.TextManager.Get("FTUEPowerUp.XLTitle");
                m_desc.text = Core.Localisation.TextManager.Get("FTUEPowerUp.XLDesc");
                m_powerUpSprites[1].SetActive(true);
                break;
            case GameManager.PowerUpType.CANNON_EXPLOSIVE:
                m_title.text = Core.Localisation.TextManager.Get("FTUEPowerUp.ExplosiveTitle");
                m_desc.text = Core.Localisation.TextManager.Get("FTUEPowerUp.ExplosiveDesc");
                m_powerUpSprites[2].SetActive(true);
                break;
            case GameManager.PowerUpType.CANNON_EXTRA_AIM:
                m_title.text = Core.Localisation.TextManager.Get("FTUEPowerUp.ExtraAimTitle");
                m_desc.text = Core.Localisation.TextManager.Get("FTUEPowerUp.ExtraAimDesc");
                m_powerUpSprites[3].SetActive(true);
                break;
            case GameManager.PowerUpType.CANNON_LASER:
                m_title.text = Core.Localisation.TextManager.Get("FTUEPowerUp.LaserTitle");
                m_desc.text = Core.Localisation.TextManager.Get("FTUEPowerUp.LaserDesc");
                m_powerUpSprites[4].SetActive(true);
                break;
            case GameManager.PowerUpType.CANNON_SHOTGUN:
                m_title.text = Core.Localisation.TextManager.Get("FTUEPowerUp.ShotgunTitle");
                m_desc.text = Core.Localisation.TextManager.Get("FTUEPowerUp.ShotgunDesc");
                m_powerUpSprites[5].SetActive(true);
                break;
            case GameManager.PowerUpType.NO_BUDGE:
                m_title.text = Core.Localisation.TextManager.Get("FTUEPowerUp.NoBudgeTitle");
                m_desc.text = Core.Localisation.TextManager.Get("FTUEPowerUp.NoBudgeDec");
                m_powerUpSprites[6].SetActive(true);
                break;
            // Any other type falls back to the bumper text and sprite 0, so it looks the same as
            // BASKET_BUMPER.
            default:
                m_title.text = Core.Localisation.TextManager.Get("FTUEPowerUp.BumperTitle");
                m_desc.text = Core.Localisation.TextManager.Get("FTUEPowerUp.BumperDesc");
                m_powerUpSprites[0].SetActive(true);
                break;
        }
    }

    public void OnContinuePressed()
    {
        // Removing the panel comes before saving, so the seen flag is written only once the player
        // dismisses it.
        FTUEManager.Instance.RemovePowerUpDescFTUE();
        MonoSingleton<SaveHelpers>.Instance.SetViewedPowerUpFTUE(m_powerUp);
    }
}
