/*
 * Abstract asset holding an item's display and category data, which the theme manager looks up by
 * client ID.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class InventoryItemAccessor : ScriptableObject
{
	public string clientID;
	public string category;
	public string localisationKey;
	public string categoryLocalisationKey;
	public string description;
	public Sprite displayImage;
	public bool isDefault;

}
