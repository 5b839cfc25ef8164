using System;
using Controllers.EntityControllers.CharacterControllers;
using UnityEngine;

namespace Controllers
{
    /// <summary>
    /// The scene's web. It tells its listeners the cell each time the player steps into a web
    /// cell.
    /// </summary>
    public class WebController : MonoBehaviour
    {
        private Vector2Int lastPosition;

        [field: SerializeField]
        public PlayerController PlayerController { get; set; }

        public event Action<Vector2Int> WebChanged;

        public void FixedUpdate()
        {
            var position = PlayerController.Position;
            if (position != lastPosition && PlayerController.LevelController.HasWeb(position))
            {
                WebChanged?.Invoke(position);
            }
            lastPosition = position;
        }
    }
}
