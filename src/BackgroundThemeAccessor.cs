/*
 * Inventory item asset, created from the Theme/BackgroundTheme menu, holding a background object.
 */
using UnityEngine;

[CreateAssetMenu(menuName ="Theme/BackgroundTheme")]
public class BackgroundThemeAccessor : InventoryItemAccessor
{
    public GameObject background;
}
