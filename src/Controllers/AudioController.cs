/*
 * Drives the level's ambient and combat audio from the player's height and enemy state on every
 * fixed step. FixedUpdate crossfades the forest and dungeon sources by the player's y position. It
 * keeps the attack source at full volume while any enemy is running and not dead, and fades it out
 * otherwise. It also plays the death clip when the player dies.
 */
using Controllers.EntityControllers.CharacterControllers;
using System.Linq;
using UnityEngine;

namespace Controllers
{
    public class AudioController : MonoBehaviour
    {
        private bool value = true;

        [field: SerializeField]
        public PlayerController PlayerController { get; set; }

        [field: SerializeField]
        public AudioSource ForestAudioSource { get; set; }

        [field: SerializeField]
        public AudioSource DungeonAudioSource { get; set; }

        [field: SerializeField]
        public AudioSource AttackAudioSource { get; set; }

        [field: SerializeField]
        public AudioClip DeathAudioClip { get; set; }

        [field: SerializeField]
        public EnemyController[] EnemyControllers { get; set; }

        public void FixedUpdate()
        {
            // Forest volume rises with height: y = 0 gives 0.5, y = 1 gives 1, and y = -1 or lower
            // gives 0.
            ForestAudioSource.volume = Mathf.Max(0, 0.5f + PlayerController.transform.position.y / 2);
            // Dungeon volume mirrors it: y = -1 gives 0 and y = -3 gives 1, while above y = -1 the
            // value goes below zero.
            DungeonAudioSource.volume = Mathf.Min(1, -0.5f - PlayerController.transform.position.y / 2);

            if (EnemyControllers.Any(x => x.IsRunning && !x.IsDead))
            {
                StartAttack();
            }
            else
            {
                StopAttack();
            }

            // The flag makes the death clip play once, not every fixed step. It plays at full
            // volume, apart from the forest and dungeon sources that fade with depth.
            if (value && PlayerController.IsDead)
            {
                value = false;
                AudioSource.PlayClipAtPoint(DeathAudioClip, PlayerController.transform.position);
            }
        }

        /// <summary>
        /// When the source is already playing, only the volume is reset, so playback is not
        /// restarted from the beginning and a fade in progress is cancelled.
        /// </summary>
        private void StartAttack()
        {
            if (AttackAudioSource.isPlaying)
            {
                AttackAudioSource.volume = 1;
            }
            else
            {
                AttackAudioSource.volume = 1;
                AttackAudioSource.Play();
            }
        }

        private void StopAttack()
        {
            if (!AttackAudioSource.isPlaying)
            {
                return;
            }

            if (AttackAudioSource.volume > 0)
            {
                // Fades at 0.1 per second of fixed time; with a 0.02 s step that is 0.002 per
                // step, so a full-volume source takes ten seconds to reach zero and stop.
                AttackAudioSource.volume -= 0.1f * Time.fixedDeltaTime;
            }
            else
            {
                AttackAudioSource.Stop();
            }
        }
    }
}
