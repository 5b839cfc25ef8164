/*
 * Homing projectile cast by the goblin wizard, which sets its Target at spawn. It skips
 * UpdateTarget, forces IsViewPlayer true and follows pathfinder steps toward its target's cell.
 * Attacking without spawnObject deals melee damage, so reaching AttackRange is a hit, after which
 * the fireball removes itself. It also removes itself after LifeTime seconds. It uses no ladder or
 * gravity steps, and its own Move ignores running and slowing.
 */
using Systems;
using UnityEngine;

namespace Controllers.EntityControllers.CharacterControllers
{
    public class FireballController : EnemyController
    {
        /// <summary>
        /// Lifetime in seconds, counted by tmp through the fixed step.
        /// </summary>
        [field: SerializeField]
        public int LifeTime { get; set; }

        float tmp = 0;
        public void FixedUpdate()
        {
            if (tmp >= LifeTime)
            {
                // Unity destroys the object at the end of the frame, so the rest of this tick
                // still runs.
                Destroy(gameObject);
            }
            // Forced on because the fireball never looks for its target; Attacking needs it to be
            // true.
            IsViewPlayer = true;
            UpdateTargetPosition();
            UpdateNextPosition();
            UpdateMoveInput();
            Attacking();

            // Being in the attack state here means the damage was just dealt.
            if (IsAttacking)
            {
                Destroy(gameObject);
            }


            UpdateMoveDirection();
            UpdateFlip();
            UpdateAnimator();
            Move();
            tmp += Time.fixedDeltaTime;
        }

        /// <summary>
        /// Moves straight at Speed on both axes, with no slowing, running or climbing rules.
        /// </summary>
        protected override void Move()
        {
            if (IsAttacking)
                return;
            Body.linearVelocity = new Vector2(MoveInput.x * Speed, MoveInput.y * Speed);
        }

        protected override void UpdateNextPosition()
        {
            if(TargetPosition != null && NextPosition == null)
            {
                // Requests a step with the fireball's own movement rules.
                NextPosition = PathfindingSystem.FindPath(EntityType.Fireball, Position, TargetPosition.Value);
            }
        }
    }
}
