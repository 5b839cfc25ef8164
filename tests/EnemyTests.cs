/*
 * Plays small maps through Play and checks each enemy's behaviour from the printed state: a cell
 * followed by target, running and emote fields, plus the player's health, hidden and dead entries.
 * Map rows start at y = 0 and go down, and columns start at x = -10, so in "P...g" the player is
 * at (-10, 0) and the goblin at (-6, 0). Timing is checked by playing the same map for different
 * step counts, because each call builds a new Host.
 */
using System.Linq;
using Controllers.EntityControllers.CharacterControllers;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class EnemyTests
    {
        /// <summary>
        /// Plays level 1 at difficulty 2, where MenuTests shows the player has 1 of 1 health, so
        /// one hit kills. Unlike Play.Level, no settling step is added.
        /// </summary>
        private static string[] Hard(params string[] commands) => ["click DifficultySelectionMenu LoadLevel 2", "click LevelSelectionMenu LoadLevel 1", .. commands];

        [Fact]
        public void GoblinPatrolsItsLedge()
        {
            const string map = "#..g..#.....P\n#############";
            // Splitting at " target" keeps only the printed cell, so "(-7, 0) target False ..."
            // becomes "(-7, 0)".
            var cells = new[] { 20, 60, 100, 140 }.Select(n => Play.Level(map, $"step {n}")["Goblin"].Split(" target")[0]).ToList();

            // The goblin starts at (-7, 0). Every sample stays within one cell of it, and more
            // than one distinct cell shows that it moves.
            Assert.All(cells, c => Assert.Contains(c, new[] { "(-8, 0)", "(-7, 0)", "(-6, 0)" }));
            Assert.True(cells.Distinct().Count() > 1);
        }

        [Fact]
        public void GoblinChasesAndHitsAPlayerInView()
        {
            var state = Play.Level("P...g\n=====", "step 60");

            Assert.Contains("target True running True", state["Goblin"]);
            Assert.Equal("2 of 3", state["health"]);

            // The goblin is at (-9, 0) and the player at (-7, 0) above the H column. The player
            // sprints down and then right to (-3, -2), and the health shows one hit lost in all.
            state = Play.Level("#g.P.....\n===H=====\n...H....#\n#########", "hold Sprint", "hold Move 0 -1", "step 45", "release Move", "hold Move 1 0", "step 40", "release Move", "step 100");
            Assert.Equal("(-3, -2)", state["player"]);
            Assert.Equal("2 of 3", state["health"]);
        }

        [Fact]
        public void GoblinWithNoPathGetsAngry()
        {
            // The gap at (-9, -1) leaves nothing to stand on between the two. Angry shows up
            // between step 240 and step 260.
            Assert.EndsWith("emote none", Play.Level("P.g\n=.=", "step 240")["Goblin"]);
            Assert.EndsWith("emote Angry", Play.Level("P.g\n=.=", "step 260")["Goblin"]);
        }

        [Fact]
        public void GoblinDoesNotSpotAHiddenPlayerButSearchesWhereItHid()
        {
            // The player walks left from (0, 0) onto b at (-1, 0) and is hidden. The goblin at
            // (-6, 0) still has no target 250 steps later.
            var state = Play.Level("#...g....bP.\n============", "hold Move -1 0", "step 12", "release Move", "step 250");
            Assert.Equal("True Default", state["hidden"]);
            Assert.Contains("target False", state["Goblin"]);

            // The player drops onto b at (-9, -1), below the grass row. The goblin takes no target
            // but shows Question.
            state = Play.Level("P....g\n=b====\n######", "step 10", "hold Move 1 0", "step 20", "release Move", "step 30");
            Assert.Equal("(-9, -1)", state["player"]);
            Assert.Contains("target False", state["Goblin"]);
            Assert.EndsWith("emote Question", state["Goblin"]);
        }

        [Fact]
        public void EnemiesDoNotSeeThroughWallsAndGoHomeFromADeadTarget()
        {
            Assert.Contains("target False", Play.Level("P.#.g\n=====", "step 100")["Goblin"]);

            // After the one-hit kill, the goblin drops its target and stops running.
            var state = Play.Run("#P...g#\n#######", Hard("step 170"));
            Assert.Equal("True", state["dead"]);
            Assert.StartsWith("(-6, 0) target False running False", state["Goblin"]);
        }

        [Fact]
        public void AttackMusicPlaysWhileAnEnemyChasesAndFadesAfter()
        {
            // The value is the playing flag and the volume: full at step 40 during the chase, and
            // down to 0.77 at step 170, after the kill.
            Assert.Equal("True 1.00", Play.Run("#P...g#\n#######", Hard("step 40"))["attack music"]);
            Assert.Equal("True 0.77", Play.Run("#P...g#\n#######", Hard("step 170"))["attack music"]);
        }

        [Fact]
        public void ArcherShootsAnArrowThatHurtsThePlayerAndIsGone()
        {
            // The archer is at (-4, 0). At step 57 the arrow is one cell from the player, and by
            // step 70 it has hit and been removed.
            Assert.StartsWith("(-9, 0)", Play.Level("P.....a\n=======", "step 57")["Arrow"]);

            var state = Play.Level("P.....a\n=======", "step 70");
            Assert.Equal("2 of 3", state["health"]);
            Assert.False(state.ContainsKey("Arrow"));
        }

        [Fact]
        public void WizardLaunchesAFireballThatHomesAndHurts()
        {
            var state = Play.Level("P.....m\n=======", "step 85");
            Assert.Equal("2 of 3", state["health"]);
            Assert.False(state.ContainsKey("Fireball"));
        }

        [Fact]
        public void FireballGoesOutAfterItsLifetime()
        {
            // The player starts at (7, 0) and sprints left, away from the wizard at (9, 0). The
            // fireball still exists at step 130 and is gone at step 170.
            const string map = "#................P.m#\n=====================";
            Assert.True(Play.Level(map, "step 20", "hold Sprint", "hold Move -1 0", "step 110").ContainsKey("Fireball"));
            Assert.False(Play.Level(map, "step 20", "hold Sprint", "hold Move -1 0", "step 150").ContainsKey("Fireball"));
        }

        [Fact]
        public void GhostDriftsAndHuntsOnlyBelowRowZero()
        {
            const string map = "P.........\n=.========\no...h...o#\n##########";
            var state = Play.Level(map, "step 100");
            Assert.Contains("target False", state["Ghost"]);
            Assert.DoesNotContain("(-6, -2)", state["Ghost"]);

            // Walking right drops the player through the gap to (-9, -2). The ghost then targets
            // it and hurts it, while it ignored the player on row 0.
            state = Play.Level(map, "hold Move 1 0", "step 30", "release Move", "step 200");
            Assert.Equal("(-9, -2)", state["player"]);
            Assert.Contains("target True", state["Ghost"]);
            Assert.NotEqual("3 of 3", state["health"]);
        }

        [Fact]
        public void GhostPutsOutATorchAhead()
        {
            const string map = "P.........\n=.========\no....h..o#\n##########";
            Assert.Equal("0", Play.Level(map, "hold Move 1 0", "step 30", "release Move", "press Move 1 0", "step 2", "press Spawn Torch", "step 200")["torches placed"]);
        }

        [Fact]
        public void SkeletonAttacksAHiddenPlayerAndForgetsItOutOfSight()
        {
            var state = Play.Level("Pb..k\n=====", "hold Move 1 0", "step 12", "release Move", "step 100");
            Assert.Equal("True Default", state["hidden"]);
            Assert.Equal("2 of 3", state["health"]);

            // The skeleton at (-10, 0) has no target after 60 steps, with the player three cells
            // away in the open.
            Assert.Contains("target False", Play.Level("k..P.\n=====", "step 60")["Skeleton"]);
        }

        [Fact]
        public void SpiderGoesToTheWebThePlayerStepsInto()
        {
            const string map = "P....................\n=w===================\n#...................s\n#####################";
            var state = Play.Level(map, "hold Move 1 0", "step 20", "release Move", "step 150");

            // Stepping into w at (-9, -1) draws the spider from x = 10 to x = 4 with no target.
            // Without that step, it stays at its start.
            Assert.StartsWith("(4, -2) target False", state["Spider"]);
            Assert.StartsWith("(10, -2)", Play.Level(map, "step 150")["Spider"]);

            state = Play.Level("..........P..........\n=====================\n...........s.........\n=====================", "step 200");
            Assert.StartsWith("(1, -2) target False running False", state["Spider"]);
        }

        [Fact]
        public void TrollChasesAndBurnsATorch()
        {
            string[] torch = { "press Move 1 0", "step 2", "press Spawn Torch" };
            Assert.Contains("running True", Play.Level("#P....t#\n########", [.. torch, "step 40"])["Troll"]);
            Assert.Equal("0", Play.Level("#P....t#\n########", [.. torch, "step 80"])["torches placed"]);
        }

        [Fact]
        public void ZombieTurnsAtAWallAndAttacksAPlayerInView()
        {
            Assert.Equal("2 of 3", Play.Level("#z.....P#\n#########", "step 110")["health"]);
        }

        [Fact]
        public void FirstAttackWaitsTheCooldownAndSoDoesEachNext()
        {
            // The first hit lands between steps 45 and 65, so the wait applies before it too, and
            // the second lands between steps 100 and 115.
            Assert.Equal("3 of 3", Play.Level("Pg\n==", "step 45")["health"]);
            Assert.Equal("2 of 3", Play.Level("Pg\n==", "step 65")["health"]);
            Assert.Equal("2 of 3", Play.Level("Pg\n==", "step 100")["health"]);
            Assert.Equal("1 of 3", Play.Level("Pg\n==", "step 115")["health"]);
        }

        [Fact]
        public void PigWandersAndTurnsAtWalls()
        {
            // Seeded once, before the eight runs.
            UnityEngine.Random.InitState(1);
            var cells = Enumerable.Range(1, 8).Select(n => Play.Level("#p...#.....P\n############", $"step {n * 100}")["Pig"].Split(" target")[0]).ToList();

            Assert.All(cells, c => Assert.Contains(c, new[] { "(-9, 0)", "(-8, 0)", "(-7, 0)", "(-6, 0)" }));
            Assert.True(cells.Distinct().Count() > 1);
        }

        [Fact]
        public void DamageIsClampedToZeroAndHealthMax()
        {
            Play.Level("P\n=");
            var player = Object.FindObjectsOfType<PlayerController>()[0];

            player.TakeDamage(-1);
            Assert.Equal(3, player.Health);
            // 5 damage on 3 health clamps to 0 rather than -2 and marks the player dead, while -1
            // above did not raise health past 3.
            player.TakeDamage(5);
            Assert.Equal(0, player.Health);
            Assert.True(player.IsDead);
        }
    }
}
