/*
 * Fills one table row with a fixed number of inventory item slots. Each slot shows an item cell
 * while items remain in the list, and a tinted placeholder image once the list has run out.
 */
using System.Collections.Generic;
using EvrarioObjects;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

public class CustomiseMonoCategoryCell : TableViewCell
{
    [SerializeField]
    private InventoryItemCellBase m_cellModel;

    [SerializeField]
    private Transform             m_container;

    private InventoryItemCellBase[]          m_itemCells;

    private GameObject[] m_dummy;

    [SerializeField]
    private Color m_dummyColor;

    public void Init(int firstIndex, int nCells, List<InventoryItem> inventoryItems)
    {
        // Item cells and placeholders are built on the first Init only and reused whenever the row
        // is recycled, so later calls must pass the same nCells as the first.
        if (m_itemCells == null)
        {
            m_itemCells = new InventoryItemCellBase[nCells];
            m_dummy = new GameObject [nCells];
            for (int i = 0; i < nCells; ++i)
            {
                m_itemCells[i] = Instantiate(m_cellModel, m_container);
                m_dummy[i] = new GameObject();
                m_dummy[i].AddComponent<Image>().color = m_dummyColor;
                m_dummy[i].name = "DummyObject";
                m_dummy[i].transform.parent = m_container;
            }
        }

        for (int i = 0; i < nCells; ++i)
        {
            // Example: firstIndex 8, nCells 4 and 10 items fill slots 0 and 1 with items 8 and 9,
            // and slots 2 and 3 with placeholders.
            int cellIndex = firstIndex + i;

            if(cellIndex < inventoryItems.Count)
            {
                m_itemCells[i].gameObject.SetActive(true);
                m_dummy[i].SetActive(false);

                m_itemCells[i].Config(inventoryItems[cellIndex]);

            }
            else
            {
                m_itemCells[i].gameObject.SetActive(false);
                m_dummy[i].SetActive(true);
            }
        }
    }
}
