/*
 * Defines an item asset, created from the editor's Item menu, holding a display name, icon and
 * sound, with a Type that InventorySystem uses as its key.
 */
using System;
using UnityEngine;

namespace Items
{
    [CreateAssetMenu(menuName = "Item")]
    public class Item : ScriptableObject
    {
        [field: SerializeField]
        public ItemType Type { get; set; }

        [field: SerializeField]
        public string Name { get; set; }

        [field: SerializeField]
        public Sprite Icon { get; set; }

        [field: SerializeField]
        public AudioClip AudioClip { get; set; }
    }
}
