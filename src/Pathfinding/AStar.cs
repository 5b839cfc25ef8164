/*
 * Finds a grid path with A* on a node array whose nodes carry their own index, cost rating and
 * parent. FindPath resets the open, closed and result lists, then repeatedly takes the best open
 * node and closes it. It stops at the goal and otherwise rates the node's neighbours. Ratings and
 * parents live on the mesh nodes, so they persist between searches and are overwritten as nodes
 * are reached again; because the search state sits in fields, one instance runs one search at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pathfinding
{
    public class AStar
    {
        private Node startNode;
        private Node finalNode;
        private Node currentNode;

        private List<Node> openList;
        private List<Node> closedList;
        private List<Node> foundPath;

        /// <summary>
        /// Start and final are array indices and must be in range. Returns the steps after the
        /// start up to and including the goal, in order, or an empty list when the goal is
        /// unreachable or equals the start.
        /// </summary>
        public List<Node> FindPath(Node[,] mesh, Vector2Int start, Vector2Int final)
        {
            InitList();

            startNode = mesh[start.x, start.y];
            finalNode = mesh[final.x, final.y];

            openList.Add(startNode);

            while (openList.Count > 0)
            {
                UpdateCurrentNode();
                openList.Remove(currentNode);
                closedList.Add(currentNode);

                if (currentNode.Location == finalNode.Location)
                {
                    RetracePath();
                    break;
                }
                UpdateNeighbours(mesh);
            }

            return foundPath;
        }

        private void InitList()
        {
            openList = new List<Node>();
            closedList = new List<Node>();
            foundPath = new List<Node>();
        }

        /// <summary>
        /// Takes the open node with the lowest F, and of equal F the one with the lower H.
        /// </summary>
        private void UpdateCurrentNode()
        {
            // A linear scan; among full ties, the node earliest in the list wins.
            currentNode = openList[0];
            foreach (var node in openList)
            {
                if (node.Rating.F < currentNode.Rating.F || node.Rating.F == currentNode.Rating.F && node.Rating.H < currentNode.Rating.H)
                {
                    currentNode = node;
                }
            }
        }

        private List<Node> GetNeighbors(Node[,] mesh, Node node)
        {
            var neighbors = new List<Node>();
            var location = node.Location;

            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    if (x == 0 && y == 0)
                    {
                        continue;
                    }

                    int checkX = location.x + x;
                    int checkY = location.y + y;

                    // Diagonals are added only when both orthogonal cells beside them are free, so
                    // going from (5, 5) to (6, 6) needs (6, 5) and (5, 6) open; obstacle
                    // neighbours themselves are dropped later in UpdateNeighbours.
                    if (checkX >= 0 && checkX < mesh.GetLength(0) && checkY >= 0 && checkY < mesh.GetLength(1))
                    {
                        if ((x == 0 || y == 0) || !(mesh[checkX, location.y].Obstacle || mesh[location.x, checkY].Obstacle))
                        {
                            neighbors.Add(mesh[checkX, checkY]);
                        }
                    }
                }
            }

            return neighbors;
        }

        private void UpdateNeighbours(Node[,] mesh)
        {
            var neighbors = GetNeighbors(mesh, currentNode);

            foreach (var node in neighbors)
            {
                if (node.Obstacle || closedList.Contains(node))
                {
                    continue;
                }

                int gCost = currentNode.Rating.G + GetDistance(currentNode, node);
                // Nodes not yet open are always rated, so stale G values left from an earlier
                // search do not block them.
                if (gCost < node.Rating.G || !openList.Contains(node))
                {
                    UpdateRating(node);
                    if (!openList.Contains(node))
                    {
                        openList.Add(node);
                    }
                }
            }
        }

        private static int GetDistance(Node nodeA, Node nodeB)
        {
            int dstX = Math.Abs(nodeA.Location.x - nodeB.Location.x);
            int dstY = Math.Abs(nodeA.Location.y - nodeB.Location.y);

            if (dstX > dstY)
            {
                // Octile distance with 10 per straight step and 14 per diagonal: dx 3 and dy 1
                // give 14 + 20 = 34.
                return 14 * dstY + 10 * (dstX - dstY);
            }

            return 14 * dstX + 10 * (dstY - dstX);
        }

        private void UpdateRating(Node node)
        {
            node.Rating.G = currentNode.Rating.G + GetDistance(currentNode, node);
            node.Rating.H = GetDistance(node, finalNode);
            node.Parent = currentNode;
        }

        private void RetracePath()
        {
            currentNode = finalNode;

            // Walks parents back from the goal; the start node itself is never added.
            while (currentNode.Location != startNode.Location)
            {
                foundPath.Add(currentNode);
                currentNode = currentNode.Parent;
            }

            foundPath.Reverse();
        }
    }
}
