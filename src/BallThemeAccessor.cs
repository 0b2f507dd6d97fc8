/*
 * Inventory item asset, created from the Theme/BallTheme menu, holding a ball object.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Theme/BallTheme")]
public class BallThemeAccessor : InventoryItemAccessor
{
    public GameObject ball;
}
