/*
 * Ranged goblin that pathfinds toward its target and casts fireballs. The fireball is handed the
 * wizard's Target and homes in on it by itself. Attacking(true) spawns a fireball unless the
 * wizard is climbing, in which case it hits in melee. With no destination, UpdateMove patrols by
 * walking the facing way and turning at obstacles, walls and unsupported edges. The tick order
 * matches the other goblins, so the patrol choice sets this tick's facing.
 */
using UnityEngine;

namespace Controllers.EntityControllers.CharacterControllers
{
    public class GoblinWizardController : EnemyController
    {
        [field: SerializeField]
        public GameObject Fireball { get; set; }

        public void FixedUpdate()
        {
            if (IsDead)
                return;
            UpdateTarget();
            UpdateTargetPosition();
            UpdateNextPosition();
            UpdateMoveInput();
            Attacking(true);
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
                // Requests a step with the wizard's movement rules.
                NextPosition = PathfindingSystem.FindPath(EntityType.GoblinWizard, Position, TargetPosition.Value);
            }
        }

        /// <summary>
        /// Same patrol rule as the other goblins. It only acts when not attacking and with no
        /// destination.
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

        float reload;
        int interval;

        protected override void SpawnObject()
        {
            // Spawns the fireball at the cell ahead, using cell coordinates as its world position,
            // and gives it this wizard's Target to chase.
            Instantiate(Fireball, (Vector2)(Position + MoveDirection), transform.rotation).GetComponent<FireballController>().Target = Target;
        }
    }
}
