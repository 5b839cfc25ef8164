/*
 * Identifies the kind of an item within the Items namespace.
 */
namespace Items
{
    public enum ItemType
    {
        Key,
        Ladder,
        Torch,
        Treasure
    }
}
