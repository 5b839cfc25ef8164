using Controllers.EntityControllers.CharacterControllers;
using Items;
using UnityEngine;

namespace Controllers.Levels
{
    /// <summary>
    /// A pickup. While the player overlaps it, it is what the player can interact with.
    /// </summary>
    public class ItemController : MonoBehaviour, IInteractive
    {
        [field: SerializeField]
        public Item Item { get; set; }

        /// <summary>
        /// Gives the item to the player and removes the pickup.
        /// </summary>
        public void Interact(PlayerController playerController)
        {
            playerController.AddItem(Item);
            playerController.InteractiveGameObject = null;
            Destroy(gameObject);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.TryGetComponent(out PlayerController playerController))
            {
                playerController.InteractiveGameObject = this;
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.TryGetComponent(out PlayerController playerController) && ReferenceEquals(playerController.InteractiveGameObject, this))
            {
                playerController.InteractiveGameObject = null;
            }
        }
    }
}
