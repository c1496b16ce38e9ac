/*
 * An inventory item asset, created from the Theme menu, that holds a ball object.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Theme/BallTheme")]
public class BallThemeAccessor : InventoryItemAccessor
{
	public GameObject ball;
}
