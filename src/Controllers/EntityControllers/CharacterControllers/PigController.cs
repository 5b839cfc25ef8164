/*
 * Passive wanderer that never attacks. At random intervals of 1 to 10 seconds it picks a
 * horizontal input of -1, 0 or 1, and it reverses when ground is ahead. It calls no ladder or
 * gravity steps, so vertical motion is left to the physics body's own settings.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Controllers.EntityControllers.CharacterControllers
{
    public class PigController : CharacterController
    {
        /// <summary>
        /// Seconds since the last random choice, compared with interval.
        /// </summary>
        float temp = 0;
        /// <summary>
        /// Starts at 0, so the first tick picks a direction right away.
        /// </summary>
        int interval = 0;

        public void FixedUpdate()
        {
            if (IsDead)
                return;
            UpdateMoveInput();
            UpdateMove();
            UpdateMoveDirection();
            UpdateFlip();
            UpdateAnimator();
            Move();
            temp += Time.fixedDeltaTime;
        }

        private void UpdateMoveInput()
        {
            if(temp >= interval)
            {
                // The integer Random.Range excludes its upper bound, so these give 1..10 seconds
                // and a direction of -1, 0 or 1.
                interval = UnityEngine.Random.Range(1, 11);
                MoveInput.x = UnityEngine.Random.Range(-1, 2);
                temp = 0;
            }
            IsWalking = MoveInput.x != 0;
        }

        /// <summary>
        /// Runs before UpdateMoveDirection, so it checks the cell ahead of the previous tick's
        /// facing. The flipped input is stored and kept until the next random choice.
        /// </summary>
        private void UpdateMove()
        {
            if (IsAttacking)
                return;
            if (LevelController.HasGround(Position + MoveDirection))
                MoveInput.x *= -1;
        }
    }
}
