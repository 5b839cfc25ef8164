/*
 * Mirrors the player's health and item counts on the HUD. Start creates one icon per point of
 * HealthMax; Unity calls it after the Awake of objects in the loaded scene, so the value
 * LevelController sets from the difficulty is already in place. FixedUpdate then removes icons to
 * match Health and rewrites the torch, ladder and key counters.
 */
using Controllers.EntityControllers.CharacterControllers;
using Items;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Controllers
{
    public class StatusbarController : MonoBehaviour
    {
        private readonly List<GameObject> healthImages = new();

        [field: SerializeField]
        public PlayerController PlayerController { get; set; }

        [field: SerializeField]
        public GameObject HealthPanel { get; set; }

        [field: SerializeField]
        public GameObject HealthImagePrefab { get; set; }

        [field: SerializeField]
        public TMP_Text TorchCounter { get; set; }

        [field: SerializeField]
        public TMP_Text LadderCounter { get; set; }

        [field: SerializeField]
        public TMP_Text KeyCounter { get; set; }

        public void Start()
        {
            for (int i = 0; i < PlayerController.HealthMax; i++)
            {
                healthImages.Add(Instantiate(HealthImagePrefab, HealthPanel.transform));
            }
        }

        public void FixedUpdate()
        {
            // Removes icons from the end and never adds any; with 3 icons and Health 1 the loop
            // runs for i = 2 and 1 and leaves one.
            for (int i = healthImages.Count - PlayerController.Health; i > 0; i--)
            {
                var gameObject = healthImages.Last();
                healthImages.Remove(gameObject);
                Destroy(gameObject);
            }

            // A type missing from the inventory shows as 0.
            TorchCounter.text = PlayerController.InventorySystem.ContainsKey(ItemType.Torch) 
                ? PlayerController.InventorySystem.GetCount(ItemType.Torch).ToString() : "0";
            LadderCounter.text = PlayerController.InventorySystem.ContainsKey(ItemType.Ladder)
                ? PlayerController.InventorySystem.GetCount(ItemType.Ladder).ToString() : "0";
            KeyCounter.text = PlayerController.InventorySystem.ContainsKey(ItemType.Key) 
                ? PlayerController.InventorySystem.GetCount(ItemType.Key).ToString() : "0";
        }
    }
}
