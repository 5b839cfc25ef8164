/*
 * Holds A* costs for a node: G is the cost from the start, H is the estimate to the goal, and F is
 * their sum, recomputed on each read.
 */
namespace Pathfinding
{
    public class NodeRating
    {
        private int g;
        private int h;

        public NodeRating()
            : this(0, 0) { }

        public NodeRating(int g, int h)
        {
            this.g = g;
            this.h = h;
        }

        public int F => g + h;

        public int G
        {
            get => g;
            set => g = value;
        }

        public int H
        {
            get => h;
            set => h = value;
        }
    }
}
