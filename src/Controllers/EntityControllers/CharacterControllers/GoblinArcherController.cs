/*
 * Ranged goblin that pathfinds toward its target and shoots arrows. Attacking runs with
 * spawnObject, so a shot spawns an arrow unless the goblin is climbing, in which case it hits in
 * melee. With no destination, UpdateMove takes over the horizontal input and patrols. Because
 * UpdateMoveInput and Attacking run before UpdateMove, and UpdateMoveDirection after it, the
 * patrol choice sets the facing for this tick. The shared ladder, climbing, move and gravity steps
 * follow.
 */
using System;
using UnityEngine;

namespace Controllers.EntityControllers.CharacterControllers
{
    [Serializable]
    public class GoblinArcherController : EnemyController
    {
        [field: SerializeField]
        public GameObject Arrow { get; set; }

        public void FixedUpdate()
        {
            if (IsDead)
                return;
            UpdateTarget();
            UpdateTargetPosition();
            UpdateNextPosition();
            UpdateMoveInput();
            Attacking(spawnObject: true);
            UpdateMove();
            UpdateMoveDirection();
            UpdateLadderChecker();
            UpdateClimbing();
            UpdateFlip();
            UpdateAnimator();
            Move();
            Gravity();
        }

        protected override void UpdateNextPosition()
        {
            if (TargetPosition != null && NextPosition == null)
            {
                // Requests a step with the archer's movement rules; a null result leaves the
                // goblin without a step until a later tick.
                NextPosition = PathfindingSystem.FindPath(EntityType.GoblinArcher, Position, TargetPosition.Value);
            }
        }

        /// <summary>
        /// Places the arrow one unit ahead in the facing direction and gives it the same direction.
        /// </summary>
        protected override void SpawnObject()
        {
            Vector3 position = transform.position + new Vector3(MoveDirection.x, MoveDirection.y);
            GameObject arrowObject = Instantiate(Arrow, position, transform.rotation);
            ArrowController arrowController = arrowObject.GetComponent<ArrowController>();
            arrowController.MoveDirection = MoveDirection;
        }

        /// <summary>
        /// Patrols by walking the facing way and reversing in three cases: the cell ahead holds an
        /// obstacle, the cell ahead is ground, or the cell below it has neither ground nor ladder.
        /// Facing right at (4,-3) with (5,-4) empty, x becomes -1, and UpdateMoveDirection then
        /// turns the goblin left.
        /// </summary>
        private void UpdateMove()
        {
            if (!IsAttacking)
            {
                if (TargetPosition == null)
                {
                    MoveInput.x = MoveDirection.x;
                    if (LevelController.HasObstacle(Position + MoveDirection) || 
                        LevelController.HasGround(Position + MoveDirection) ||
                        (!LevelController.HasGround(Position + MoveDirection + Vector2Int.down) && !LevelController.HasLadder(Position + MoveDirection + Vector2Int.down)))
                        MoveInput.x *= -1;
                }
            }
        }
    }
}
