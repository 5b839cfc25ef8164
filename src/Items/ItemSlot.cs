/*
 * Pairs an item with a count, one by default; InventorySystem keeps one slot per item type.
 */
namespace Items
{
    public class ItemSlot
    {
        public ItemSlot(Item item, int count = 1)
        {
            Item = item;
            Count = count;
        }

        public Item Item { get; set; }
        public int Count { get; set; }
    }
}
