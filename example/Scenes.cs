/*
 * Builds each scene's objects in code and sets the fields the game scripts read, choosing the
 * scene by build index. BuildLevel reads up to 18 rows of 21 characters from the map. Tile
 * characters go into tilemaps, and every other character is kept as a mark, which later places the
 * player, the pickups, the hiding places and the enemies. The level and blood fields are assigned
 * early in BuildLevel because Character and MakeEnemy copy them into every character, so that
 * order must hold.
 */
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Controllers.EntityControllers;
using Controllers.EntityControllers.CharacterControllers;
using Controllers.Levels;
using Items;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds the scenes by build index, wired as the scripts' fields ask: 0 the menus, 1 to 6 a
    /// level from the map, 7 the credits, where nothing runs.
    /// </summary>
    public partial class Host
    {
        /// <summary>
        /// Text rows, top row first. Row r, column c becomes cell (c - 10, -r), so row 0, column 10
        /// is cell (0, 0).
        /// </summary>
        private readonly string[] map;
        /// <summary>
        /// Replaced on each level build, and read by Character and by the wizard's fireball.
        /// </summary>
        private LevelController level;
        /// <summary>
        /// The blood prefab of the current level, copied into every character.
        /// </summary>
        private GameObject blood;

        /// <summary>
        /// The project's one mixer asset, handed to each SettingsMenu of the run.
        /// </summary>
        private readonly AudioMixer mixer = Named<AudioMixer>("Mixer");

        /// <summary>
        /// Any index above 6 builds nothing; index 7 is the credits.
        /// </summary>
        private void Build(int index)
        {
            if (index == 0)
            {
                BuildMenus();
            }
            else if (index <= 6)
            {
                BuildLevel();
            }
        }

        /// <summary>
        /// The position is set after the parent, so it is relative to the parent. With no parent it
        /// is the world position.
        /// </summary>
        private static GameObject Make(string name, Vector3 position = default, string layer = "Default", Transform parent = null, bool prefab = false)
        {
            var gameObject = prefab ? GameObject.CreatePrefab(name) : new GameObject(name);
            gameObject.layer = LayerMask.NameToLayer(layer);
            gameObject.transform.parent = parent;
            gameObject.transform.localPosition = position;
            return gameObject;
        }

        /// <summary>
        /// An asset carrying only its name. For example, Named&lt;Sprite&gt;("Angry") is a sprite
        /// whose name Print can show as an emote.
        /// </summary>
        private static T Named<T>(string name) where T : Object, new() => new() { name = name };

        /// <summary>
        /// The active flag is set before the component is added, so an inactive child starts
        /// hidden. PauseMenu is made this way.
        /// </summary>
        private static T Child<T>(string name, Transform parent, bool active = true) where T : Component
        {
            var gameObject = Make(name, parent: parent);
            gameObject.SetActive(active);
            return gameObject.AddComponent<T>();
        }

        /// <summary>
        /// Each menu gets its own root object, and only SettingsMenu needs wiring.
        /// </summary>
        private void BuildMenus()
        {
            Make("MainMenu").AddComponent<MainMenu>();
            Make("DifficultySelectionMenu").AddComponent<DifficultySelectionMenu>();
            Make("LevelSelectionMenu").AddComponent<LevelSelectionMenu>();
            var settings = Make("SettingsMenu").AddComponent<SettingsMenu>();
            settings.AudioMixer = mixer;
            settings.MusicSlider = Child<Slider>("Music", settings.transform);
            settings.SoundsSlider = Child<Slider>("Sounds", settings.transform);
            // These listeners carry a slider change, including one from the slide command, on to
            // SettingsMenu.
            settings.MusicSlider.onValueChanged += _ => settings.UpdateMusicVolume();
            settings.SoundsSlider.onValueChanged += _ => settings.UpdateSoundsVolume();
        }

        /// <summary>
        /// Each call makes a new Item whose Name and Icon name are both the enum name, for example
        /// "Torch".
        /// </summary>
        private static Item MakeItem(ItemType type)
        {
            var item = ScriptableObject.CreateInstance<Item>();
            item.Type = type;
            item.Name = type.ToString();
            item.Icon = Named<Sprite>(type.ToString());
            return item;
        }

        /// <summary>
        /// Three kinds of tilemap come out of the trigger value. Null adds no collider, which suits
        /// webs and background. False adds a solid collider, for ground. True adds a trigger
        /// collider, for ladders.
        /// </summary>
        private static Tilemap MakeTilemap(string name, string layer, bool? trigger = null)
        {
            var gameObject = Make(name, layer: layer);
            if (trigger is bool isTrigger)
            {
                gameObject.AddComponent<TilemapCollider2D>().isTrigger = isTrigger;
            }
            return gameObject.AddComponent<Tilemap>();
        }

        private static void Box(GameObject gameObject, Vector2 size, bool trigger = true)
        {
            var box = gameObject.AddComponent<BoxCollider2D>();
            box.size = size;
            box.isTrigger = trigger;
        }

        /// <summary>
        /// Gravity is 1 for walkers and 0 for flyers and projectiles. T is added last, after the
        /// Animator, SpriteRenderer and AudioSource that EntityController.Awake looks up.
        /// </summary>
        private static T Body<T>(GameObject gameObject, float gravity, bool trigger, Vector2 size) where T : Component
        {
            gameObject.AddComponent<Rigidbody2D>().gravityScale = gravity;
            Box(gameObject, size, trigger);
            gameObject.AddComponent<SpriteRenderer>();
            gameObject.AddComponent<Animator>();
            gameObject.AddComponent<AudioSource>();
            return gameObject.AddComponent<T>();
        }

        /// <summary>
        /// A character 1 high with its bottom 0.5 under the pivot and narrower than a cell, its
        /// emotes above it and, for one that walks, a ground checker at its feet.
        /// </summary>
        private T Character<T>(Vector2Int cell, string layer, bool walks = true, bool trigger = false) where T : CharacterController
        {
            // The cell becomes the position directly, so cell (3, -5) puts the character at (3,
            // -5, 0).
            var character = Body<T>(Make(typeof(T).Name, (Vector2)cell, layer), walks ? 1 : 0, trigger, new Vector2(0.5f, 1));
            character.LevelController = level;
            character.BloodPrefab = blood;
            character.HitAudioClip = Named<AudioClip>("Hit");
            character.EmotesController = Make("Emotes", new Vector3(0, 1), parent: character.transform).AddComponent<EmotesController>();
            character.EmotesController.gameObject.AddComponent<SpriteRenderer>();
            if (walks)
            {
                var feet = Make("Feet", new Vector3(0, -0.5f), parent: character.transform);
                Box(feet, new Vector2(0.4f, 0.1f));
                character.GroundChecker = feet.AddComponent<GroundChecker>();
                // The feet report ground only against the Ground layer, which is the layer of the
                // ground tilemap.
                character.GroundChecker.GroundMask = LayerMask.GetMask("Ground");
            }
            return character;
        }

        private void BuildLevel()
        {
            level = Make("Level").AddComponent<LevelController>();
            level.GroundTilemap = MakeTilemap("Ground", "Ground", false);
            level.LadderTilemap = MakeTilemap("Ladders", "Ladder", true);
            level.WebTilemap = MakeTilemap("Webs", "Default");
            level.BackgroundTilemap = MakeTilemap("Background", "Default");
            level.LadderTile = Named<RuleTile>("Ladder");
            level.Torch = MakeItem(ItemType.Torch);
            level.Ladder = MakeItem(ItemType.Ladder);
            // Both counts are set through reflection and both get the array {5, 3, 1}.
            typeof(LevelController).GetProperty(nameof(level.TorchCount)).SetValue(level, new[] { 5, 3, 1 });
            typeof(LevelController).GetProperty(nameof(level.LadderCount)).SetValue(level, new[] { 5, 3, 1 });
            var torch = Make("Torch", layer: "GameObject", prefab: true);
            Box(torch, new Vector2(0.5f, 0.8f));
            torch.AddComponent<SpriteRenderer>();
            torch.AddComponent<TorchController>();
            level.TorchPrefab = torch;
            // The blood prefab is made before any Character call, because each character copies
            // this field.
            blood = Make("Blood", prefab: true);
            blood.AddComponent<SpriteRenderer>();

            // Only these four characters set tiles. '#' and '=' both go to ground and differ only
            // in the tile's name.
            var tiles = new Dictionary<char, (Tilemap, TileBase)>
            {
                ['#'] = (level.GroundTilemap, Named<TileBase>("Dirt")),
                ['='] = (level.GroundTilemap, Named<TileBase>("Grass")),
                ['H'] = (level.LadderTilemap, level.LadderTile),
                ['w'] = (level.WebTilemap, Named<TileBase>("Web")),
            };
            var marks = new List<(char, Vector2Int)>();
            // Rows past 18 and columns past 21 are ignored, and a short line simply fills fewer
            // cells.
            for (int row = 0; row < map.Length && row < 18; row++)
            {
                for (int column = 0; column < map[row].Length && column < 21; column++)
                {
                    var cell = new Vector2Int(column - 10, -row);
                    if (tiles.TryGetValue(map[row][column], out var tile))
                    {
                        tile.Item1.SetTile(cell, tile.Item2);
                    }
                    else
                    {
                        // Every other character becomes a mark, spaces included. Marks that
                        // nothing uses are dropped later, because MakeEnemy returns null for them.
                        marks.Add((map[row][column], cell));
                    }
                }
            }

            // List.Find returns the default tuple when there is no 'P', which puts the player at
            // cell (0, 0). With several 'P' marks, the first in row order wins.
            var player = marks.Find(m => m.Item1 == 'P').Item2;
            var playerController = level.PlayerController = Character<PlayerController>(player, "Player");
            playerController.Speed = 3;
            playerController.RunSpeed = 6;
            playerController.GetComponent<SpriteRenderer>().sortingLayerName = "Character";
            // This child source replaces the one Body added as the player's AudioSource. Print
            // reads it as the digging sound.
            playerController.AudioSource = Child<AudioSource>("Digging", playerController.transform);
            var target = Make("Target", prefab: true);
            target.AddComponent<SpriteRenderer>();
            target.AddComponent<TargetController>();
            playerController.TargetPrefab = target;

            // The camera starts over the player's cell at z -10, the same z as its Offset.
            var camera = Make("Camera", new Vector3(player.x, player.y, -10)).AddComponent<CameraController>();
            camera.Target = playerController.transform;
            camera.Offset = new Vector3(0, 0, -10);
            camera.Smoothing = 0.2f;
            camera.Speed = 5;
            playerController.CameraController = camera;

            var canvas = playerController.CanvasController = Make("Canvas").AddComponent<CanvasController>();
            // The pause menu and the level-completed menu start inactive, while the interact and
            // restart images start active. Print reports each one's activeSelf.
            canvas.PauseMenu = Child<PauseMenu>("PauseMenu", canvas.transform, false).gameObject;
            var completed = Child<LevelCompletedMenu>("LevelCompletedMenu", canvas.transform, false);
            completed.Timer = Child<TMP_Text>("Timer", completed.transform);
            canvas.LevelCompletedMenu = completed.gameObject;
            canvas.InteractImage = Make("InteractImage", parent: canvas.transform);
            canvas.RestartImage = Child<Image>("RestartImage", canvas.transform).gameObject;

            var statusbar = Make("Statusbar").AddComponent<StatusbarController>();
            statusbar.PlayerController = playerController;
            var healthPanel = Child<HealthPanel>("HealthPanel", statusbar.transform);
            healthPanel.PlayerController = playerController;
            statusbar.HealthPanel = healthPanel.gameObject;
            // The health image prefab. Print counts the copies under HealthPanel as the health
            // icons.
            statusbar.HealthImagePrefab = Make("Health", prefab: true);
            statusbar.HealthImagePrefab.AddComponent<Image>();
            statusbar.TorchCounter = Child<TMP_Text>("TorchCounter", statusbar.transform);
            statusbar.LadderCounter = Child<TMP_Text>("LadderCounter", statusbar.transform);
            statusbar.KeyCounter = Child<TMP_Text>("KeyCounter", statusbar.transform);

            var audio = Make("Audio").AddComponent<AudioController>();
            audio.PlayerController = playerController;
            audio.ForestAudioSource = Child<AudioSource>("Forest", audio.transform);
            audio.DungeonAudioSource = Child<AudioSource>("Dungeon", audio.transform);
            audio.AttackAudioSource = Child<AudioSource>("Attack", audio.transform);
            audio.DeathAudioClip = Named<AudioClip>("Death");

            // A single WebController per level, shared with every spider that MakeEnemy builds.
            var web = Make("Web").AddComponent<WebController>();
            web.PlayerController = playerController;
            // Two clouds, at x -6 and 4 with y 3, with no gravity.
            foreach (var x in new[] { -6, 4 })
            {
                var cloud = Make("Cloud", new Vector3(x, 3));
                cloud.AddComponent<Rigidbody2D>().gravityScale = 0;
                cloud.AddComponent<CloudController>().Speed = 0.5f;
            }

            foreach (var (mark, cell) in marks)
            {
                if (mark is 'K' or 'T' or 'b')
                {
                    // 'K' is a key pickup, 'T' a treasure pickup, and 'b' a hiding place. Each
                    // gets a 0.8 by 0.8 trigger box.
                    var pickup = Make(mark switch { 'K' => "Key", 'T' => "Treasure", _ => "HidingPlace" }, (Vector2)cell);
                    Box(pickup, new Vector2(0.8f, 0.8f));
                    if (mark == 'b')
                    {
                        pickup.AddComponent<HideController>();
                    }
                    else
                    {
                        pickup.AddComponent<ItemController>().Item = MakeItem(mark == 'K' ? ItemType.Key : ItemType.Treasure);
                    }
                }
            }
            // The cells of the 'o' marks in row order. They become the Positions of every ghost.
            var positions = marks.FindAll(m => m.Item1 == 'o').ConvertAll(m => m.Item2).ToArray();
            // MakeEnemy runs for every mark, pickups included. OfType then drops the nulls and any
            // character that is not an EnemyController, keeping map order.
            audio.EnemyControllers = marks.ConvertAll(m => MakeEnemy(m.Item1, m.Item2, positions, web)).OfType<EnemyController>().ToArray();
        }

        /// <summary>
        /// The enemy or animal that the map's mark stands for, or null.
        /// </summary>
        private CharacterController MakeEnemy(char mark, Vector2Int cell, Vector2Int[] positions, WebController web)
        {
            CharacterController character = mark switch
            {
                'g' => Character<GoblinController>(cell, "Enemy"),
                'a' => Character<GoblinArcherController>(cell, "Enemy"),
                'm' => Character<GoblinWizardController>(cell, "Enemy"),
                'h' => Character<GhostController>(cell, "Enemy", walks: false, trigger: true),
                'k' => Character<SkeletonController>(cell, "Enemy"),
                's' => Character<SpiderController>(cell, "Enemy", walks: false),
                't' => Character<TrollController>(cell, "Enemy"),
                'z' => Character<ZombieController>(cell, "Enemy"),
                'p' => Character<PigController>(cell, "Enemy"),
                _ => null,
            };
            if (character is null)
            {
                return null;
            }
            // Every character made from a mark gets these same stats.
            character.Speed = 2;
            character.RunSpeed = 3;
            character.HealthMax = 2;
            character.Attack = 1;
            if (character is not EnemyController enemy)
            {
                return character;
            }
            // Archers and wizards attack from 4 cells and the rest from 1. Ghosts and spiders see
            // 2 cells and the rest see 6.
            enemy.AttackRange = mark is 'a' or 'm' ? 4 : 1;
            enemy.VisibilityRange = mark is 'h' or 's' ? 2 : 6;
            enemy.Cooldown = 1;
            enemy.ViewPlayerAudioClip = Named<AudioClip>("View");
            enemy.AngryEmote = Named<Sprite>("Angry");
            enemy.QuestionEmote = Named<Sprite>("Question");
            enemy.ErrorEmote = Named<Sprite>("Error");
            switch (enemy)
            {
                case GoblinArcherController archer:
                    // The arrow prefab is a body with no gravity and a 0.5 by 0.2 trigger box.
                    archer.Arrow = Make("Arrow", layer: "Enemy", prefab: true);
                    var arrow = Body<ArrowController>(archer.Arrow, 0, true, new Vector2(0.5f, 0.2f));
                    arrow.Speed = 6;
                    arrow.Attack = 1;
                    break;
                case GoblinWizardController wizard:
                    wizard.Fireball = Make("Fireball", layer: "Enemy", prefab: true);
                    var fireball = Body<FireballController>(wizard.Fireball, 0, true, new Vector2(0.5f, 0.5f));
                    fireball.LevelController = level;
                    fireball.Speed = 3;
                    fireball.Attack = 1;
                    fireball.AttackRange = 0.8f;
                    fireball.LifeTime = 2;
                    break;
                case GhostController ghost:
                    // With no 'o' marks on the map, a ghost's only position is its own cell.
                    ghost.Positions = positions.Length > 0 ? positions : new[] { cell };
                    break;
                case SpiderController spider:
                    spider.WebController = web;
                    break;
            }
            return enemy;
        }
    }
}
