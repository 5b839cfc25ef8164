/*
 * Gives entities their next step toward a target. It picks the grid for the entity type, converts
 * tile coordinates to grid indices as (x + 10, -y), runs the shared AStar instance, and converts
 * the first node of the path back to tile coordinates.
 */
using System;
using System.Linq;
using Controllers;
using Pathfinding;
using UnityEngine;

namespace Systems
{
    public class PathfindingSystem
    {
        private readonly LevelController levelController;
        private readonly AStar astar = new();

        public PathfindingSystem(LevelController levelController)
        {
            this.levelController = levelController;
        }

        public Vector2Int? FindPath(EntityType entityType, Vector2Int start, Vector2Int final)
        {
            var mesh = GetMesh(entityType);
            start = new Vector2Int(start.x + 10, -start.y);
            final = new Vector2Int(final.x + 10, -final.y);

            var path = astar.FindPath(mesh, start, final);
            if (path.Count == 0)
            {
                // Null when the target is unreachable or the entity is already there.
                return null;
            }

            var node = path.First().Location;

            return new Vector2Int(node.x - 10, -node.y);
        }

        private Node[,] GetMesh(EntityType entityType)
        {
            // The goblin variants share the goblin grid; any type without a grid throws.
            return entityType switch
            {
                EntityType.Goblin or EntityType.GoblinArcher or EntityType.GoblinWizard =>
                    levelController.GoblinMesh,
                EntityType.Spider => 
                    levelController.SpiderMesh,
                EntityType.Fireball => 
                    levelController.FireballMesh,
                _ => throw new Exception("Unknown entity type")
             };
        }
    }
}
