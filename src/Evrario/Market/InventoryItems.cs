/*
 * Declares InventoryItems, an empty class with no state, which InventoryItemManager stores as an
 * override value.
 */
namespace Evrario.Market
{
    public class InventoryItems
    {
        public InventoryItems()
        {
        }
    }
}
