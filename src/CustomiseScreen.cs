/*
 * Lists customise items by category, each title followed by cells for the items that are available
 * and unlocked. Pressing a cell equips its item and then re-marks every cell against the current
 * equipped item of its category. Back plays a sound, clears the GameManager customise flag, pops
 * this screen and then calls the callback given to Config.
 */
using System;
using System.Collections.Generic;
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using Core.XP;
using Evrario;
using LanneVik;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class CustomiseScreen : XPBarScreen
{
	[SerializeField] private Transform m_container;
	[SerializeField] private Text m_categoryTitlePrefab;
	[SerializeField] private InventoryItemCell m_cellPrefab;

	private List<InventoryItemCell> m_cells = new List<InventoryItemCell>();
	private Action m_closeCallback;

	protected override void Start()
	{
		base.Start();

		// Categories appear in the order the game settings list them.
		GameSettings.CustomiseCatergies[] categories = GameSettingsManager.Instance.GetGameSettings().xpSystemSettings.customiseSettings;
		foreach (GameSettings.CustomiseCatergies category in categories)
		{
			Text title = Instantiate(m_categoryTitlePrefab, m_container, false);
			title.text = TextManager.Get(category.customiseCategoriesLocalisationName);

			foreach (InventoryItem item in MonoSingleton<XPManager>.Instance.GetAvailableAndUnlockedItems(category.customiseCategories))
			{
				InventoryItemAccessor info = MonoSingleton<InventoryItemThemeManager>.Instance.GetItemInformation(item);
				// Items with no theme information get no cell, which keeps null info out of
				// RefreshEquipped.
				if (info != null)
				{
					InventoryItemCell cell = Instantiate(m_cellPrefab, m_container, false);
					// Every cell shares one press handler, which later reads the item back from
					// the cell.
					cell.Config(item, info, MonoSingleton<XPManager>.Instance.HasUnlockedThisItem(item), OnCellPressed);
					m_cells.Add(cell);
				}
			}
		}

		RefreshEquipped();
	}

	public void Config(Action closeCallback)
	{
		m_closeCallback = closeCallback;
	}

	private void OnCellPressed(InventoryItemCell cell)
	{
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.AUDIO_XP_CUSTOMIZE_ITEM_EQUIPPED);
		MonoSingleton<InventoryItemThemeManager>.Instance.EquipItem(cell.GetItem());
		RefreshEquipped();
	}

	private void RefreshEquipped()
	{
		foreach (InventoryItemCell cell in m_cells)
		{
			InventoryItemAccessor info = cell.GetInfo();
			// A cell is marked equipped when its info is the very object equipped for its
			// category, so only matching entries light up.
			cell.SetEquipped(MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory(info.category) == info);
		}
	}

	public override void OnBackPressed()
	{
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_BACK);
		MonoSingleton<GameManager>.Instance.m_GoToCustomise = false;
		// The screen is popped before the callback runs, so the callback sees the screen below as
		// current.
		PlinkoScreenManager.PopScreen();

		if (m_closeCallback != null)
		{
			m_closeCallback();
		}
	}
}
