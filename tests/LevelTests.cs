/*
 * Plays level 1 through Play with small maps and checks the player's movement, falls, tools,
 * pickups, menus, camera and music from the printed state. Row 0 is the top line and x = -10 the
 * first column. As RuleTests checks with HasGround, '=' is grass and '#' is dirt. Several tests
 * compare runs of one map that differ only in their step count.
 */
using Xunit;

namespace Tests
{
    public class LevelTests
    {
        /// <summary>
        /// The open column at x = -9 runs from row -1 to row -7, so a player walking right falls
        /// seven rows and lands at (-9, -7).
        /// </summary>
        private const string Shaft = "P.#\n=.#\n#.#\n#.#\n#.#\n#.#\n#.#\n#.#\n###";
        private const string Ladder = "P.#\n=H=\n#H#\n#H#\n###";

        [Fact]
        public void PlayerWalksAndSprints()
        {
            // In 50 steps, walking covers 3 cells, from -10 to -7, and sprinting covers 6, to -4.
            Assert.Equal("(-7, 0)", Play.Level("P.........\n==========", "hold Move 1 0", "step 50")["player"]);
            Assert.Equal("(-4, 0)", Play.Level("P.........\n==========", "hold Sprint", "hold Move 1 0", "step 50")["player"]);
        }

        [Fact]
        public void PlayerClimbsDownAndUpAndStandsOnTheLadderTop()
        {
            var state = Play.Level(Ladder, "hold Move 1 0", "step 40", "hold Move 0 -1", "step 60");
            Assert.Equal("(-9, -2)", state["player"]);
            Assert.Equal("True", state["climbing"]);

            // After climbing down, back up and letting go, the player stands at (-9, 0) above the
            // H column and is not climbing.
            state = Play.Level(Ladder, "hold Move 1 0", "step 40", "hold Move 0 -1", "step 120", "hold Move 0 1", "step 120", "release Move", "step 50");
            Assert.Equal("(-9, 0)", state["player"]);
            Assert.Equal("False", state["climbing"]);
        }

        [Fact]
        public void FallOfMoreThanFiveRowsCostsOneHealth()
        {
            // Shaft is a seven-row fall and costs one health. The shorter map ends at row -5, a
            // five-row fall, which costs nothing.
            Assert.Equal("2 of 3", Play.Level(Shaft, "hold Move 1 0", "step 100")["health"]);
            Assert.Equal("3 of 3", Play.Level("P.#\n=.#\n#.#\n#.#\n#.#\n#.#\n###", "hold Move 1 0", "step 100")["health"]);
        }

        [Fact]
        public void WebSlowsThePlayer()
        {
            // Over w cells, 50 steps reach only (-9, 0), one cell, where plain grass gave three.
            var state = Play.Level("Pwwwwwwww\n=========", "hold Move 1 0", "step 50");

            Assert.Equal("True", state["slowed"]);
            Assert.Equal("(-9, 0)", state["player"]);
        }

        [Fact]
        public void DiggingRemovesTheDirtBlockAheadAndBelow()
        {
            const string map = "P..\n=#=\n#.#\n###";
            // The dirt block at (-9, -1) is ahead of the player and below. Ground tiles are 3 + 2
            // + 3 = 8, still 8 while digging at step 60, and 7 once the block is gone at step 130.
            var state = Play.Level(map, "press Move 1 0", "step 2", "hold Jump", "step 60");
            Assert.Equal("True sound True", state["digging"]);
            Assert.Equal("8", state["ground tiles"]);

            state = Play.Level(map, "press Move 1 0", "step 2", "hold Jump", "step 130");
            Assert.Equal("7", state["ground tiles"]);
        }

        [Fact]
        public void LadderIsLaidDownToTheGroundAndUsesOneLadder()
        {
            // The gap at x = -9 is open for two rows above dirt. The ladder fills exactly those 2
            // cells, and the stock drops from 5 to 4.
            var state = Play.Level("P..\n=.=\n#.#\n###", "press Move 1 0", "step 2", "press Spawn Ladder", "step 2");

            Assert.Equal("2", state["ladder tiles"]);
            Assert.Equal("4", state["ladder"]);
        }

