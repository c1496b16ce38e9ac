/*
 * Maps inventory items to theme assets by clientID and stores the equipped item for each category
 * in save data as one JSON object, for example {"ball":"id"}. EquipItem rewrites that object.
 * Equipped lookups fall back to the category's default asset.
 */
using System.Collections;
using Core;
using Core.Utils;
using LanneVik;
using UnityEngine;

public class InventoryItemThemeManager : MonoSingleton<InventoryItemThemeManager>
{
	[SerializeField] private InventoryItemAccessor[] m_items;

	protected override void Init()
	{
	}

	public InventoryItemAccessor GetItemInformation(InventoryItem item)
	{
		return item == null ? null : GetItemInformation(item.clientID);
	}

	public InventoryItemAccessor GetItemInformation(string clientID)
	{
		// Linear search; the first asset with a matching ID wins, so any later duplicates are
		// never returned.
		foreach (InventoryItemAccessor info in m_items)
		{
			if (info.clientID == clientID)
			{
				return info;
			}
		}
		return null;
	}

	public InventoryItemAccessor GetCurrentlyEquippeditemFromCatagory(string category)
	{
		// A category with no saved entry, or one whose saved value is not a string, gives null
		// through `as` before the lookup.
		InventoryItemAccessor equipped = GetItemInformation(LoadEquipped()[category] as string);
		if (equipped != null)
		{
			return equipped;
		}
		// Fallback: the first asset marked default in the category, or null if there is none.
		foreach (InventoryItemAccessor info in m_items)
		{
			if (info.category == category && info.isDefault)
			{
				return info;
			}
		}
		return null;
	}

	public void EquipItem(InventoryItem item)
	{
		InventoryItemAccessor info = GetItemInformation(item);
		Hashtable equipped = LoadEquipped();
		// Only this category's entry is replaced; the other categories keep their saved items. The
		// item must have a matching asset, or info is null.
		equipped[info.category] = info.clientID;
		SaveDataManager.SetString(BucketThemeManager.CURRENT_THEME_SAVE_DATA, JSON.JsonEncode(equipped));
	}

	private Hashtable LoadEquipped()
	{
		// Missing save data reads as "{}". Anything that does not decode to a JSON object gives an
		// empty table, so callers always get a table.
		return JSON.JsonDecode(SaveDataManager.GetString(BucketThemeManager.CURRENT_THEME_SAVE_DATA, "{}")) as Hashtable ?? new Hashtable();
	}
}
