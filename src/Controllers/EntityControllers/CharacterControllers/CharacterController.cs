/*
 * Shared base for every character: it holds speed, health, ladder and gravity state, and a set of
 * protected per-tick steps that subclasses call from FixedUpdate. The usual order is
 * UpdateMoveDirection, UpdateLadderChecker, UpdateClimbing, UpdateFlip, UpdateAnimator, Move and
 * then Gravity. That order matters because UpdateClimbing reads the two ladder flags, and Move and
 * Gravity both read IsClimbing and those flags. Awake fetches the Rigidbody2D that Move, Gravity
 * and Destroy write to, and Start fills Health from HealthMax. Health changes only through
 * TakeDamage, which is called by attackers and by the fall check in Gravity.
 */
using System;
using UnityEngine;

namespace Controllers.EntityControllers.CharacterControllers
{
    [Serializable]
    public class CharacterController: EntityController
    {
        /// <summary>
        /// Walking speed. GetSpeed uses it whenever IsRunning is false.
        /// </summary>
        [field: SerializeField]
        public float Speed { get; set; }
        /// <summary>
        /// Used instead of Speed while IsRunning is true; IsSlow still divides it by 4.
        /// </summary>
        [field: SerializeField]
        public float RunSpeed { get; set; }
        /// <summary>
        /// When true, GetSpeed divides the chosen speed by 4.
        /// </summary>
        public bool IsSlow { get; set; } = false;

        /// <summary>
        /// When false, the base Move returns before touching the velocity, so the body keeps
        /// whatever velocity it already had.
        /// </summary>
        public bool CanMove { get; set; } = true;
        /// <summary>
        /// Becomes true only through Destroy. Most subclasses stop their FixedUpdate work once it
        /// is set.
        /// </summary>
        public bool IsDead { get; private set; } = false;
        public bool IsClimbing { get; set; } = false;
        public bool IsDigging { get; set; } = false;
        protected bool IsAttacking { get; set; } = false;
        public bool IsWalking { get; set; } = false;
        public bool IsRunning { get; set; } = false;
        public bool IsHide { get; set; } = false;


        [field: SerializeField]
        public GameObject BloodPrefab { get; set; }
        [field: SerializeField]
        public GroundChecker GroundChecker { get; set; }

        /// <summary>
        /// Only UpdateMoveDirection changes it, and only to left or right. Besides facing,
        /// subclasses add it to Position to look one cell ahead.
        /// </summary>
        [field: SerializeField]
        public Vector2Int MoveDirection { get; set; } = Vector2Int.left;
        /// <summary>
        /// Fetched in Awake; Move, Gravity and Destroy need it to be present.
        /// </summary>
        protected Rigidbody2D Body;
        /// <summary>
        /// Per-axis input, usually -1, 0 or 1, coming from the player's input or from AI code.
        /// Move, the animator and the facing step all read it.
        /// </summary>
        protected Vector2 MoveInput = Vector2.zero;

        /// <summary>
        /// With the defaults, gravity scale is 2 while rising or resting and 2 × 2 = 4 while
        /// falling. Downward speed is capped at 18.
        /// </summary>
        public float BaseGravity { get; set; } = 2;
        public float MaxFallSpeed { get; set; } = 18;
        public float FallSpeedMultiplier { get; set; } = 2;

        [field: SerializeField]
        public int HealthMax { get; set; }
        /// <summary>
        /// Set to HealthMax in Start and clamped to 0..HealthMax by TakeDamage.
        /// </summary>
        public int Health { get; private set; }

        [field: SerializeField]
        public int Attack { get; set; }

        [field: SerializeField]
        public AudioClip HitAudioClip { get; set; }

        [field: SerializeField]
        public EmotesController EmotesController { get; set; }

        public override void Awake()
        {
            // The base runs first so that any inherited setup exists before this class adds to it.
            base.Awake();
            Body = GetComponent<Rigidbody2D>();
        }

        public virtual void Start()
        {
            Health = HealthMax;
            // Seeds the last footing so that the first landing is not counted as a fall.
            lastPosition = Position;
        }

        /// <summary>
        /// Clamps health into 0..HealthMax, so a negative damage heals up to the cap. With Health 3
        /// and HealthMax 5, damage 4 gives min(-1, 5) = -1, then max(0, -1) = 0, which triggers
        /// Destroy. Damage -4 gives min(7, 5) = 5. Blood is spawned on every call, whatever the
        /// amount.
        /// </summary>
        public void TakeDamage(int damage)
        {
            Health = Math.Max(0, Math.Min(Health - damage, HealthMax));
            Instantiate(BloodPrefab, transform.position, transform.rotation);
            if(Health == 0)
                Destroy();
            if(HitAudioClip != null)
                source.PlayOneShot(HitAudioClip);
        }

        /// <summary>
        /// Marks the character dead and drops it in place: the animator switches to its death
        /// state, gravity scale becomes 1 and horizontal velocity becomes 0. Calls that pass an
        /// object, such as Destroy(gameObject) in subclasses, still resolve to Unity's
        /// Object.Destroy.
        /// </summary>
        public void Destroy()
        {
            IsDead = true;
            Animator.SetBool("IsDead", IsDead);
            Body.gravityScale = 1f;
            Body.linearVelocityX = 0;
        }

        /// <summary>
        /// A zero x input leaves the direction unchanged, so the character keeps facing its last
        /// way while idle.
        /// </summary>
        protected void UpdateMoveDirection()
        {
            if (MoveInput.x > 0)
                MoveDirection = Vector2Int.right;

            if (MoveInput.x < 0)
                MoveDirection = Vector2Int.left;
        }

