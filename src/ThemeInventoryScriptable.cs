/*
 * Holds the theme inventory as an asset made from the Themes menu: one serializable container of
 * item, category, rarity and group arrays, which the bootstrap passes to InventoryItemManager at
 * startup.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "ThemeInventoryScriptable", menuName = "Themes/ThemeInventoryScriptable", order = 1)]
public class ThemeInventoryScriptable : ScriptableObject
{
    public InventoryContainer inventoryContainer;
}

[Serializable]
public class InventoryContainer
{
    public LanneVik.InventoryItem[]     inventoryItems;
    public LanneVik.InventoryCategory[] inventoryCategories;

    public LanneVik.ItemRarity[]        inventoryRarities;
    public LanneVik.InventoryGroup[]    inventoryGroups;
}