        [Fact]
        public void LadderIntoGroundOrWithNoneLeftDoesNothing()
        {
            var state = Play.Level("P..\n===", "press Move 1 0", "step 2", "press Spawn Ladder", "step 2");
            Assert.Equal("0", state["ladder tiles"]);
            Assert.Equal("5", state["ladder"]);

            // At difficulty 2 there is one ladder. It fills x = -9, and the player walks over it
            // to (-8, 0). The second press, aimed at the gap at x = -7, adds nothing.
            state = Play.Run("P....\n=.=.=\n#.#.#\n#####", new[] { "click DifficultySelectionMenu LoadLevel 2", "click LevelSelectionMenu LoadLevel 1", "step 2",
                "press Move 1 0", "step 2", "press Spawn Ladder", "step 2", "hold Move 1 0", "step 33", "release Move", "step 2", "press Spawn Ladder", "step 2" });
            Assert.Equal("(-8, 0)", state["player"]);
            Assert.Equal("2", state["ladder tiles"]);
        }

        [Fact]
        public void TorchIsPlacedAheadButNotWhileClimbing()
        {
            var state = Play.Level("P..\n===", "press Move 1 0", "step 2", "press Spawn Torch", "step 2");
            Assert.Equal("1", state["torches placed"]);
            Assert.Equal("4", state["torch"]);

            // A torch press while climbing at (-9, -2) places nothing.
            state = Play.Level(Ladder, "hold Move 1 0", "step 40", "hold Move 0 -1", "step 60", "press Spawn Torch", "step 2");
            Assert.Equal("0", state["torches placed"]);
        }

        [Fact]
        public void InteractPutsTheKeyIntoTheInventoryAndShowsItsIcon()
        {
            var state = Play.Level("PK.\n===", "hold Move 1 0", "step 20", "release Move", "step 2");
            Assert.Equal("True", state["interact image"]);
            Assert.Equal("Key", state["interact"]);

            // Interact moves the key into the inventory, shows its emote and clears the prompt,
            // and the emote is gone 150 steps later.
            state = Play.Level("PK.\n===", "hold Move 1 0", "step 20", "release Move", "step 2", "press Interact", "step 2");
            Assert.Equal("1", state["key"]);
            Assert.Equal("Key", state["emote"]);
            Assert.Equal("none", state["interact"]);

            Assert.Equal("none", Play.Level("PK.\n===", "hold Move 1 0", "step 20", "release Move", "step 2", "press Interact", "step 152")["emote"]);
        }

        private static readonly string[] Complete = { "hold Move 1 0", "step 36", "release Move", "step 2", "press Interact", "step 3" };

        [Fact]
        public void TreasureOnRowZeroCompletesTheLevel()
        {
            // Completion sets time scale to 0 and shows the cursor.
            var state = Play.Level("PKT.\n====", Complete);
            Assert.Equal("True 00:00:00", state["level completed"]);
            Assert.Equal("0", state["time scale"]);
            Assert.Equal("True", state["cursor"]);

            // Each button loads its scene, 1, 2 or 0, and sets time scale back to 1.
            foreach (var (button, scene) in new[] { ("RestartLevel", "1"), ("NextLevel", "2"), ("MainMenu", "0") })
            {
                state = Play.Level("PKT.\n====", [.. Complete, $"click LevelCompletedMenu {button}", "step 2"]);
                Assert.Equal(scene, state["scene"]);
                Assert.Equal("1", state["time scale"]);
            }
        }

        [Fact]
        public void PauseMenuStopsTimeAndContinuesRestartsOrExits()
        {
            // With time scale 0, holding Move leaves the player at (-10, 0).
            var state = Play.Level("P..\n===", "press Escape", "step 2", "hold Move 1 0", "step 20");
            Assert.Equal("True", state["pause menu"]);
            Assert.Equal("0", state["time scale"]);
            Assert.Equal("(-10, 0)", state["player"]);

            state = Play.Level("P..\n===", "press Escape", "step 2", "click PauseMenu Continue", "hold Move 1 0", "step 20");
            Assert.Equal("False", state["pause menu"]);
            Assert.Equal("(-9, 0)", state["player"]);

            state = Play.Level("P..\n===", "hold Move 1 0", "step 20", "press Escape", "step 2", "click PauseMenu Restart", "release Move", "step 2");
            Assert.Equal("(-10, 0)", state["player"]);
            Assert.Equal("0", Play.Level("P", "press Escape", "step 2", "click PauseMenu Exit", "step 2")["scene"]);
        }

