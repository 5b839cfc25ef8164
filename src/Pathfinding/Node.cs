/*
 * Represents one grid cell for A*: whether it blocks movement, its grid index, its cost rating and
 * the node it was reached from. The shorter constructors chain to the full one with no obstacle, a
 * new zero rating and no parent. The copy constructor shares the source's rating object and
 * parent, since both are class references, rather than copying them.
 */
using Systems;
using UnityEngine;

namespace Pathfinding
{
    public class Node
    {
        private bool obstacle;
        private Vector2Int location;
        private NodeRating rating;
        private Node parent;

        public Node()
            : this(false, default){ }

        public Node(bool obstacle, Vector2Int location)
            : this(obstacle, location, new NodeRating(), null) { }

        public Node(bool obstacle, Vector2Int location, NodeRating rating, Node parent)
        {
            this.obstacle = obstacle;
            this.location = location;
            this.rating = rating;
            this.parent = parent;
        }

        public Node(Node node) 
            : this(node.Obstacle, node.Location, node.Rating, node.Parent) { }

        public bool Obstacle
        {
            get => obstacle;
            set => obstacle = value;
        }

        public Vector2Int Location
        {
            get => location;
            set => location = value;
        }

        public NodeRating Rating
        {
            get => rating;
            set => rating = value;
        }

        public Node Parent
        {
            get => parent;
            set => parent = value;
        }
    }
}
