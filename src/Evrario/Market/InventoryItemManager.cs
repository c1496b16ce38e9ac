/*
 * Loads a theme's offline inventory catalogue into in-memory lists and lookup tables, then answers
 * queries against them. Initialise must run first: it stores the scriptable and builds items by
 * code, groups by objectID, categories by code and a rarity list, then raises the
 * inventory-fetched event. Quantity and purchase methods combine a cached inventory, if present,
 * with pending mutations held by MutationHistoryManager, and purchases go through that manager as
 * transactions.
 */
using System.Collections.Generic;
using LanneVik;
using Evrario.Utils;
using UnityEngine;

namespace Evrario.Market
{
	public class InventoryItemManager : Core.Utils.MonoSingleton<InventoryItemManager>
	{
		private const int INVENTORY_REQUEST_CACHE_TIME = 540000;
		List<InventoryItem> m_inventoryItems;
		Dictionary<string, InventoryItem> m_inventoryItemsByCode;
		Dictionary<string, InventoryGroup> m_inventoryGroups;
		Dictionary<string, InventoryCategory> m_inventoryCategories;
		List<ItemRarity> m_itemRarities;

		InventoryItems m_inventoryItemControl;

		ThemeInventoryScriptable m_themeInventoryScriptable;

		protected override void Init()
		{
		}

		public void Initialise(ThemeInventoryScriptable themeInventoryScriptable)
		{
			m_themeInventoryScriptable = themeInventoryScriptable;

			ProcessOfflineItems();
		}

		private void ProcessOfflineItems()
		{
			// Each collection is copied into a new list, so the stored rarity list does not share
			// its container with the scriptable's inventory container.
			List<InventoryItem> itemList = new List<InventoryItem>(m_themeInventoryScriptable.inventoryContainer.inventoryItems);
			List<InventoryGroup> groupList = new List<InventoryGroup>(m_themeInventoryScriptable.inventoryContainer.inventoryGroups);
			List<InventoryCategory> categoryList = new List<InventoryCategory>(m_themeInventoryScriptable.inventoryContainer.inventoryCategories);
			List<ItemRarity> rarityList = new List<ItemRarity>(m_themeInventoryScriptable.inventoryContainer.inventoryRarities);

			m_inventoryItems = new List<InventoryItem>();
			m_inventoryItemsByCode = new Dictionary<string, InventoryItem>();

			for (int i = 0; i < itemList.Count; i++)
			{
				InventoryItem item = itemList[i];

				if (item != null)
				{
					m_inventoryItems.Add(item);
					// Dictionary.Add throws on a repeated or null key, so item codes in the
					// container must be unique and non-null.
					m_inventoryItemsByCode.Add(item.code, item);
				}
			}

			m_inventoryGroups = new Dictionary<string, InventoryGroup>();

			for (int i = 0; i < groupList.Count; i++)
			{
				InventoryGroup group = groupList[i];

				if (group != null)
				{
					m_inventoryGroups.Add(group.objectID, group);
				}
			}

			m_inventoryCategories = new Dictionary<string, InventoryCategory>();

			for (int i = 0; i < categoryList.Count; i++)
			{
				InventoryCategory category = categoryList[i];

				if (category != null)
				{
					m_inventoryCategories.Add(category.code, category);
				}
			}

			// All lookups are built before the event fires, so listeners reacting to it can query
			// a fully populated catalogue.
			m_itemRarities = rarityList;

			EvrarioEvents.SendInventoryItemsFetchedEvent();
		}

		public void SetInventoryItemControlOverride(InventoryItems items)
		{
			// A null argument is ignored and leaves any earlier control in place.
			if (items != null)
			{
				m_inventoryItemControl = items;
			}
		}

		public InventoryItems GetInventoryItemControl()
		{
			return m_inventoryItemControl;
		}

		Inventory GetInventoryObjectFromCache()
		{
			return null;
		}

		public bool HasPurchasedProduct(Product product)
		{
			// The result is true as soon as one of the product's item codes has a positive balance
			// in the cached inventory; a null or empty code list gives false.
			List<string> itemCodes = product.GetInventoryItemCodes();

			Inventory inventory = GetInventoryObjectFromCache();

			if (inventory != null && itemCodes != null && itemCodes.Count > 0)
			{
				foreach (string itemCode in itemCodes)
				{
					int quantity = inventory.GetInventoryItemBalance(itemCode);

					if (quantity > 0)
					{
						return true;
					}
				}
			}

			return false;
		}

