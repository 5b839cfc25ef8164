/*
 * Each step the zombie walks horizontally, turning back only when the next cell holds ground, and
 * chases a player only while one is in view. Unlike the troll, it makes no ledge check and has no
 * gravity step.
 */
using System;

namespace Controllers.EntityControllers.CharacterControllers
{
    [Serializable]
    public class ZombieController : EnemyController
    {
        public void FixedUpdate()
        {
            if (IsDead)
            {
                return;
            }

            UpdateTarget();

            UpdateMoveInput();

            Attacking(false);

            UpdateMove();

            UpdateMoveDirection();

            UpdateFlip();

            UpdateAnimator();

            Move();
        }

        protected override void UpdateTarget()
        {
            if (Target != null && Target.IsDead)
            {
                // A dead target sends the zombie back to its start position.
                TargetPosition = StartPosition;
                Target = null;
            }

            IsViewPlayer = HasPlayer(out var player);
            if (Target == null && IsViewPlayer)
            {
                if (ViewPlayerAudioClip != null)
                {
                    source.PlayOneShot(ViewPlayerAudioClip);
                }

                Target = player;
            }

            if (Target != null && !IsViewPlayer)
            {
                Target = null;
            }

            IsRunning = Target != null;
        }

        protected override void UpdateMoveInput()
        {
            // Input is frozen while attacking.
            if (IsAttacking)
            {
                return;
            }

            MoveInput.x = MoveDirection.x;
        }

        protected void UpdateMove()
        {
            if (IsAttacking)
            {
                return;
            }

            // Only MoveInput is reversed here; UpdateMoveDirection runs next with the reversed
            // value.
            if (LevelController.HasGround(Position + MoveDirection))
            {
                MoveInput.x *= -1;
            }
        }
    }
}
