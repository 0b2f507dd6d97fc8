/*
 * Inventory item asset, created from the Theme/CannonTheme menu, holding a cannon object.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Theme/CannonTheme")]
public class CannonThemeAccessor : InventoryItemAccessor
{
    public GameObject cannon;
}
