// Engine stand-in: a plain replacement for the Unity engine's 2D physics, axis-aligned boxes
// only. It is not the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    internal readonly record struct Box(float MinX, float MinY, float MaxX, float MaxY)
    {
        public static Box At(Vector2 center, Vector2 size) => new(center.x - size.x / 2, center.y - size.y / 2, center.x + size.x / 2, center.y + size.y / 2);

        public float Min(int axis) => axis == 0 ? MinX : MinY;
        public float Max(int axis) => axis == 0 ? MaxX : MaxY;

        /// <summary>
        /// Touching is not overlapping.
        /// </summary>
        public bool Overlaps(Box other, int axis) => Min(axis) < other.Max(axis) - Physics2D.Epsilon && other.Min(axis) < Max(axis) - Physics2D.Epsilon;
        public bool Overlaps(Box other) => Overlaps(other, 0) && Overlaps(other, 1);
        public Box Union(Box other) => new(Math.Min(MinX, other.MinX), Math.Min(MinY, other.MinY), Math.Max(MaxX, other.MaxX), Math.Max(MaxY, other.MaxY));
        public Box Grow(float d) => new(MinX - d, MinY - d, MaxX + d, MaxY + d);
    }

    public struct LayerMask
    {
        private static readonly List<string> names = new() { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new() { value = value };

        /// <summary>
        /// A name not seen before is given the next free layer.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!names.Contains(layerName))
            {
                names.Add(layerName);
            }
            return names.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float gravityScale = 1;

        public float linearVelocityX
        {
            get => linearVelocity.x;
            set => linearVelocity.x = value;
        }

        public float linearVelocityY
        {
            get => linearVelocity.y;
            set => linearVelocity.y = value;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>
        /// The boxes of this collider that may meet the area.
        /// </summary>
        internal abstract IEnumerable<Box> Boxes(Box area);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new(1, 1);

        internal Box Box => Box.At((Vector2)transform.position + offset, size);

        internal override IEnumerable<Box> Boxes(Box area) => new[] { Box };
    }

    public static class Physics2D
    {
        internal const float Epsilon = 1e-4f;

        /// <summary>
        /// A solid that reaches at most this far above a body's bottom or below its top doesn't
        /// block it sideways; one under its bottom lifts the body onto it.
        /// </summary>
        private const float Step = 0.1f;
        internal static HashSet<(Collider2D, Collider2D)> Contacts = new();

        private static IEnumerable<Collider2D> Colliders(int layerMask = ~0)
        {
            return Engine.Live.Where(o => o.activeInHierarchy && (layerMask & 1 << o.layer) != 0)
                .SelectMany(o => o.components.OfType<Collider2D>());
        }

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask) => Overlap(Box.At(point, size), layerMask);

        /// <summary>
        /// A point on an edge is in the collider.
        /// </summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask) => Overlap(Box.At(point, Vector2.zero).Grow(2 * Epsilon), layerMask);

        private static Collider2D Overlap(Box box, int layerMask) => Colliders(layerMask).FirstOrDefault(c => c.Boxes(box).Any(b => b.Overlaps(box)));

        /// <summary>
        /// The nearest hit; a ray that starts inside a collider hits it.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var d = direction.normalized;
            var area = Box.At(origin, Vector2.zero).Union(Box.At(origin + d * distance, Vector2.zero));
            var hit = new RaycastHit2D();
            float best = float.MaxValue;
            foreach (var collider in Colliders(layerMask))
            {
                foreach (var box in collider.Boxes(area))
                {
                    float enter = 0, exit = distance;
                    for (int axis = 0; axis < 2; axis++)
                    {
                        float o = axis == 0 ? origin.x : origin.y, v = axis == 0 ? d.x : d.y;
                        if (Math.Abs(v) < 1e-9)
                        {
                            exit = o > box.Min(axis) && o < box.Max(axis) ? exit : -1;
                            continue;
                        }
                        float t1 = (box.Min(axis) - o) / v, t2 = (box.Max(axis) - o) / v;
                        enter = Math.Max(enter, Math.Min(t1, t2));
                        exit = Math.Min(exit, Math.Max(t1, t2));
                    }
                    if (enter <= exit && enter < best)
                    {
                        best = enter;
                        hit.collider = collider;
                    }
                }
            }
            return hit;
        }

        /// <summary>
        /// Sweeps the circle in steps of 0.05 and gives the first collider it meets.
        /// </summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            var d = direction.normalized;
            var area = Box.At(origin, Vector2.zero).Union(Box.At(origin + d * distance, Vector2.zero)).Grow(radius);
            var boxes = Colliders(layerMask).SelectMany(c => c.Boxes(area).Select(b => (c, b))).ToList();
            for (float t = 0; t <= distance + Epsilon; t += 0.05f)
            {
                var center = origin + d * t;
                foreach (var (collider, box) in boxes)
                {
                    float dx = Math.Clamp(center.x, box.MinX, box.MaxX) - center.x;
                    float dy = Math.Clamp(center.y, box.MinY, box.MaxY) - center.y;
                    if (dx * dx + dy * dy < radius * radius)
                    {
                        return new RaycastHit2D { collider = collider };
                    }
                }
            }
            return default;
        }

        /// <summary>
        /// Moves each body by its velocity after gravity, blocked per axis by solid colliders
        /// without a body, then sends the trigger enter and exit messages to both sides.
        /// </summary>
        internal static void Simulate(float dt)
        {
            var colliders = Colliders().ToList();
            foreach (var body in Engine.Live.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null))
            {
                body.linearVelocity.y -= 9.81f * body.gravityScale * dt;
                var box = body.GetComponent<BoxCollider2D>();
                var move = body.linearVelocity * dt;
                if (box == null || box.isTrigger)
                {
                    body.transform.position += (Vector3)move;
                    continue;
                }
                float x = Sweep(box, 0, move.x, colliders);
                body.transform.position += new Vector3(x, 0);
                body.transform.position += new Vector3(0, Lift(box, colliders));
                float y = Sweep(box, 1, move.y, colliders);
                body.transform.position += new Vector3(0, y);
                body.linearVelocity = new Vector2(x == move.x ? body.linearVelocityX : 0, y == move.y ? body.linearVelocityY : 0);
            }

            var contacts = new HashSet<(Collider2D, Collider2D)>();
            foreach (var a in colliders.OfType<BoxCollider2D>().Where(c => c.GetComponent<Rigidbody2D>() != null))
            {
                foreach (var b in colliders.Where(b => b.gameObject != a.gameObject && (a.isTrigger || b.isTrigger)))
                {
                    if (b.Boxes(a.Box).Any(x => x.Overlaps(a.Box)))
                    {
                        contacts.Add(a.id < b.id ? (a, b) : (b, a));
                    }
                }
            }
            var previous = Contacts.Where(p => p.Item1 && p.Item2).ToList();
            Contacts = contacts;
            foreach (var (a, b) in contacts.Except(previous))
            {
                Tell(a, b, "OnTriggerEnter2D");
            }
            foreach (var (a, b) in previous.Except(contacts))
            {
                Tell(a, b, "OnTriggerExit2D");
            }
        }

        private static void Tell(Collider2D a, Collider2D b, string message)
        {
            foreach (var (to, other) in new[] { (a, b), (b, a) })
            {
                foreach (var behaviour in to.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    Engine.Invoke(behaviour, message, other);
                }
            }
        }

        /// <summary>
        /// Bodies pass through one another; what blocks them is a solid collider without a body.
        /// </summary>
        private static bool IsSolid(Collider2D collider) => !collider.isTrigger && collider.GetComponent<Rigidbody2D>() == null;

        /// <summary>
        /// How far the box must rise to stand on a solid that it overlaps by at most Step.
        /// </summary>
        private static float Lift(BoxCollider2D collider, List<Collider2D> colliders)
        {
            var me = collider.Box;
            return colliders.Where(IsSolid).SelectMany(c => c.Boxes(me)).Where(b => b.Overlaps(me))
                .Select(b => b.MaxY - me.MinY).Where(d => d <= Step).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// How far the box may move along the axis before it meets a solid collider. Sideways, a solid
        /// that only grazes the box's bottom or top by at most Step does not block it.
        /// </summary>
        private static float Sweep(BoxCollider2D collider, int axis, float move, List<Collider2D> colliders)
        {
            var me = collider.Box;
            var area = me.Union(axis == 0 ? me with { MinX = me.MinX + move, MaxX = me.MaxX + move } : me with { MinY = me.MinY + move, MaxY = me.MaxY + move });
            foreach (var solid in colliders.Where(IsSolid))
            {
                foreach (var box in solid.Boxes(area).Where(b => b.Overlaps(me, 1 - axis) && (axis == 1 || b.MaxY - me.MinY > Step && me.MaxY - b.MinY > Step)))
                {
                    if (move > 0 && box.Min(axis) >= me.Max(axis) - Epsilon)
                    {
                        move = Math.Min(move, box.Min(axis) - me.Max(axis));
                    }
                    if (move < 0 && box.Max(axis) <= me.Min(axis) + Epsilon)
                    {
                        move = Math.Max(move, box.Max(axis) - me.Min(axis));
                    }
                }
            }
            return move;
        }
    }
}

namespace UnityEngine.Tilemaps
{
    /// <summary>
    /// Each tile of the tilemap on this object is a 1 x 1 box centred on its cell.
    /// </summary>
    public class TilemapCollider2D : Collider2D
    {
        internal override IEnumerable<Box> Boxes(Box area)
        {
            var tilemap = GetComponent<Tilemap>();
            for (int x = (int)MathF.Floor(area.MinX + 0.5f); x <= (int)MathF.Floor(area.MaxX + 0.5f); x++)
            {
                for (int y = (int)MathF.Floor(area.MinY + 0.5f); y <= (int)MathF.Floor(area.MaxY + 0.5f); y++)
                {
                    if (tilemap.HasTile(new Vector3Int(x, y)))
                    {
                        yield return new Box(x - 0.5f, y - 0.5f, x + 0.5f, y + 0.5f);
                    }
                }
            }
        }
    }
}
