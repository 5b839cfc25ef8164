/*
 * Flying enemy that wanders between the preset Positions cells and flies straight toward its
 * destination without pathfinding, since NextPosition is set to TargetPosition directly. It senses
 * characters with a circle cast in all directions that walls do not block. It chases only a
 * character whose cell y is below 0 and gives up once the target reaches y 0 or above. While
 * sensing, it also destroys any torch within one unit ahead. Move sets both axes of velocity and
 * FixedUpdate calls no Gravity or ladder steps.
 */
using Systems;
using UnityEngine;

namespace Controllers.EntityControllers.CharacterControllers
{
    public class GhostController : EnemyController
    {
        /// <summary>
        /// Patrol cells picked at random when there is no target. The array must hold at least one
        /// cell for the random pick to work.
        /// </summary>
        [field: SerializeField]
        public Vector2Int[] Positions { get; set; }

        public void FixedUpdate()
        {
            if (IsDead)
                return;
            UpdateTarget();
            UpdateTargetPosition();

            if(TargetPosition != null)
            {
                // On arrival the destination is cleared, so the next tick's UpdateTargetPosition
                // picks a new patrol cell.
                if (TargetPosition == Position)
                    TargetPosition = null;
                NextPosition = TargetPosition;
            }

            Attacking();
            UpdateMoveInput();
            UpdateMoveDirection();
            UpdateFlip();
            UpdateAnimator();
            Move();
        }

        protected override void UpdateTarget()
        {
            if (Target != null && Target.IsDead)
            {
                TargetPosition = StartPosition;
                Target = null;
            }

            IsViewPlayer = HasPlayer(out CharacterController player);

            // Only characters with a cell y below 0 are chased; a sighting at y 0 or above is
            // ignored.
            if (Target == null && IsViewPlayer)
            {
                if (player.Position.y < 0)
                {
                    if (ViewPlayerAudioClip != null)
                        source.PlayOneShot(ViewPlayerAudioClip);
                    Target = player;
                }
            }
            // Drops the chase as soon as the target's y reaches 0 or above.
            if (Target != null)
            {
                if (Target.Position.y >= 0)
                    Target = null;
            }
            IsRunning = Target != null;
        }

        /// <summary>
        /// The first cast sweeps a circle of radius VisibilityRange over VisibilityRange units,
        /// with only the Player layer in its mask, so walls do not hide characters. The second cast
        /// sweeps a one-unit circle one unit ahead on the GameObject layer, and a torch hit there
        /// is destroyed.
        /// </summary>
        protected override bool HasPlayer(out CharacterController player)
        {
            player = null;
            RaycastHit2D raycastHit2D = Physics2D.CircleCast(
                Position,
                VisibilityRange,
                MoveDirection,
                VisibilityRange,
                LayerMask.GetMask("Player"));
            RaycastHit2D gameObjectCheck = Physics2D.CircleCast(
                Position,
                1,
                MoveDirection,
                1,
                LayerMask.GetMask("GameObject"));
            
            if(raycastHit2D.collider)
            {
                CharacterController characterController = raycastHit2D.collider.GetComponent<CharacterController>();
                if(!characterController.IsDead)
                    player = characterController;
            }

            
            if (gameObjectCheck.collider && gameObjectCheck.collider.TryGetComponent<TorchController>(out TorchController torchController))
            {
                Destroy(gameObjectCheck.collider.gameObject);
            }
            return player;
        }

        /// <summary>
        /// After the base rules, an idle ghost with no destination picks a random patrol cell.
        /// </summary>
        protected override void UpdateTargetPosition()
        {
            base.UpdateTargetPosition();
            if(Target == null)
            {
                if (TargetPosition == null)
                    TargetPosition = Positions[Random.Range(0, Positions.Length)];
            }
        }

        protected override void Move()
        {
            if (IsAttacking)
                return;
            // Uses running speed while chasing, through GetSpeed.
            float speed = GetSpeed();
            Body.linearVelocity = new Vector2(MoveInput.x * speed, MoveInput.y * speed);
        }
    }
}
