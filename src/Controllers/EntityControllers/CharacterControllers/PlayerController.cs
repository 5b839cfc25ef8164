/*
 * Player character. Update reads input every frame and handles one-shot actions: interacting,
 * placing a ladder or torch from the inventory, pausing, and running a pending restart.
 * FixedUpdate times the held restart key, drives the UI prompts, checks for level completion,
 * shifts the camera and runs the shared movement pipeline, plus web slowing and digging. A held
 * restart becomes a request in FixedUpdate, and Update carries it out on a later frame. The jump
 * key also digs: holding it while standing still over suitable dirt removes the block after 2.4
 * seconds.
 */
using System;
using Items;
using Controllers.Levels;
using Systems;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Controllers.EntityControllers.CharacterControllers
{
    [Serializable]
    public class PlayerController : CharacterController
    {
        [field: SerializeField]
        public CanvasController CanvasController { get; set; } = null;

        [field: SerializeField]
        public CameraController CameraController { get; set; } = null;
        /// <summary>
        /// Holds item counts. Ladder and torch placement consume from it, and a treasure in it
        /// allows level completion.
        /// </summary>
        public InventorySystem InventorySystem = new InventorySystem();
        [field: SerializeField]
        public GameObject TargetPrefab { get; set; }
        /// <summary>
        /// Not assigned in this class. While it is set, the interact key calls it and the interact
        /// prompt is shown.
        /// </summary>
        public IInteractive InteractiveGameObject { get; set; } = null;

        InputAction jumpAction;
        InputAction moveAction;
        InputAction interactAction;
        InputAction spawnLadderAction;
        InputAction spawnTorchAction;
        InputAction restartAction;
        InputAction pauseAction;
        InputAction sprintAction;

        /// <summary>
        /// Held state of the jump key. Only Digging reads it.
        /// </summary>
        bool isJumpPressed;
        /// <summary>
        /// Seconds spent digging the current block, compared with interval (2.4 s).
        /// </summary>
        float temp = 0;
        const float interval = 2.4f;
        [field: SerializeField]
        public AudioSource AudioSource { get; set; }

        /// <summary>
        /// The restart key must be held for this many seconds.
        /// </summary>
        const float restartInterval = 1.0f;
        float restartTimer = 0;
        bool isRestart = false;
        bool isRestartPressed = false;

        public override void Awake()
        {
            base.Awake();
            // Actions are looked up by name in the project-wide input actions.
            jumpAction = InputSystem.actions.FindAction("Jump");
            moveAction = InputSystem.actions.FindAction("Move");
            interactAction = InputSystem.actions.FindAction("Interact");
            spawnLadderAction = InputSystem.actions.FindAction("Spawn Ladder");
            spawnTorchAction = InputSystem.actions.FindAction("Spawn Torch");
            restartAction = InputSystem.actions.FindAction("Restart");
            pauseAction = InputSystem.actions.FindAction("Escape");
            sprintAction = InputSystem.actions.FindAction("Sprint");
        }

        public override void Start()
        {
            base.Start();
            InstantiateTarget();
        }

        public void Update()
        {
            // The restart is requested by FixedUpdate and carried out on the next frame here.
            if (isRestart)
            {
                isRestart = false;
                LevelController.RestartLevel();
            }
            if (pauseAction.WasPressedThisFrame())
            {
                CanvasController.OpenPauseMenu();
            }
            // Read before the dead check, so restart still works after death.
            isRestartPressed = restartAction.IsPressed();

            if (IsDead) return;

            // Edge-triggered actions below use WasPressedThisFrame, which is tied to frames, so
            // they are checked here and not in FixedUpdate.
            MoveInput = moveAction.ReadValue<Vector2>();
            isJumpPressed = jumpAction.IsPressed();
            IsRunning = sprintAction.IsPressed();

            if (interactAction.WasPressedThisFrame() && InteractiveGameObject != null)
            {
                InteractiveGameObject.Interact(this);
            }

            // The ladder goes in the cell diagonally below and ahead; standing at (5,-3) facing
            // right places it at (6,-4). An item is removed only if the level accepted the ladder.
            if (GroundChecker.IsGrounded && spawnLadderAction.WasPressedThisFrame() && InventorySystem.GetCount(ItemType.Ladder) > 0)
            {
                bool isSpawned = LevelController.SpawnLadder(Position + MoveDirection + Vector2Int.down);
                if (isSpawned)
                    InventorySystem.RemoveItem(ItemType.Ladder);
            }

            if (!IsClimbing && spawnTorchAction.WasPressedThisFrame() && InventorySystem.GetCount(ItemType.Torch) > 0)
            {
                // The torch goes in the cell ahead and cannot be placed while climbing.
                bool isSpawned = LevelController.SpawnTorch(Position + MoveDirection);
                if (isSpawned)
                    InventorySystem.RemoveItem(ItemType.Torch);
            }
        }

        public void FixedUpdate()
        {
            if (isRestartPressed)
            {
                restartTimer += Time.fixedDeltaTime;
                isRestart = restartTimer >= restartInterval;
            }
            else
            {
                restartTimer = 0;
            }
            // Shows the time left on the hold; after 0.4 s that is 0.6. When dead, the prompt
            // shows even without the key held.
            CanvasController.ViewRestart(IsDead || isRestartPressed, restartInterval - restartTimer);
            CanvasController.ViewInteract(!IsDead && !isRestartPressed && InteractiveGameObject != null);
            if (IsDead) return;

            // Standing on row 0 with a treasure in the inventory completes the level.
            if (Position.y == 0 && InventorySystem.ContainsKey(ItemType.Treasure))
            {
                CanvasController.OpenLevelCompletedMenu();
            }

            // Standing still and pressing down, off a ladder, pans the camera down.
            if(!IsClimbing && MoveInput.x == 0 && MoveInput.y < 0)
            {
                CameraController.DownOffset();
            }
            else
            {
                CameraController.ResetOffset();
            }

            IsWalking = MoveInput.x != 0;

            UpdateMoveDirection();
            UpdateLadderChecker();
            UpdateClimbing();
            UpdateFlip();
            UpdateAnimator();
            // Set before Move so that GetSpeed applies the web slowing this tick.
            IsSlow = LevelController.HasWeb(Position);
            Move();
            Digging();
            Gravity();
        }

        /// <summary>
        /// Besides the flag that enemies check, it moves the sprite to the Default sorting layer
        /// while hidden.
        /// </summary>
        public void Hide(bool isHide)
        {
            IsHide = isHide;
            SpriteRenderer.sortingLayerName = isHide ? "Default" : "Character";
        }

        /// <summary>
        /// Adds one unit of the item and shows its icon as an emote.
        /// </summary>
        public void AddItem(Item item)
        {
            InventorySystem.AddItem(item, 1);
            EmotesController.ShowEmotes(item.Icon);
        }
        private void InstantiateTarget()
        {
            GameObject targetObject = Instantiate(TargetPrefab);
            // Gives the spawned target object a reference back to this player.
            targetObject.GetComponent<TargetController>().PlayerController = this;
        }
        /// <summary>
        /// Digging requires standing on ground, holding jump and not walking. The dig cell is one
        /// step ahead and one row down. The timer runs only while that cell can be dug and resets
        /// otherwise, and the block is removed once the timer passes 2.4 s, about 121 ticks at 0.02
        /// s. The dig sound plays while digging and stops otherwise.
        /// </summary>
        private void Digging()
        {
            if (!GroundChecker.IsGrounded || !isJumpPressed || IsWalking)
            {
                temp = 0;
                IsDigging = false;
                return;
            }

            Vector2Int diggingPosition = new Vector2Int(X + MoveDirection.x, Y - 1);

            if (IsDiggingGround(diggingPosition))
            {
                IsDigging = true;
                if(!AudioSource.isPlaying)
                    AudioSource.Play();
                if (temp > interval)
                {
                    LevelController.RemoveBlock(diggingPosition);
                    temp = 0;
                    IsDigging = false;
                }
                else
                {
                    temp += Time.fixedDeltaTime;
                }
            }
            else
            {
                temp = 0;
            }

            if(!IsDigging)
                AudioSource.Stop();
        }

        /// <summary>
        /// A dirt block is diggable only with no ground directly above or below it. Standing at
        /// (3,-2) facing right targets (4,-3), so (4,-2) and (4,-4) must both be free of ground.
        /// </summary>
        private bool IsDiggingGround(Vector2Int position)
        {
            return  LevelController.HasGround(position, BlockType.Dirt) &&
                    !LevelController.HasGround(position + Vector2Int.up) &&
                    !LevelController.HasGround(position + Vector2Int.down);
        }
    }
}
