/*
 * Asset describing one theme item: the ID matched against inventory items, its category, text
 * keys, image, and whether it is that category's fallback.
 */
using UnityEngine;

public class InventoryItemAccessor : ScriptableObject
{
	public string clientID;
	public string category;
	public string localisationKey;
	public string categoryLocalisationKey;
	public Sprite displayImage;
	public bool isDefault;
}
