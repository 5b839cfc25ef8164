/*
 * Melee enemy that patrols without pathfinding and attacks what it sees in front of it. Each tick
 * it updates its target by sight, tries an attack and, when not attacking, walks the facing way.
 * It reverses at an obstacle, at a ground cell ahead, or at an edge with no ground or ladder
 * below. It never sets a destination, so a target only makes it run faster and lets it attack. The
 * shared ladder, climbing, move and gravity steps follow.
 */
using UnityEngine;

namespace Controllers.EntityControllers.CharacterControllers
{
    public class SkeletonController: EnemyController
    {
        public void FixedUpdate()
        {
            if (IsDead)
                return;
            UpdateTarget();
            Attacking();
            // While attacking, MoveInput stays as Attacking left it, which is zero.
            if (!IsAttacking)
            {
                MoveInput.x = MoveDirection.x;
                if (LevelController.HasObstacle(Position + MoveDirection) || 
                    LevelController.HasGround(Position + MoveDirection) ||
                    (!LevelController.HasGround(Position + MoveDirection + Vector2Int.down) && !LevelController.HasLadder(Position + MoveDirection + Vector2Int.down)))
                    MoveInput.x *= -1;
            }
            UpdateMoveDirection();
            UpdateLadderChecker();
            UpdateClimbing();
            UpdateFlip();
            UpdateAnimator();
            Move();
            Gravity();
        }

        /// <summary>
        /// Unlike the base version, it ignores hiding, so a hidden character in the ray is still
        /// acquired. It also drops the target as soon as the ray stops hitting it. A target that
        /// died sends the destination home, but this class never moves toward a destination.
        /// </summary>
        protected override void UpdateTarget()
        {
            if (Target != null && Target.IsDead)
            {
                TargetPosition = StartPosition;
                Target = null;
            }

            IsViewPlayer = HasPlayer(out CharacterController player);

            if (Target == null && IsViewPlayer)
            {
                if(ViewPlayerAudioClip != null)
                    source.PlayOneShot(ViewPlayerAudioClip);
                Target = player;
            }
            if(Target != null && !IsViewPlayer)
            {
                Target = null;
            }
            IsRunning = Target != null;
        }
    }
}
