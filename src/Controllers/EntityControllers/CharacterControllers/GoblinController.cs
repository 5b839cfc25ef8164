/*
 * Melee goblin that pathfinds toward its target and patrols the same way as the archer when it has
 * no destination. If no path is found for more than 5 seconds of failed lookups, it gives up: it
 * shows an angry emote, drops the target and heads home. The tick order matches the other goblins:
 * AI steps, then Attacking, then the patrol override, then the shared movement steps.
 */
using System;
using UnityEngine;

namespace Controllers.EntityControllers.CharacterControllers
{
    [Serializable]
    public class GoblinController : EnemyController
    {
        public void FixedUpdate()
        {
            if (IsDead)
                return;
            UpdateTarget();
            UpdateTargetPosition();
            UpdateNextPosition();
            UpdateMoveInput();
            Attacking();
            UpdateMove();
            UpdateMoveDirection();
            UpdateLadderChecker();
            UpdateClimbing();
            UpdateFlip();
            UpdateAnimator();
            Move();
            Gravity();
        }

        /// <summary>
        /// Seconds of failed path lookups. It grows only on ticks where FindPath returns null and
        /// is reset only when the limit is passed.
        /// </summary>
        float nextPositionIterator;

        /// <summary>
        /// Asks for a step only when there is a destination and no pending step. Each failed tick
        /// adds the fixed step, so with a 0.02 s step the goblin gives up after 251 failed ticks.
        /// </summary>
        protected override void UpdateNextPosition()
        {
            if (TargetPosition != null && NextPosition == null)
            {
                NextPosition = PathfindingSystem.FindPath(EntityType.Goblin, Position, TargetPosition.Value);
                if(NextPosition == null)
                {
                    nextPositionIterator += Time.fixedDeltaTime;
                    if (nextPositionIterator > 5f)
                    {
                        EmotesController.ShowEmotes(AngryEmote);
                        Target = null;
                        TargetPosition = StartPosition;
                        nextPositionIterator = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Patrol rule, used when there is no destination: walk the facing way and reverse at an
        /// obstacle, at a ground cell ahead, or at an edge with no ground or ladder below the cell
        /// ahead.
        /// </summary>
        private void UpdateMove()
        {
            if (!IsAttacking)
            {
                if(TargetPosition == null)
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
