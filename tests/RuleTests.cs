using System;
using System.Linq;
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

            Assert.Throws<ArgumentException>(() => inventory.AddItem(Make(ItemType.Torch)));
            Assert.Equal(0, inventory.GetCount(ItemType.Key));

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
        public void AStarPathLeavesOutTheStartAndEndsAtTheTarget()
        {
            var path = new AStar().FindPath(Mesh("....", "....", "...."), new Vector2Int(0, 0), new Vector2Int(3, 0));

            Assert.Equal(new[] { new Vector2Int(1, 0), new Vector2Int(2, 0), new Vector2Int(3, 0) }, path.Select(n => n.Location));
        }

        [Fact]
        public void AStarGivesNoPathToAnUnreachableTarget()
        {
            Assert.Empty(new AStar().FindPath(Mesh("..#.", "..#.", "..#."), new Vector2Int(0, 0), new Vector2Int(3, 2)));
        }

        [Fact]
        public void AStarNeverCutsTheCornerOfAnObstacle()
        {
            var path = new AStar().FindPath(Mesh(".#..", "....", "...."), new Vector2Int(0, 0), new Vector2Int(1, 1)).ToList();

            Assert.Equal(new[] { new Vector2Int(0, 1), new Vector2Int(1, 1) }, path.Select(n => n.Location));
        }
    }
}
