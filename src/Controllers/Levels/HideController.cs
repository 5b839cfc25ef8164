/*
 * Marks the player hidden while the player's collider overlaps this trigger. Entering calls
 * Hide(true), leaving calls Hide(false), and any collider without a PlayerController is ignored.
 */
using Controllers.EntityControllers.CharacterControllers;
using UnityEngine;

namespace Controllers.Levels
{
    /// <summary>
    /// A hiding place: the player in it is hidden.
    /// </summary>
    public class HideController : MonoBehaviour
    {
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.TryGetComponent(out PlayerController playerController))
            {
                playerController.Hide(true);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.TryGetComponent(out PlayerController playerController))
            {
                playerController.Hide(false);
            }
        }
    }
}
