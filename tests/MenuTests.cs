/*
 * Drives the menus through Play.Menus, which plays an empty map, and checks scene loads, the quit
 * flag, the player's stock at difficulty 2 and the volume sliders.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        [Fact]
        public void MainMenuShowsTheCreditsAndQuits()
        {
            Assert.Equal("7", Play.Menus("click MainMenu Credits", "step 1")["scene"]);
            Play.Menus("click MainMenu Quit");
            Assert.True(Application.QuitCalled);
        }

        [Fact]
        public void DifficultySetsHealthTorchesAndLadders()
        {
            // Difficulty 2 gives 1 of 1 health and one torch and one ladder. The default level in
            // LevelTests has 3 of 3 health and 5 of each.
            Assert.Equal("2", Play.Menus("click DifficultySelectionMenu LoadLevel 2")["difficulty"]);

            var state = Play.Menus("click DifficultySelectionMenu LoadLevel 2", "click LevelSelectionMenu LoadLevel 1", "step 2");
            Assert.Equal("1 of 1", state["health"]);
            Assert.Equal("1", state["torch"]);
            Assert.Equal("1", state["ladder"]);
        }

        [Fact]
        public void LevelSelectionLoadsTheLevelAndHidesTheCursor()
        {
            var state = Play.Level("P\n=");

            Assert.Equal("1", state["scene"]);
            Assert.Equal("False", state["cursor"]);
            Assert.Equal("3 of 3", state["health"]);
        }

        [Fact]
        public void SettingsSetTheMixerInDecibelsAndShowTheSavedValues()
        {
            // Slider 0 sets the mixer to -80 dB, and slider 0.5 sets it to -10 dB.
            var state = Play.Menus("slide music 0", "slide sounds 0.5");
            Assert.Equal("-80", state["mixer music"]);
            Assert.Equal("-10", state["mixer sounds"]);

            // The saved 0.5 returns on the slider and in the mixer after scene 0 loads.
            state = Play.Menus("slide sounds 0.5", "click LevelSelectionMenu LoadLevel 0", "step 2");
            Assert.Equal("0.5", state["saved sounds"]);
            Assert.Equal("0.5", state["sounds slider"]);
            Assert.Equal("-10", state["mixer sounds"]);
        }
    }
}
