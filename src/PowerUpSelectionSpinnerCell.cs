/*
 * One spinner slot: EnableIcon stores a type and turns on only the icon at that index, and
 * GetPowerUpType returns the stored type.
 */
using UnityEngine;
using Core.Utils;

public class PowerUpSelectionSpinnerCell : BaseBehaviour {

    [SerializeField]
    GameObject[] m_powerUpIcons;
	GameManager.PowerUpType m_type;

	public GameManager.PowerUpType GetPowerUpType() {
		return m_type;
	}

    public void EnableIcon(GameManager.PowerUpType type) {
		m_type = type;
        for (int i = 0; i < m_powerUpIcons.Length; ++i) {
            GameObject icon = m_powerUpIcons[i];
            if (icon != null) {
                // Null entries are skipped; a type outside the array leaves every icon off.
                icon.SetActive((int)type == i);
            }
        }
    }
}
