/*
 * Each physics step, the spider refreshes its chase target, then picks a goal: the oldest queued
 * web position first, else its start position when it is more than 0.2 units away. A path step for
 * the goal comes from PathfindingSystem. The goal is dropped on arrival or when no path exists,
 * which lets the next queued cell be taken. The queue is filled through the WebChanged
 * subscription made in Start, is ignored while a target exists, and is cleared when one appears.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Controllers.EntityControllers.CharacterControllers
{
    /// <summary>
    /// Moves freely in two axes over web tiles, chasing only players below row 0 and otherwise
    /// visiting web positions queued by the web's change events.
    /// </summary>
    [System.Serializable]
    public class SpiderController : EnemyController
    {
        [field: SerializeField] public WebController WebController { get; set; }

        /// <summary>
        /// Queue of web cells with no duplicates, consumed oldest first by GetNextPosition.
        /// </summary>
        private List<Vector2Int> positions = new();

        public override void Start()
        {
            base.Start();
            // Web changes raised before this subscription are never queued.
            WebController.WebChanged += AddPosition;
        }

        public void FixedUpdate()
        {
            if (IsDead)
            {
                return;
            }

            UpdateTarget();

            UpdatePositions();

            // This runs before the start-position fallback, so queued web cells take priority over
            // returning home.
            GetNextPosition();

            // Example: with no target, an empty queue and the spider 1 unit from StartPosition,
            // the goal becomes StartPosition; within 0.2 units it stays idle.
            if (Target == null && !TargetPosition.HasValue && Vector2.Distance(transform.position, StartPosition) > 0.2f)
            {
                TargetPosition = StartPosition;
            }

            UpdateTargetPosition();

            UpdateNextPosition();

            // Clearing the goal on arrival lets the next step pop the next queued position.
            if (TargetPosition != null && Vector2.Distance(transform.position, TargetPosition.Value) < 0.2f)
            {
                TargetPosition = null;
            }

            UpdateMoveInput();

            Attacking(false);

            UpdateFlip();

            UpdateAnimator();

            Move();

            // Rotation follows this step's input, after velocity is set.
            UpdateRotation();
        }

        protected override void UpdateTarget()
        {
            base.UpdateTarget();

            // A chased player who reaches row 0 or above is abandoned.
            if (Target != null && Target.Y >= 0)
            {
                Target = null;
            }
        }

        protected override bool HasPlayer(out CharacterController player)
        {
            player = null;

            // A circle of radius VisibilityRange is swept VisibilityRange along MoveDirection on
            // the Player layer, and only the first hit is checked.
            var raycastHit2D = Physics2D.CircleCast(
                Position,
                VisibilityRange,
                MoveDirection,
                VisibilityRange,
                LayerMask.GetMask("Player")
            );

            if (raycastHit2D.collider)
            {
                var controller = raycastHit2D.collider.GetComponent<CharacterController>();
                // A player on row 0 or above is not seen, so the base rule never takes the target
                // that UpdateTarget would drop.
                if (!controller.IsDead && controller.Y < 0)
                {
                    player = controller;
                }
            }

            // Unity's implicit bool conversion makes this true only when a qualifying player was
            // found.
            return player;
        }

        protected override void UpdateNextPosition()
        {
            if (!TargetPosition.HasValue)
            {
                return;
            }

            // A path is computed only when no step is pending.
            if (!NextPosition.HasValue)
            {
                NextPosition = PathfindingSystem.FindPath(EntityType.Spider, Position, TargetPosition.Value);

                if (!NextPosition.HasValue)
                {
                    // An unreachable goal is dropped, so the next step can take another queued
                    // cell.
                    TargetPosition = null;
                }
            }
        }

        protected override void Move()
        {
            if (IsAttacking)
            {
                return;
            }

            var speed = GetSpeed();

            // Both axes are set from MoveInput with no gravity term, so vertical movement comes
            // only from input.
            Body.linearVelocity = new Vector2(
                MoveInput.x * speed,
                MoveInput.y * speed
            );
        }

        private void AddPosition(Vector2Int position)
        {
            // Web events are ignored while chasing.
            if (Target != null)
            {
                return;
            }

            if (!positions.Contains(position))
            {
                positions.Add(position);
            }
        }

        private void UpdatePositions()
        {
            if (Target != null)
            {
                positions.Clear();
            }
        }

        private void GetNextPosition()
        {
            if (!TargetPosition.HasValue)
            {
                // First() takes the oldest entry, so the queue is handled in arrival order.
                TargetPosition = positions.Any()
                    ? positions.First()
                    : null;

                if (TargetPosition.HasValue)
                {
                    positions.Remove(TargetPosition.Value);
                }
            }
        }

        private void UpdateRotation()
        {
            if (MoveInput != Vector2.zero)
            {
                // The sprite's up axis turns toward the movement direction at up to 720 degrees
                // per second; at a 0.02 s step that is 14.4 degrees.
                var targetRotation = Quaternion.LookRotation(Vector3.forward, MoveInput);
                transform.rotation = Quaternion.RotateTowards(
                    transform.rotation,
                    targetRotation,
                    720 * Time.fixedDeltaTime
                );
            }
        }
    }
}
