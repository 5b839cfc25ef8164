/*
 * Abstract base for AI enemies that see, chase and attack a character. Subclasses call
 * UpdateTarget to pick up or drop a Target by sight, UpdateTargetPosition to turn that Target into
 * a cell, and UpdateNextPosition, which each subclass overrides to ask its PathfindingSystem for
 * one step. They then call UpdateMoveInput to turn that step into per-axis input, and Attacking to
 * strike on a cooldown. These steps share Target, TargetPosition, NextPosition, IsViewPlayer and
 * the cooldown timer, so their order within a tick decides what each one sees. A null
 * TargetPosition means no destination, and subclasses then patrol instead.
 */
using Systems;
using UnityEngine;

namespace Controllers.EntityControllers.CharacterControllers
{
    public abstract class EnemyController: CharacterController
    {
        /// <summary>
        /// The character being chased. It is dropped when it dies, hides out of sight, or a
        /// subclass rule says so.
        /// </summary>
        public CharacterController Target { get; set; }
        [field: SerializeField]
        public float AttackRange { get; set; }
        [field: SerializeField]
        public float VisibilityRange { get; set; }
        /// <summary>
        /// The cell the enemy is heading for. It is set to the target's cell, to the last seen cell
        /// of a hiding target, or to StartPosition to go home.
        /// </summary>
        protected Vector2Int? TargetPosition;
        /// <summary>
        /// One step returned by the pathfinder. UpdateMoveInput clears it on arrival, which lets
        /// UpdateNextPosition ask for the following step.
        /// </summary>
        protected Vector2Int? NextPosition;

        [field: SerializeField]
        public float Cooldown { get; set; }
        /// <summary>
        /// Seconds since the last attack. It grows by the fixed step on every Attacking call that
        /// does not attack, so with Cooldown 1 and a 0.02 s step, an attack needs 50 ticks.
        /// </summary>
        float temp = 0;

        [field: SerializeField]
        public AudioClip ViewPlayerAudioClip { get; set; }

        /// <summary>
        /// Refreshed by UpdateTarget and required by Attacking.
        /// </summary>
        protected bool IsViewPlayer { get; set; } = false;

        /// <summary>
        /// Home cell recorded in Start. The enemy returns here after losing a dead target.
        /// </summary>
        protected Vector2Int StartPosition;

        protected PathfindingSystem PathfindingSystem;

        [field: SerializeField]
        public Sprite AngryEmote { get; set; }
        [field: SerializeField]
        public Sprite QuestionEmote { get; set; }
        [field: SerializeField]
        public Sprite ErrorEmote { get; set; }

        public override void Awake()
        {
            base.Awake();
            // Built after base.Awake, using the inherited LevelController.
            PathfindingSystem = new PathfindingSystem(LevelController);
        }

        public override void Start()
        {
            base.Start();
            StartPosition = Position;
        }

        /// <summary>
        /// Handles a dead target first: the enemy heads home and clears the target. It then
        /// acquires a seen, non-hiding character, plays the sighting sound and runs while it has a
        /// target. A target that hides while the ray no longer hits it is dropped, the enemy goes
        /// to its last cell, and a question emote is shown. A hiding target that is still in the
        /// ray is kept.
        /// </summary>
        protected virtual void UpdateTarget()
        {
            if(Target != null && Target.IsDead)
            {
                TargetPosition = StartPosition;
                Target = null;
            }

            IsViewPlayer = HasPlayer(out CharacterController player);

            if (Target == null && IsViewPlayer && !player.IsHide)
            {
                if(ViewPlayerAudioClip != null)
                    source.PlayOneShot(ViewPlayerAudioClip);
                Target = player;
            }

            if (Target != null && Target.IsHide && !IsViewPlayer)
            {
                TargetPosition = Target.Position;
                Target = null;
                EmotesController.ShowEmotes(QuestionEmote);
            }

            IsRunning = Target != null;
        }

