/*
 * One cell of an inventory grid. Config fills the image and title and switches between the
 * unlocked look and the locked look. Presses reach the stored callback only when the cell is
 * unlocked. Subclasses can change the locked look by overriding SetLocked.
 */
using System;
using Core.Localisation;
using LanneVik;
using UnityEngine;
using UnityEngine.UI;

public class InventoryItemCell : MonoBehaviour
{
	[SerializeField] protected Text m_title;
	[SerializeField] protected GameObject m_titleLockedImage;
	[SerializeField] protected Image m_image;
	[SerializeField] protected GameObject m_lockedObject;
	[SerializeField] protected GameObject m_equippedObject;

	private InventoryItem m_item;
	private InventoryItemAccessor m_info;
	private bool m_unlocked;
	private Action<InventoryItemCell> m_pressedCallback;

	public void Config(InventoryItem item, InventoryItemAccessor info, bool unlocked, Action<InventoryItemCell> pressedCallback)
	{
		m_item = item;
		m_info = info;
		m_unlocked = unlocked;
		m_pressedCallback = pressedCallback;
		// info must be non-null; its image and localised name fill the cell.
		m_image.sprite = info.displayImage;
		m_title.text = TextManager.Get(info.localisationKey);

		if (unlocked)
		{
			m_lockedObject.SetActive(false);
			m_titleLockedImage.SetActive(false);
			m_title.gameObject.SetActive(true);
		}
		else
		{
			// The locked look goes through the virtual method so subclasses can extend it. The
			// unlocked branch above is not virtual.
			SetLocked();
		}
	}

	protected virtual void SetLocked()
	{
		m_lockedObject.SetActive(true);
		m_titleLockedImage.SetActive(true);
		m_title.gameObject.SetActive(false);
	}

	public void SetEquipped(bool equipped)
	{
		// The equipped marker is independent of the lock state.
		m_equippedObject.SetActive(equipped);
	}

	public InventoryItem GetItem()
	{
		return m_item;
	}

	public InventoryItemAccessor GetInfo()
	{
		return m_info;
	}

	public void OnCellPressed()
	{
		// Locked cells swallow presses, so the callback never receives a locked item.
		if (m_unlocked)
		{
			m_pressedCallback(this);
		}
	}
}
