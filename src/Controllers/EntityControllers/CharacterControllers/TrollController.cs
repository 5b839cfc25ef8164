/*
 * Each physics step the troll patrols along the ground: it updates its target, takes horizontal
 * input from MoveDirection, and reverses at obstacles, walls or ledges. After that it handles
 * ladders and climbing, then moves and applies gravity. Torches it touches are destroyed.
 */
using System;
using UnityEngine;

namespace Controllers.EntityControllers.CharacterControllers
{
    [Serializable]
    public class TrollController : EnemyController
    {
        public void FixedUpdate()
        {
            if (IsDead)
            {
                return;
            }

            UpdateTarget();

            UpdateTargetPosition();

            UpdateMoveInput();

            Attacking(false);

            UpdateMove();

            UpdateMoveDirection();

            UpdateLadderChecker();

            UpdateClimbing();

            UpdateFlip();

            UpdateAnimator();

            Move();

            Gravity();
        }

        protected override void UpdateTarget()
        {
            // A dead target sends the troll back to its start position.
            if (Target != null && Target.IsDead)
            {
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

            // The target is dropped as soon as it leaves view.
            if (Target != null && !IsViewPlayer)
            {
                Target = null;
            }

            IsRunning = Target != null;
        }

        /// <summary>
        /// UpdateMove overwrites this unless attacking, so while attacking this value stands.
        /// </summary>
        protected override void UpdateMoveInput()
        {
            MoveInput.x = MoveDirection.x;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.TryGetComponent(out TorchController torchController))
            {
                // The torch's whole GameObject is removed.
                Destroy(other.gameObject);
            }
        }

        private void UpdateMove()
        {
            if (IsAttacking)
            {
                return;
            }

            MoveInput.x = MoveDirection.x;

            // Example: at (3,2) heading (1,0), it turns if (4,2) holds an obstacle or ground, or
            // if (4,1) has neither ground nor ladder, so it never walks off a ledge.
            if (LevelController.HasObstacle(Position + MoveDirection) ||
                LevelController.HasGround(Position + MoveDirection) ||
                (!LevelController.HasGround(Position + MoveDirection + Vector2Int.down) &&
                 !LevelController.HasLadder(Position + MoveDirection + Vector2Int.down)))
            {
                MoveInput.x *= -1;
            }
        }
    }
}
