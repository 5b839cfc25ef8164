/*
 * Counts items per type in a dictionary that holds one slot per item type.
 */
using System.Collections.Generic;
using Items;

namespace Systems
{
    public class InventorySystem
    {
        private readonly Dictionary<ItemType, ItemSlot> inventory = new();

        public void AddItem(Item item, int count = 1) 
        {
            // Dictionary.Add throws ArgumentException when the type is already present, so a type
            // can be added again only after it has been removed.
            inventory.Add(item.Type, new ItemSlot(item, count));
        }

        public void RemoveItem(ItemType itemType) 
        {
            if (!inventory.TryGetValue(itemType, out ItemSlot slot)) 
            {
                return;
            }

            slot.Count--;

            // A missing type is ignored, and a slot is dropped once its count reaches zero.
            if (slot.Count == 0) 
            {
                inventory.Remove(itemType);
            }
        }

        public int GetCount(ItemType itemType) 
        {
            return inventory.TryGetValue(itemType, out ItemSlot slot) 
                ? slot.Count : 0;
        }

        public bool ContainsKey(ItemType key)
        {
            return inventory.ContainsKey(key);
        }
    }
}
