/*
 * Checks rules directly, outside the play loop: the inventory's one slot per item type, A* on
 * meshes built by hand, and the obstacle meshes, ground and ladder queries of a LevelController
 * built from a map. A map cell becomes mesh index [x + 10, -y], so SpiderMesh[2, 1] is cell (-8,
 * -1).
 */
using System;
using System.Linq;
using Controllers;
using Items;
using Pathfinding;
using Systems;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RuleTests
    {
        private static Item Make(ItemType type)
        {
            var item = ScriptableObject.CreateInstance<Item>();
            item.Type = type;
            return item;
        }

        [Fact]
        public void InventoryKeepsOneSlotForEachType()
        {
            var inventory = new InventorySystem();
            inventory.AddItem(Make(ItemType.Torch), 2);

            // A second Torch item throws instead of joining the slot that holds 2.
            Assert.Throws<ArgumentException>(() => inventory.AddItem(Make(ItemType.Torch)));
            Assert.Equal(0, inventory.GetCount(ItemType.Key));

            // Removing an absent type does not throw. Removing Torch takes 2 to 1, and the next
            // removal drops the slot.
            inventory.RemoveItem(ItemType.Key);
            inventory.RemoveItem(ItemType.Torch);
            Assert.Equal(1, inventory.GetCount(ItemType.Torch));
            inventory.RemoveItem(ItemType.Torch);
            Assert.False(inventory.ContainsKey(ItemType.Torch));
        }

        /// <summary>
        /// A mesh from rows of '.' and '#' (an obstacle), indexed [x, y].
        /// </summary>
        private static Node[,] Mesh(params string[] rows)
        {
            // The width comes from the first row, so shorter rows after it would index past their
            // end.
            var mesh = new Node[rows[0].Length, rows.Length];
            for (int x = 0; x < mesh.GetLength(0); x++)
            {
                for (int y = 0; y < mesh.GetLength(1); y++)
                {
                    mesh[x, y] = new Node(rows[y][x] == '#', new Vector2Int(x, y));
                }
            }
            return mesh;
        }

        [Fact]
        public void AStarPathIsTheShortestLeavesOutTheStartAndEndsAtTheTarget()
        {
            var path = new AStar().FindPath(Mesh("....", "....", "...."), new Vector2Int(0, 0), new Vector2Int(3, 0));

            Assert.Equal(new[] { new Vector2Int(1, 0), new Vector2Int(2, 0), new Vector2Int(3, 0) }, path.Select(n => n.Location));

            // The path goes around the obstacles at (1, 1) and (0, 3) and ends with the diagonal
            // step from (2, 2) to (1, 3).
            path = new AStar().FindPath(Mesh("...", ".#.", "...", "#..", "..."), new Vector2Int(1, 0), new Vector2Int(1, 3));
            Assert.Equal(new[] { new Vector2Int(2, 0), new Vector2Int(2, 1), new Vector2Int(2, 2), new Vector2Int(1, 3) }, path.Select(n => n.Location));
        }

        [Fact]
        public void AStarGivesNoPathToAnUnreachableTarget()
        {
            Assert.Empty(new AStar().FindPath(Mesh("..#.", "..#.", "..#."), new Vector2Int(0, 0), new Vector2Int(3, 2)));
        }

        [Fact]
        public void AStarNeverCutsTheCornerOfAnObstacle()
        {
            // The obstacle at (1, 0) rules out the diagonal from (0, 0), so the path goes down
            // first.
            var path = new AStar().FindPath(Mesh(".#..", "....", "...."), new Vector2Int(0, 0), new Vector2Int(1, 1)).ToList();

            Assert.Equal(new[] { new Vector2Int(0, 1), new Vector2Int(1, 1) }, path.Select(n => n.Location));
        }

        private const string Map = "P..\n=H.\n#H.\n###";

        /// <summary>
        /// True where a goblin cannot stand.
        /// </summary>
        private static bool Goblin(LevelController level, int x, int y) => level.HasObstacle(new Vector2Int(x, y));

        [Fact]
        public void GoblinsStandOnGroundOnLaddersAndAboveALadderTop()
        {
            var level = Play.Controller(Map);

            // (-8, -2) is open with dirt below it. (-10, -1) is inside grass, and (-8, 0) has
            // nothing below it.
            Assert.False(Goblin(level, -10, 0));
            Assert.False(Goblin(level, -9, 0));
            Assert.False(Goblin(level, -9, -1));
            Assert.False(Goblin(level, -8, -2));
            Assert.True(Goblin(level, -10, -1));
            Assert.True(Goblin(level, -8, 0));
        }

        [Fact]
        public void SpidersKeepOffRowZeroAndGroundWhileFireballsOnlyAvoidGround()
        {
            var level = Play.Controller(Map);

            // Cell (-8, 0) is blocked for spiders because it is on row 0, and fireballs may use
            // it. Both meshes block the grass at (-10, -1).
            Assert.True(level.SpiderMesh[2, 0].Obstacle);
            Assert.False(level.SpiderMesh[2, 1].Obstacle);
            Assert.True(level.SpiderMesh[0, 1].Obstacle);
            Assert.False(level.FireballMesh[2, 0].Obstacle);
            Assert.True(level.FireballMesh[0, 1].Obstacle);
        }

        [Fact]
        public void PathfindingGivesTheNextStepOrNull()
        {
            var pathfinding = new PathfindingSystem(Play.Controller(Map));

            // Only the next cell is returned: the goblin heading for (-8, -2) first steps to (-9,
            // 0).
            Assert.Equal(new Vector2Int(-8, -2), pathfinding.FindPath(EntityType.Spider, new Vector2Int(-8, -1), new Vector2Int(-8, -2)));
            Assert.Equal(new Vector2Int(-9, 0), pathfinding.FindPath(EntityType.Goblin, new Vector2Int(-10, 0), new Vector2Int(-8, -2)));
            // A spider target on row 0, and a start equal to the target, both give null.
            Assert.Null(pathfinding.FindPath(EntityType.Spider, new Vector2Int(-8, -1), new Vector2Int(-8, 0)));
            Assert.Null(pathfinding.FindPath(EntityType.Fireball, new Vector2Int(-8, -1), new Vector2Int(-8, -1)));
        }

        [Fact]
        public void RemovingABlockClosesTheCellAboveForGoblinsAndOpensItForSpiders()
        {
            var level = Play.Controller(Map);
            // Removing the grass takes the footing from (-10, 0) and opens the cell in both
            // meshes.
            level.RemoveBlock(new Vector2Int(-10, -1));

            Assert.True(Goblin(level, -10, 0));
            Assert.False(level.SpiderMesh[0, 1].Obstacle);
            Assert.False(level.FireballMesh[0, 1].Obstacle);
            Assert.False(level.HasGround(new Vector2Int(-10, -1)));
        }

        [Fact]
        public void LadderIsRefusedOnGroundAndGroundMatchesByBlockType()
        {
            var level = Play.Controller(Map);

            Assert.False(level.SpawnLadder(new Vector2Int(-10, -1)));
            Assert.False(level.HasLadder(new Vector2Int(-10, -1)));
            Assert.True(level.HasGround(new Vector2Int(-10, -1), BlockType.Grass));
            Assert.False(level.HasGround(new Vector2Int(-10, -1), BlockType.Dirt));
            Assert.True(level.HasGround(new Vector2Int(-10, -2), BlockType.Dirt));
        }
    }
}
