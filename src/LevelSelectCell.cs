/*
 * One level-select button. Init decides whether the cell is locked, and presses report the cell's
 * index only when it is unlocked.
 */
using System;
using Core.Localisation;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectCell : MonoBehaviour
{
	[SerializeField] private Text m_levelText;
	[SerializeField] private GameObject m_lockedObject;

	private int m_index;
	private bool m_locked;
	private Action<int> m_callback;

	public void Init(PlinkoServerObject.Level level, int index, int highestUnlockedLevel, Action<int> callback)
	{
		m_index = index;
		m_callback = callback;
		// highestUnlockedLevel works as a count: with 3, indices 0 to 2 are open and index 3
		// onwards is locked.
		m_locked = index >= highestUnlockedLevel;
		m_levelText.text = string.Format(TextManager.Get("LevelSelect.Level"), index + 1);
		m_lockedObject.SetActive(m_locked);
	}

	public void OnPressed()
	{
		if (!m_locked)
		{
			m_callback(m_index);
		}
	}
}
