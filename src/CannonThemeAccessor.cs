/*
 * An inventory item asset, created from the Theme menu, that holds a cannon object.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Theme/CannonTheme")]
public class CannonThemeAccessor : InventoryItemAccessor
{
	public GameObject cannon;
}
