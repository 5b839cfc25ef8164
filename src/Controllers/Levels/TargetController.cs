using Controllers.EntityControllers.CharacterControllers;
using UnityEngine;

namespace Controllers.Levels
{
    /// <summary>
    /// The marker on the cell that the player digs or puts a ladder into.
    /// </summary>
    public class TargetController : MonoBehaviour
    {
        [field: SerializeField]
        public PlayerController PlayerController { get; set; }

        public void Update()
        {
            transform.position = (Vector2)(PlayerController.Position + PlayerController.MoveDirection + Vector2Int.down);
        }
    }
}