        /// <summary>
        /// Both probes sit below the centre: the "up" probe at 0.45 units and the "down" probe at
        /// 0.55 units. Comparing them tells whether the feet are on top of a ladder, at its bottom,
        /// or in its middle.
        /// </summary>
        bool ladderCheckerUp = false;
        bool ladderCheckerDown = false;

        /// <summary>
        /// Must run before UpdateClimbing, Move and Gravity in the same tick, because all three
        /// read these flags.
        /// </summary>
        protected void UpdateLadderChecker()
        {
            ladderCheckerUp = Physics2D.OverlapPoint(
                    new Vector2(transform.position.x, transform.position.y) - new Vector2(0, .45f),
                    LayerMask.GetMask("Ladder"));
            ladderCheckerDown = Physics2D.OverlapPoint(
                    new Vector2(transform.position.x, transform.position.y) - new Vector2(0, .55f),
                    LayerMask.GetMask("Ladder"));
        }

        /// <summary>
        /// The unflipped sprite is used for facing left, and flipX is used for facing right.
        /// </summary>
        protected void UpdateFlip()
        {
            if (MoveDirection == Vector2Int.right)
                SpriteRenderer.flipX = true;
            if (MoveDirection == Vector2Int.left)
                SpriteRenderer.flipX = false;
        }
        protected void UpdateAnimator()
        {
            Animator.SetBool("IsDigging", IsDigging);
            Animator.SetBool("IsAttacking", IsAttacking);
            Animator.SetBool("IsLadder", IsClimbing);
            // Absolute values are sent, so the animator sees how much the character moves on each
            // axis, not which way.
            Animator.SetFloat("X", Mathf.Abs(MoveInput.x));
            Animator.SetFloat("Y", Mathf.Abs(MoveInput.y));
        }

        /// <summary>
        /// Three cases apply when touching a ladder. If only the lower probe hits, the character
        /// stands on the ladder's top and climbs only while pressing down. If both probes hit, it
        /// is inside the ladder and always climbing. If only the upper probe hits, it is at the
        /// ladder's foot and climbs only while pressing up.
        /// </summary>
        protected void UpdateClimbing()
        {
            if(ladderCheckerUp || ladderCheckerDown)
            {
                if (!ladderCheckerUp && ladderCheckerDown)
                {
                    IsClimbing = MoveInput.y < 0f;
                }

                if (ladderCheckerUp && ladderCheckerDown)
                {
                    IsClimbing = true;
                }

                if (ladderCheckerUp && !ladderCheckerDown)
                {
                    IsClimbing = MoveInput.y > 0f;
                }
            }
            else
            {
                IsClimbing = false;
            }
        }

        /// <summary>
        /// Sets velocity directly from MoveInput and leaves physics only the vertical axis. While
        /// attacking or unable to move, it returns early and the previous velocity stands.
        /// </summary>
        protected virtual void Move()
        {
            if (IsAttacking || !CanMove)
                return;
            float speed = GetSpeed();
            if (!IsClimbing)
            {
                if (!ladderCheckerUp && ladderCheckerDown)
                {
                    // While standing on a ladder top without climbing, vertical velocity is forced
                    // to 0. Together with the zero gravity set in Gravity, this lets the character
                    // stand on the ladder.
                    Body.linearVelocity = new Vector2(MoveInput.x * speed, 0);
                }
                else
                {
                    Body.linearVelocity = new Vector2(MoveInput.x * speed, Body.linearVelocityY);
                }
            }
            else
            {
                // Climbing runs at half speed vertically; with speed 4 and y input 1, that is 2
                // units per second upward.
                Body.linearVelocity = new Vector2(MoveInput.x * speed, (MoveInput.y * speed) / 2);
            }
        }

        /// <summary>
        /// Example: with RunSpeed 8, IsRunning set and IsSlow set, the result is 8 / 4 = 2.
        /// </summary>
        protected float GetSpeed()
        {
            float speed = IsRunning ? RunSpeed : Speed;
            if(IsSlow)
                speed /= 4;
            return speed;
        }

        /// <summary>
        /// The cell where the character last stood or climbed. It is compared with the landing cell
        /// for fall damage.
        /// </summary>
        Vector2Int lastPosition;
        /// <summary>
        /// Chooses the gravity scale each tick and applies fall damage on landing. It returns early
        /// in two cases: while climbing, where footing is also updated so a long climb down does no
        /// damage, and on a ladder top, where footing is kept. The speed clamp only limits the
        /// current velocity; gravity keeps acting in the next physics step, for example -25 becomes
        /// -18.
        /// </summary>
        protected void Gravity()
        {
            if (IsClimbing)
            {
                Body.gravityScale = 0;
                lastPosition = Position;
                return;
            }

            if (!ladderCheckerUp && ladderCheckerDown)
            {
                Body.gravityScale = 0;
                return;
            }

            if (Body.linearVelocityY < 0)
            {
                Body.gravityScale = BaseGravity * FallSpeedMultiplier;
                Body.linearVelocity = new Vector2(Body.linearVelocityX, Mathf.Max(Body.linearVelocityY, -MaxFallSpeed));
            }
            else
            {
                Body.gravityScale = BaseGravity;
            }

            // Characters without a GroundChecker never take fall damage.
            if (GroundChecker != null && GroundChecker.IsGrounded)
            {
                // Landing more than 5 cells lower than the last footing costs 1 health; for
                // example, going from y -2 to y -8 hurts.
                if(lastPosition.y - Position.y > 5)
                    TakeDamage(1);
                // Refreshed on every grounded tick, so only the height of one continuous drop
                // counts.
                lastPosition = Position;
            }
        }
    }
}
