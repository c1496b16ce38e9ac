/*
 * An inventory item asset, created from the Theme menu, that holds a background object.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Theme/BackgroundTheme")]
public class BackgroundThemeAccessor : InventoryItemAccessor
{
	public GameObject background;
}
