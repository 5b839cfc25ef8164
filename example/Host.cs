/*
 * Turns text command lines into input, frame steps and a report for the game's scripts. The
 * constructor keeps the map lines and hands Build to Engine.Start with scene 0. Run splits each
 * line into words and sends it by its first word: input commands go to the named InputSystem
 * action, click calls a public method by reflection inside a frame step, slide sets a settings
 * slider, and print reads back the state of the scene, player, interface, audio and enemies.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Controllers;
using Controllers.EntityControllers;
using Controllers.EntityControllers.CharacterControllers;
using Controllers.Levels;
using Items;
using UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Does the engine's part: loads the scenes, runs the stand-in's frame loop and passes on the
    /// typed commands. It holds no game rule of its own.
    /// </summary>
    public partial class Host
    {
        public Host(string[] map)
        {
            // The map is stored before anything else, because BuildLevel reads it whenever a level
            // scene is built.
            this.map = map;
            // Index 0 is the scene that Build turns into the menus.
            Engine.Start(Build, 0);
            Engine.Step();
        }

        /// <summary>
        /// Runs one command line and gives what it has to say.
        /// </summary>
        public string Run(string line)
        {
            // RemoveEmptyEntries drops the empty words left by repeated or leading spaces, so a
            // blank line gives no words, FirstOrDefault is null, and the result is "".
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case null:
                    return "";
                case "hold" or "press" or "release":
                    return Input(words);
                case "step":
                    // The loop stops early once the game has quit, so "step 100" runs fewer steps
                    // if Application.QuitCalled turns true partway. A count of 0 or below runs
                    // none.
                    for (int i = int.Parse(words[1]); i > 0 && !Application.QuitCalled; i--)
                    {
                        Engine.Step();
                    }
                    return "";
                case "click":
                    return Click(words);
                case "slide":
                    var settings = Find<SettingsMenu>();
                    (words[1] == "music" ? settings.MusicSlider : settings.SoundsSlider).value = Number(words[2]);
                    return "";
                case "print":
                    return Print();
                default:
                    return $"unknown command {words[0]}\n";
            }
        }

        /// <summary>
        /// Invariant culture makes "0.5" parse the same way whatever the machine's locale.
        /// </summary>
        private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

        private static bool IsNumber(string word) => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out _);

        /// <summary>
        /// Gives the first component found, or null when the scene has none.
        /// </summary>
        private static T Find<T>() where T : Component => Object.FindObjectsOfType<T>().FirstOrDefault();

        private static string Input(string[] words)
        {
            // The last two words count as a value only if there are more than three words and both
            // are numbers. "hold Move 0 -1" gives the action "Move" with (0, -1). "hold Move"
            // gives "Move" with the default (1, 0).
            bool hasValue = words.Length > 3 && IsNumber(words[^1]) && IsNumber(words[^2]);
            // The name is every word between the command and the value, joined with single spaces,
            // so an action name may contain spaces.
            var name = string.Join(' ', words[1..(hasValue ? ^2 : ^0)]);
            var action = InputSystem.actions.FindAction(name);
            if (action == null)
            {
                return $"unknown action {name}\n";
            }
            if (words[0] == "release")
            {
                action.Release();
            }
            else
            {
                // hold and press take the same path and differ only in the final flag, which is
                // true for press.
                action.Hold(hasValue ? new Vector2(Number(words[^2]), Number(words[^1])) : new Vector2(1, 0), words[0] == "press");
            }
            return "";
        }

        /// <summary>
        /// As a UI button does: calls the method on the scene's active component of that type,
        /// in the Update of a frame.
        /// </summary>
        private static string Click(string[] words)
        {
            // Components are matched by the simple name of their runtime type, for example "click
            // MainMenu Play".
            var components = Object.FindObjectsOfType<MonoBehaviour>().Where(c => c.GetType().Name == words[1]).ToList();
            var component = components.FirstOrDefault(c => c.gameObject.activeInHierarchy);
            if (component == null)
            {
                // An object that exists but is inactive is reported as hidden, which is a
                // different message from one that is not in the scene at all.
                return components.Count > 0 ? $"{words[1]} is hidden\n" : $"no {words[1]} here\n";
            }
            var method = component.GetType().GetMethod(words[2]);
            if (method == null)
            {
                return $"no {words[2]} on {words[1]}\n";
            }
            // Each word after the method name is parsed as an int argument. "click
            // LevelSelectionMenu Load 3" would invoke Load(3).
            Engine.Step(() => method.Invoke(component, words.Skip(3).Select(w => (object)int.Parse(w)).ToArray()));
            return "";
        }

        private static string Emote(EmotesController emotes)
        {
            var renderer = emotes.GetComponent<SpriteRenderer>();
            // "none" means the renderer is disabled, "empty" means it is enabled with no sprite,
            // and anything else is the sprite's name.
            return renderer.enabled ? renderer.sprite?.name ?? "empty" : "none";
        }

        private string Print()
        {
            var text = new StringBuilder();
            void Line(string name, object value) => text.Append(name).Append(": ").Append(value).Append('\n');
            Line("scene", SceneManager.GetActiveScene().buildIndex);
            Line("frame", Engine.Frame);
            Line("cursor", Cursor.visible);
            Line("time scale", Time.timeScale);
            // The settings lines appear only when a SettingsMenu exists, which is in the menu
            // scene.
            var settings = Find<SettingsMenu>();
            if (settings)
            {
                Line("difficulty", PlayerPrefs.GetInt("Difficulty"));
                // Volumes read 1 when no value has been saved under the key yet.
                Line("saved music", PlayerPrefs.GetFloat("MusicVolume", 1));
                Line("saved sounds", PlayerPrefs.GetFloat("SoundsVolume", 1));
                Line("music slider", settings.MusicSlider.value);
                Line("sounds slider", settings.SoundsSlider.value);
                // A mixer value prints "unset" until UpdateMusicVolume or UpdateSoundsVolume has
                // set it.
                Line("mixer music", settings.AudioMixer.GetFloat("MusicVolume", out var music) ? music : "unset");
                Line("mixer sounds", settings.AudioMixer.GetFloat("SoundsVolume", out var sounds) ? sounds : "unset");
            }
            var player = Find<PlayerController>();
            // Scenes with no player, such as the menus and the credits, end the report here.
            if (!player)
            {
                return text.ToString();
            }
            Line("player", player.Position);
            Line("health", $"{player.Health} of {player.HealthMax}");
            Line("dead", player.IsDead);
            Line("hidden", $"{player.IsHide} {player.GetComponent<SpriteRenderer>().sortingLayerName}");
            Line("slowed", player.IsSlow);
            Line("climbing", player.IsClimbing);
            Line("digging", $"{player.IsDigging} sound {player.AudioSource.isPlaying}");
            foreach (var type in Enum.GetValues<ItemType>())
            {
                Line(type.ToString().ToLower(), player.InventorySystem.GetCount(type));
            }
            // Prints "none" when nothing is interactive or the interactive object is not a
            // Component.
            Line("interact", (player.InteractiveGameObject as Component)?.name ?? "none");
            var statusbar = Find<StatusbarController>();
            Line("status", $"{statusbar.TorchCounter.text} torches, {statusbar.LadderCounter.text} ladders, {statusbar.KeyCounter.text} keys");
            Line("health icons", statusbar.HealthPanel.transform.childCount);
            var canvas = player.CanvasController;
            Line("pause menu", canvas.PauseMenu.activeSelf);
            Line("level completed", $"{canvas.LevelCompletedMenu.activeSelf} {canvas.LevelCompletedMenu.GetComponent<LevelCompletedMenu>().Timer.text}");
            Line("interact image", canvas.InteractImage.activeSelf);
            Line("restart image", $"{canvas.RestartImage.activeSelf} {canvas.RestartImage.GetComponent<Image>().fillAmount:0.00}");
            Line("camera", $"{player.CameraController.transform.position} offset {player.CameraController.Offset}");
            var audio = Find<AudioController>();
            Line("forest volume", $"{audio.ForestAudioSource.volume:0.00}");
            Line("dungeon volume", $"{audio.DungeonAudioSource.volume:0.00}");
            Line("attack music", $"{audio.AttackAudioSource.isPlaying} {audio.AttackAudioSource.volume:0.00}");
            // Gives one entry, the source's volume, for each time the death clip was played as a
            // one-shot on any source.
            Line("death clips at volume", string.Join(" ", Object.FindObjectsOfType<AudioSource>()
                .SelectMany(s => s.OneShots.Where(c => c == audio.DeathAudioClip).Select(_ => $"{s.volume:0.00}"))));
            Line("emote", Emote(player.EmotesController));
            var target = Find<TargetController>();
            Line("target", target ? $"({target.transform.position.x}, {target.transform.position.y})" : "none");
            Line("torches placed", Object.FindObjectsOfType<TorchController>().Length);
            // Covers x from -10 to 10 and y from -17 to 0, which is 21 by 18 = 378 cells: exactly
            // the area BuildLevel fills from the map.
            var cells = Enumerable.Range(-10, 21).SelectMany(x => Enumerable.Range(-17, 18).Select(y => new Vector2Int(x, y))).ToList();
            Line("ladder tiles", cells.Count(player.LevelController.HasLadder));
            Line("ground tiles", cells.Count(player.LevelController.HasGround));
            foreach (var character in Object.FindObjectsOfType<CharacterController>().Where(c => c != player))
            {
                var enemy = character as EnemyController;
                // The type name loses "Controller", so GoblinArcherController prints as
                // "GoblinArcher". A character that is not an EnemyController always shows "target
                // False".
                Line(character.GetType().Name.Replace("Controller", ""), $"{character.Position} target {enemy?.Target != null} running {character.IsRunning} "
                    + $"attacking {character.GetComponent<Animator>().GetBool("IsAttacking")} dead {character.IsDead} health {character.Health} emote {(character.EmotesController ? Emote(character.EmotesController) : "none")}");
            }
            Line("clouds", string.Join(" ", Object.FindObjectsOfType<CloudController>().Select(c => $"{c.transform.position.x:0.0}")));
            return text.ToString();
        }
    }
}
