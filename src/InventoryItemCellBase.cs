/*
 * Shows one catalogue item as locked or unlocked, as XPManager's HasUnlockedThisItem decides, and
 * acts on a press. An unlocked item is equipped through InventoryItemThemeManager, and a locked
 * one goes to ProductManager.BuyProduct under the item's code. Config must run before Refresh or
 * OnPressed, since both read m_item.
 */
using Core.Events;
using Core.Utils;
using Core.XP;
using Evrario.Market;
using EvrarioObjects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One customisation item. An unlocked item is equipped when pressed; a locked one is bought with
/// coins (its product has the item's code) and equipped once bought.
/// </summary>
public class InventoryItemCellBase : MonoBehaviour
{
	[SerializeField] protected Text m_title;
	[SerializeField] protected GameObject m_titleLockedImage;
	[SerializeField] protected GameObject m_lockedImage;
	[SerializeField] protected GameObject m_equippedImage;

	protected InventoryItem m_item;

	public void Config(InventoryItem item)
	{
		m_item = item;
		InventoryItemAccessor info = MonoSingleton<InventoryItemThemeManager>.Instance.GetItemInformation(item);
		// Falls back to the raw item code when the theme manager has no information for the item.
		m_title.text = info != null ? Core.Localisation.TextManager.Get(info.localisationKey) : item.code;
		Refresh();
	}

	public void Refresh()
	{
		if (MonoSingleton<XPManager>.Instance.HasUnlockedThisItem(m_item))
		{
			SetUnlocked();
		}
		else
		{
			SetLocked();
		}
	}

	protected virtual void SetLocked()
	{
		m_lockedImage.SetActive(true);
		m_titleLockedImage.SetActive(true);
		m_title.gameObject.SetActive(false);
		m_equippedImage.SetActive(false);
	}

	protected virtual void SetUnlocked()
	{
		m_lockedImage.SetActive(false);
		m_titleLockedImage.SetActive(false);
		m_title.gameObject.SetActive(true);
		// Only an unlocked cell can show the equipped mark; SetLocked always hides it.
		m_equippedImage.SetActive(MonoSingleton<InventoryItemThemeManager>.Instance.IsItemEquipped(m_item));
	}

	public void OnPressed()
	{
		if (MonoSingleton<XPManager>.Instance.HasUnlockedThisItem(m_item))
		{
			Equip();
		}
		else
		{
			// Any result other than SUCCESS only redraws the cell from the current unlock state; a
			// success equips the item at once.
			MonoSingleton<ProductManager>.Instance.BuyProduct(m_item.code, (product, result) =>
			{
				if (result == ProductManager.PurchaseResult.SUCCESS)
				{
					Equip();
				}
				else
				{
					Refresh();
				}
			});
		}
	}

	private void Equip()
	{
		MonoSingleton<InventoryItemThemeManager>.Instance.EquipItem(m_item);
		UIEvents.SendItemEquippedEvent();
	}
}
