/*
 * Locked inventory cell that still shows its plain title, hiding the locked-title image after base
 * handling.
 */
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class PlinkoInventoryItemCell : InventoryItemCell
{
    #region Methods

    protected override void SetLocked()
    {
        base.SetLocked();

        m_titleLockedImage.SetActive(false);
        m_title.gameObject.SetActive(true);
    }

    #endregion
}