        /// <summary>
        /// Once the enemy is back at StartPosition with no target, the destination is cleared so
        /// patrol can resume.
        /// </summary>
        protected virtual void UpdateTargetPosition()
        {
            if (Target != null)
                TargetPosition = Target.Position;
            if (Target == null && TargetPosition == StartPosition && Position == StartPosition)
                TargetPosition = null;
        }

        /// <summary>
        /// Casts a ray along the facing direction up to VisibilityRange. Ground is in the mask, so
        /// walls block sight. The out character is converted to bool through Unity's object check,
        /// so only a live, non-dead hit counts as seen.
        /// </summary>
        protected virtual bool HasPlayer(out CharacterController player)
        {
            player = null;
            RaycastHit2D raycastHit2D = Physics2D.Raycast(
                    transform.position,
                    MoveDirection,
                    VisibilityRange,
                    LayerMask.GetMask("Player", "Ground"));
            if (raycastHit2D.collider && raycastHit2D.collider.TryGetComponent<CharacterController>(out CharacterController characterController) && !characterController.IsDead)
            {
                player = characterController;
            }
            return player;
        }

        /// <summary>
        /// With the target in sight and within AttackRange once the cooldown has elapsed, it resets
        /// the timer, drops the destination and either spawns a projectile or deals melee damage.
        /// While climbing, it always uses melee, even when spawnObject is set. It zeroes MoveInput,
        /// so callers that run UpdateMoveInput before this step stand still on an attack tick.
        /// </summary>
        protected void Attacking(bool spawnObject = false)
        {
            if(!IsViewPlayer)
            {
                IsAttacking = false;
                temp += Time.fixedDeltaTime;
                return;
            }

            if (Target != null && Vector2.Distance(Target.transform.position, transform.position) <= AttackRange && temp >= Cooldown)
            {
                temp = 0;
                TargetPosition = null;
                IsAttacking = true;
                if(!IsClimbing & spawnObject)
                {
                    SpawnObject();
                }
                else
                {
                    Target.TakeDamage(Attack);
                }
                MoveInput = Vector2.zero;
            }
            else
            {
                IsAttacking = false;
                temp += Time.fixedDeltaTime;
            }
        }
        /// <summary>
        /// Does nothing here; ranged subclasses override it to fire their projectile.
        /// </summary>
        protected virtual void SpawnObject()
        {

        }

        /// <summary>
        /// Does nothing here; subclasses that pathfind override it.
        /// </summary>
        protected virtual void UpdateNextPosition()
        {
            
        }

        /// <summary>
        /// Has two phases. Once the integer Position reaches NextPosition, it steers by the exact
        /// transform position until within 0.1 units and then clears the step. Before that, it
        /// compares cells. Example: NextPosition (3,2) with the transform at (2.6, 2.0) gives x = 1
        /// and y = 0, and the distance of 0.4 keeps it moving.
        /// </summary>
        protected virtual void UpdateMoveInput()
        {
            MoveInput = Vector2.zero;
            if(NextPosition != null && Position == NextPosition)
            {
                if (Vector2.Distance(transform.position, (Vector2)NextPosition) < 0.1f) 
                {
                    NextPosition = null;
                    MoveInput = Vector2.zero;
                    return;
                }
                MoveInput.x = CalcValue(NextPosition.Value.x, transform.position.x);
                MoveInput.y = CalcValue(NextPosition.Value.y, transform.position.y);
                return;
            }

            if (NextPosition == null)
            {
                return;
            }

            MoveInput.x = CalcValue(NextPosition.Value.x, Position.x);
            MoveInput.y = CalcValue(NextPosition.Value.y, Position.y);
        }

        /// <summary>
        /// Sign of a minus b as -1, 0 or 1.
        /// </summary>
        private static int CalcValue(int a, float b)
        {
            if (a < b)
                return -1;
            return a > b ? 1 : 0;
        }

        private static int CalcValue(int a, int b)
        {
            if (a < b)
                return -1;
            return a > b ? 1 : 0;
        }
    }
}
