using Controllers.EntityControllers.CharacterControllers;
using UnityEngine;

namespace Controllers.EntityControllers
{
    /// <summary>
    /// Flies straight along MoveDirection at Speed. The player it touches takes Attack as damage;
    /// it is gone on touching the player or ground.
    /// </summary>
    public class ArrowController : CharacterController
    {
        public void FixedUpdate()
        {
            Body.linearVelocity = (Vector2)MoveDirection * Speed;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.TryGetComponent(out PlayerController playerController))
            {
                playerController.TakeDamage(Attack);
                Destroy(gameObject);
            }

            if (other.gameObject.layer == LayerMask.NameToLayer("Ground"))
            {
                Destroy(gameObject);
            }
        }
    }
}
