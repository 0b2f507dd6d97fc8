/*
 * Inventory cell that passes every drag and scroll event to two enclosing scroll views, so a
 * gesture that starts on a cell still moves both the inner and the outer list.
 */
using UnityEngine;
using EvrarioObjects;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InventoryItemCell : InventoryItemCellBase, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
{
	private ScrollRect m_parentScroll;
	private ScrollRect m_grandparentScroll;

	/// <summary>
	/// Must run before any pointer event reaches the cell, because every handler uses both stored
	/// scroll views directly; the inner view always gets each event before the outer one.
	/// </summary>
	public void Config(InventoryItem item, ScrollRect grandparent, ScrollRect parent)
	{
		m_parentScroll = parent;
		m_grandparentScroll = grandparent;
		Config(item);
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		m_parentScroll.OnBeginDrag(eventData);
		m_grandparentScroll.OnBeginDrag(eventData);
	}

	public void OnDrag(PointerEventData eventData)
	{
		m_parentScroll.OnDrag(eventData);
		m_grandparentScroll.OnDrag(eventData);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		m_parentScroll.OnEndDrag(eventData);
		m_grandparentScroll.OnEndDrag(eventData);
	}

	public void OnScroll(PointerEventData data)
	{
		m_parentScroll.OnScroll(data);
		m_grandparentScroll.OnScroll(data);
	}
}