        [Fact]
        public void HoldingRestartForOneSecondReloadsTheLevel()
        {
            // After 26 steps of holding, the image is half full and the player has not moved back.
            // At 53 steps the level has reloaded and the player is at (-10, 0).
            var state = Play.Level("P..\n===", "hold Move 1 0", "step 20", "release Move", "hold Restart", "step 26");
            Assert.Equal("True 0.50", state["restart image"]);
            Assert.Equal("(-9, 0)", state["player"]);

            Assert.Equal("(-10, 0)", Play.Level("P..\n===", "hold Move 1 0", "step 20", "release Move", "hold Restart", "step 53")["player"]);
        }

        [Fact]
        public void StatusBarShowsHealthIconsAndCounters()
        {
            // One torch is spent before the fall, leaving 4, and the fall leaves 2 health icons.
            var state = Play.Level(Shaft, "press Spawn Torch", "step 2", "hold Move 1 0", "step 100");

            Assert.Equal("2", state["health icons"]);
            Assert.Equal("4 torches, 5 ladders, 0 keys", state["status"]);
        }

        [Fact]
        public void CameraFollowsAndLooksDown()
        {
            var state = Play.Level("P.........\n==========", "hold Move 1 0", "step 50", "hold Move 0 -1", "step 60");
            // Holding down sets the offset to y = -5.10, while the camera itself is still easing
            // toward it at -5.03.
            Assert.Equal("(-7.00, -5.03, -10.00) offset (0.00, -5.10, -10.00)", state["camera"]);

            state = Play.Level("P.........\n==========", "hold Move 0 -1", "step 60", "release Move", "step 60");
            Assert.Equal("(-10.00, -0.00, -10.00) offset (0.00, 0.00, -10.00)", state["camera"]);
        }

        [Fact]
        public void MusicFollowsDepthAndTheDeathClipPlaysOnce()
        {
            // At the bottom of Shaft, the forest track is silent and the dungeon track is full. On
            // row 0 the dungeon track is silent.
            var state = Play.Level(Shaft, "hold Move 1 0", "step 100");
            Assert.Equal("0.00", state["forest volume"]);
            Assert.Equal("1.00", state["dungeon volume"]);
            Assert.Equal("0.00", Play.Level("P\n=")["dungeon volume"]);

            string[] hard = { "click DifficultySelectionMenu LoadLevel 2", "click LevelSelectionMenu LoadLevel 1", "step 2" };
            Assert.Equal("1.00", Play.Run(Shaft, [.. hard, "hold Move 1 0", "step 200"])["death clips at volume"]);
            Assert.Equal("1.00", Play.Run("Pg\n==", [.. hard, "step 100"])["death clips at volume"]);
        }

        [Fact]
        public void CloudsDrift()
        {
            Assert.Equal("-5.0 5.0", Play.Level("P\n=", "step 100")["clouds"]);
        }

        [Fact]
        public void TargetMarkerStaysOnTheCellAheadAndBelow()
        {
            // With no input, the marker is at (-11, -1), ahead and below toward the left. A right
            // press moves it to (-9, -1).
            Assert.Equal("(-11, -1)", Play.Level("P..\n===", "step 2")["target"]);
            Assert.Equal("(-9, -1)", Play.Level("P..\n===", "press Move 1 0", "step 3")["target"]);
        }

        [Fact]
        public void DeadPlayerAnswersOnlyPauseAndRestart()
        {
            string[] die = { "click DifficultySelectionMenu LoadLevel 2", "click LevelSelectionMenu LoadLevel 1", "step 2", "hold Move 1 0", "step 100" };
            // The dead player at (-9, -7) ignores the held Move, but Escape still opens the pause
            // menu.
            var state = Play.Run(Shaft, [.. die, "hold Move -1 0", "step 50", "press Escape", "step 2"]);

            Assert.Equal("True", state["dead"]);
            Assert.Equal("(-9, -7)", state["player"]);
            Assert.Equal("True", state["pause menu"]);
            // The image reads full although Restart was never held.
            Assert.Equal("True 1.00", state["restart image"]);
        }
    }
}
