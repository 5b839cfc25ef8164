/*
 * Holds only an inspector reference to the player and has no behaviour of its own.
 */
using Controllers.EntityControllers.CharacterControllers;
using UnityEngine;

namespace UI
{
    public class HealthPanel : MonoBehaviour
    {
        [field: SerializeField]
        public PlayerController PlayerController { get; set; }
    }
}