		public List<InventoryItem> GetInventoryItemsByCategory(string categoryCode)
		{
			List<InventoryItem> items = new List<InventoryItem>();

			if (m_inventoryItems != null)
			{
				// The indexer throws KeyNotFoundException for a category code that was not loaded,
				// rather than returning an empty list.
				InventoryCategory category = m_inventoryCategories[categoryCode];

				foreach (InventoryItem item in m_inventoryItems)
				{
					if (item.categoryID == category.objectID)
					{
						items.Add(item);
					}
				}
			}

			return items;
		}

		public List<InventoryItem> GetInventoryItemsByRarity(string rarity)
		{
			List<InventoryItem> items = new List<InventoryItem>();

			if (m_inventoryItems != null)
			{
				ItemRarity itemRarity = null;
				// The scan does not stop early, so if several rarities share a code the last one
				// wins; the requested code must exist among the loaded rarities.
				foreach (ItemRarity r in m_itemRarities)
				{
					if (r.code == rarity)
					{
						itemRarity = r;
					}
				}

				foreach (InventoryItem item in m_inventoryItems)
				{
					if (item.itemRarityID == itemRarity.objectID)
					{
						items.Add(item);
					}
				}
			}

			return items;
		}

		public string GetCategoryCode(string categoryID)
		{
			string categoryCode = string.Empty;

			// Categories are keyed by code, so finding one by objectID needs this full scan; the
			// last match wins and an unknown ID gives an empty string.
			foreach (KeyValuePair<string, InventoryCategory> kvCategory in m_inventoryCategories)
			{
				InventoryCategory category = kvCategory.Value;
				if (category.objectID == categoryID)
				{
					categoryCode = category.code;
				}
			}

			return categoryCode;
		}

		public InventoryItem GetInventoryItemWithClientID(string clientID)
		{
			if (m_inventoryItems != null)
			{
				foreach (InventoryItem item in m_inventoryItems)
				{
					if (item.clientID == clientID)
					{
						return item;
					}
				}
			}

			return null;
		}

		public int GetPlayerInventoryQuantityOfInventoryItem(InventoryItem invItem)
		{
			int quantity = 0;

			// The result is the cached balance plus the pending mutation, e.g. a balance of 3 and
			// a mutation of -1 give 2; with no cached inventory only the mutation counts.
			Inventory inventory = GetInventoryObjectFromCache();

			if (inventory != null && inventory.balances.ContainsKey(invItem.code))
			{
				quantity = inventory.balances[invItem.code];
			}

			quantity += MutationHistoryManager.Instance.GetInventoryMutation(invItem.code);
			return quantity;
		}

		public InventoryItem GetInventoryItem(string code)
		{
			if (m_inventoryItemsByCode != null && m_inventoryItemsByCode.ContainsKey(code))
			{
				return m_inventoryItemsByCode[code];
			}
			return null;
		}


		public ItemRarity GetInventoryItemRarietyWithClientID(string clientID)
		{
			if (m_inventoryItems != null)
			{
				foreach (InventoryItem item in m_inventoryItems)
				{
					if (item.clientID == clientID)
					{
						// Returns the rarity of the first item with this clientID; if that item's
						// rarity is not found, later items with the same clientID are still
						// checked.
						foreach (ItemRarity rarity in m_itemRarities)
						{
							if (item.itemRarityID == rarity.objectID)
							{
								return rarity;
							}
						}
					}
				}
			}

			return null;
		}

		public InventoryGroup GetInventoryItemGroupWithGroupID(string groupID)
		{
			// Keys are group objectIDs, so this scan gives the same result as a key lookup; unlike
			// the item queries it has no null guard and needs Initialise to have run.
			foreach (KeyValuePair<string, InventoryGroup> kvGroup in m_inventoryGroups)
			{
				if (groupID == kvGroup.Key)
				{
					return kvGroup.Value;
				}
			}

			return null;
		}

		public List<InventoryItem> GetInventoryItems()
		{
			// The manager's own list is returned, so changes made by a caller alter the catalogue
			// every later query sees.
			return m_inventoryItems;
		}

		public void PurchaseInventoryItemsFromProduct(Product product)
		{
			if (product.sideEffects != null)
			{
				for (int sideEffectCount = 0; sideEffectCount < product.sideEffects.Length; sideEffectCount++)
				{
					Product.SideEffect s = product.sideEffects[sideEffectCount];

					if (s != null)
					{
						// Each non-null side effect becomes one transaction of its quantity on its
						// related code, applied in array order.
						Core.Utils.MonoSingleton<MutationHistoryManager>.Instance.DoInventoryTransaction(s.relatedCode, s.quantity);
					}
				}
			}
		}
	}
}
