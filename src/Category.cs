/*
 * Builds one horizontal row of inventory cells for a category. Config sorts the items and adds a
 * cell for each item the theme manager has information for. It then sizes the grid to fit those
 * cells and scrolls back to the start. Refresh forwards to the created cells, so Config must run
 * first.
 */
using System.Collections.Generic;
using Core.Utils;
using EvrarioObjects;
using UnityEngine;
using UnityEngine.UI;

public class Category : BaseBehaviour {
	[SerializeField] GameObject m_itemCellGO;
	[SerializeField] GridLayoutGroup m_grid;
	[SerializeField] Text m_title;
	[SerializeField] ScrollRect m_scrollview;

	List<InventoryItemCell> m_cells;
	List<InventoryItem> m_items;
	ScrollRect m_parentScroll;

	public void Config (List<InventoryItem> items, string title, ScrollRect scroll) {
		m_items = items;
		// List.Sort reorders the caller's list in place.
		m_items.Sort(SortItems);

		m_parentScroll = scroll;

		m_title.text = title;

		if (m_cells == null)
			m_cells = new List<InventoryItemCell>();

		float width = 0;

		for (int i = 0; i < items.Count; i++) {
			var info = MonoSingleton<InventoryItemThemeManager>.Instance.GetItemInformation(items[i]);
			if (info) {
				GameObject o = Instantiate(m_itemCellGO, m_grid.transform);
				InventoryItemCell cell = o.GetComponent<InventoryItemCell>();
				cell.Config(
					items[i],
					m_parentScroll,
					m_scrollview
				);

				width += m_grid.cellSize.x + m_grid.spacing.x;
				m_cells.Add(cell);
			}
		}
		// Each kept cell added its width plus one gap, but n cells need only n-1 gaps; e.g. with
		// cells 100 wide and spacing 10, three cells give 330 - 10 = 320.
		width -= m_grid.spacing.x;

		ResizeRectTransform(width, m_grid.cellSize.y);
		ResetScrollView();
	}

	void ResizeRectTransform (float x, float y) {
		RectTransform r = m_grid.GetComponent<RectTransform>();
		r.sizeDelta = new Vector2(x, y);
	}

	public void Refresh () {
		for (int i = 0; i < m_cells.Count; i++) {
			m_cells[i].Refresh();
		}
	}

	void ResetScrollView () {
		m_scrollview.horizontalNormalizedPosition = 0f;
	}

	/// <summary>
	/// The arguments are swapped in the comparison so the order is descending by unlock state.
	/// </summary>
	static int SortItems (InventoryItem p1, InventoryItem p2) {
		return MonoSingleton<Core.XP.XPManager>.Instance.HasUnlockedThisItem(p2).CompareTo(MonoSingleton<Core.XP.XPManager>.Instance.HasUnlockedThisItem(p1));
	}
}
