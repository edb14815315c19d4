// Stand-in for Unity's 2D physics (Physics2D / Box2D): plain axis-aligned boxes, no rotation, no
// bounce, Unity's default friction on what a body stands on. Bodies move by their velocity (plus
// gravity when not kinematic) each physics step; overlapping solid boxes are pushed apart along the
// shallower axis; triggers and collisions are reported to the game by message (OnTriggerEnter2D,
// OnCollisionEnter2D, OnCollisionStay2D).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Simulates 2D box physics for game code. Each Step moves every body, either to its
    /// MovePosition target or by its velocity plus scaled gravity. It then carries dynamic riders
    /// standing on kinematic or MovePosition-driven bodies and pushes overlapping solid boxes
    /// apart, largest overlap first. A second pass over box pairs within Skin of each other sends
    /// trigger and collision messages. The touching pairs are kept in static sets that the next
    /// Step reads for carrying, Stay messages and friction, and they last until Reset. Raycast runs
    /// slab tests against every active box whose layer is in the mask and returns the nearest hit.
    /// </summary>
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    // A body: moves its GameObject (and with it every collider on it or below it) each physics step.
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public bool isKinematic;
        public RigidbodyConstraints2D constraints;

        // A MovePosition waiting for the next physics step (not carried over to a copy).
        [NonSerialized] private bool hasPendingMove;
        [NonSerialized] private Vector2 pendingMove;

        // Applied at the next physics step: the body is placed there instead of moving by velocity.
        public void MovePosition(Vector2 position)
        {
            pendingMove = position;
            hasPendingMove = true;
        }

        internal bool TakePendingMove(out Vector2 position)
        {
            position = pendingMove;
            if (!hasPendingMove)
                return false;
            hasPendingMove = false;
            return true;
        }

        internal bool FrozenX { get { return (constraints & RigidbodyConstraints2D.FreezePositionX) != 0; } }
        internal bool FrozenY { get { return (constraints & RigidbodyConstraints2D.FreezePositionY) != 0; } }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
        public Vector2 point;
    }

    // What a receiver of OnCollisionEnter2D / OnCollisionStay2D is told about the other side.
    public class Collision2D
    {
        private readonly ContactPoint2D contact;

        internal Collision2D(Collider2D other, Rigidbody2D otherBody, ContactPoint2D contact)
        {
            collider = other;
            gameObject = other.gameObject;
            rigidbody = otherBody;
            this.contact = contact;
        }

        public Collider2D collider { get; private set; }
        public GameObject gameObject { get; private set; }
        public Rigidbody2D rigidbody { get; private set; }

        /// <summary>
        /// Writes at most one contact, the midpoint of the shared face, and returns 1, whereas
        /// Unity's GetContacts writes all of the collision's contact points, up to the array's
        /// length.
        /// </summary>
        public int GetContacts(ContactPoint2D[] contacts)
        {
            if (contacts == null || contacts.Length == 0)
                return 0;
            contacts[0] = contact;
            return 1;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 normal;
        public Vector2 point;
        public float distance;

        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        // Boxes this close (or closer) count as touching, so a body resting on the ground keeps
        // getting OnCollisionStay2D.
        private const float Skin = 0.02f;

        // Unity's default friction (0.4 on both sides) slows a body sliding on what it stands on.
        private const float Friction = 0.4f;

        // Layer pairs that neither collide nor trigger, as the project's layer collision matrix sets.
        private static HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore)
                ignoredLayers.Add(key);
            else
                ignoredLayers.Remove(key);
        }

        // Trigger pairs currently inside each other (entered once until they separate).
        private static HashSet<Pair> triggerPairs = new HashSet<Pair>();
        // Solid pairs touching at the end of the last step, with the normal toward the first collider.
        private static Dictionary<Pair, Vector2> contacts = new Dictionary<Pair, Vector2>();

        internal static void Reset()
        {
            triggerPairs = new HashSet<Pair>();
            contacts = new Dictionary<Pair, Vector2>();
            ignoredLayers = new HashSet<(int, int)>();
            gravity = new Vector2(0f, -9.81f);
        }

        // ---------------------------------------------------------------- raycast

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = new RaycastHit2D();
            float len = MathF.Sqrt(direction.x * direction.x + direction.y * direction.y);
            if (len <= 0f || float.IsNaN(len))
                return best;
            float dx = direction.x / len;
            float dy = direction.y / len;
            if (distance < 0f)
                return best;

            float bestT = float.PositiveInfinity;
            foreach (BoxCollider2D box in Host.ActiveComponents<BoxCollider2D>())
            {
                if (!Alive(box))
                    continue;
                if (((1 << box.gameObject.layer) & layerMask) == 0)
                    continue;
                Box b = Measure(box);
                float minX = b.cx - b.hx, maxX = b.cx + b.hx, minY = b.cy - b.hy, maxY = b.cy + b.hy;

                float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
                int enterAxis = -1;
                if (!Slab(origin.x, dx, minX, maxX, 0, ref tEnter, ref tExit, ref enterAxis))
                    continue;
                if (!Slab(origin.y, dy, minY, maxY, 1, ref tEnter, ref tExit, ref enterAxis))
                    continue;
                if (tExit < 0f || tEnter > tExit)
                    continue;

                float t;
                Vector2 normal;
                if (tEnter <= 0f)
                {
                    // The ray starts inside (or on) the box.
                    t = 0f;
                    normal = new Vector2(-dx, -dy);
                }
                else
                {
                    t = tEnter;
                    normal = enterAxis == 0 ? new Vector2(dx > 0f ? -1f : 1f, 0f) : new Vector2(0f, dy > 0f ? -1f : 1f);
                }
                if (t > distance || t >= bestT)
                    continue;
                bestT = t;
                best.collider = box;
                best.normal = normal;
                best.point = new Vector2(origin.x + dx * t, origin.y + dy * t);
                best.distance = t;
            }
            return best;
        }

        // Narrows [tEnter, tExit] to where the ray is within [min, max] on one axis.
        private static bool Slab(float o, float d, float min, float max, int axis, ref float tEnter, ref float tExit, ref int enterAxis)
        {
            if (d == 0f)
                return o >= min && o <= max;
            float t1 = (min - o) / d;
            float t2 = (max - o) / d;
            if (t1 > t2)
            {
                float s = t1; t1 = t2; t2 = s;
            }
            if (t1 > tEnter)
            {
                tEnter = t1;
                enterAxis = axis;
            }
            if (t2 < tExit)
                tExit = t2;
            return true;
        }

        // ---------------------------------------------------------------- step

        internal static void Step(float dt)
        {
            // 1. Move the bodies.
            List<Rigidbody2D> bodies = Host.ActiveComponents<Rigidbody2D>();
            var deltas = new Dictionary<Rigidbody2D, Vector2>(ReferenceEqualityComparer.Instance);
            var movedByMovePosition = new HashSet<Rigidbody2D>(ReferenceEqualityComparer.Instance);
            foreach (Rigidbody2D rb in bodies)
            {
                if (rb == null)
                    continue;
                Transform t = rb.transform;
                Vector3 p = t.position;
                float nx = p.x, ny = p.y;
                Vector2 target;
                if (rb.TakePendingMove(out target))
                {
                    if (!rb.FrozenX) nx = target.x;
                    if (!rb.FrozenY) ny = target.y;
                    movedByMovePosition.Add(rb);
                }
                else
                {
                    Vector2 v = rb.velocity;
                    if (!rb.isKinematic)
                    {
                        v.x += gravity.x * rb.gravityScale * dt;
                        v.y += gravity.y * rb.gravityScale * dt;
                        if (rb.FrozenX) v.x = 0f;
                        if (rb.FrozenY) v.y = 0f;
                        rb.velocity = v;
                    }
                    if (!rb.FrozenX) nx += v.x * dt;
                    if (!rb.FrozenY) ny += v.y * dt;
                }
                if (nx != p.x || ny != p.y)
                {
                    t.position = new Vector3(nx, ny, p.z);
                    deltas[rb] = new Vector2(nx - p.x, ny - p.y);
                }
            }

            // A dynamic body resting on top of a kinematic (or MovePosition-driven) body at the end
            // of the last step is carried along by that body's move.
            CarryRiders(deltas, movedByMovePosition);

            // Measure the boxes once; pushes below keep them up to date.
            List<Box> boxes = new List<Box>();
            var bodyBoxes = new Dictionary<Rigidbody2D, List<Box>>(ReferenceEqualityComparer.Instance);
            foreach (BoxCollider2D c in Host.ActiveComponents<BoxCollider2D>())
            {
                if (!Alive(c))
                    continue;
                Box b = Measure(c);
                b.index = boxes.Count;
                boxes.Add(b);
                if (b.body != null)
                {
                    List<Box> list;
                    if (!bodyBoxes.TryGetValue(b.body, out list))
                    {
                        list = new List<Box>();
                        bodyBoxes[b.body] = list;
                    }
                    list.Add(b);
                }
            }

            // 2a. Push solid overlaps apart (the largest overlaps first, so a body crossing the seam
            // between two ground boxes is held up by the one it stands on, not stopped by the other).
            List<Candidate> solid = Candidates(boxes, 0f, true);
            solid.Sort((m, n) =>
            {
                int c = n.area.CompareTo(m.area);
                return c != 0 ? c : m.order.CompareTo(n.order);
            });
            foreach (Candidate cand in solid)
                Resolve(cand.a, cand.b, bodyBoxes);

            // 2b. Report triggers and contacts, in hierarchy order.
            var newTriggers = new HashSet<Pair>();
            var newContacts = new Dictionary<Pair, Vector2>();
            foreach (Candidate cand in Candidates(boxes, Skin, false))
            {
                Box a = cand.a, b = cand.b;
                if (!Alive(a.collider) || !Alive(b.collider))
                    continue;
                Pair key = new Pair(a.collider, b.collider);
                float ox, oy;
                Overlap(a, b, out ox, out oy);

                if (a.collider.isTrigger || b.collider.isTrigger)
                {
                    if (ox <= 0f || oy <= 0f)
                        continue;
                    newTriggers.Add(key);
                    if (triggerPairs.Contains(key))
                        continue;
                    SendTrigger(a, b);
                    SendTrigger(b, a);
                    continue;
                }

                if (!a.dynamic && !b.dynamic)
                    continue;
                if (ox <= -Skin || oy <= -Skin || (ox <= 0f && oy <= 0f))
                    continue;

                // Normal toward a along the axis of least overlap (the gap axis when only touching).
                Vector2 normalA;
                Vector2 point;
                if (ox < oy)
                {
                    float s = a.cx >= b.cx ? 1f : -1f;
                    normalA = new Vector2(s, 0f);
                    float faceA = a.cx - s * a.hx, faceB = b.cx + s * b.hx;
                    float lo = MathF.Max(a.cy - a.hy, b.cy - b.hy), hi = MathF.Min(a.cy + a.hy, b.cy + b.hy);
                    point = new Vector2((faceA + faceB) * 0.5f, (lo + hi) * 0.5f);
                }
                else
                {
                    float s = a.cy >= b.cy ? 1f : -1f;
                    normalA = new Vector2(0f, s);
                    float faceA = a.cy - s * a.hy, faceB = b.cy + s * b.hy;
                    float lo = MathF.Max(a.cx - a.hx, b.cx - b.hx), hi = MathF.Min(a.cx + a.hx, b.cx + b.hx);
                    point = new Vector2((lo + hi) * 0.5f, (faceA + faceB) * 0.5f);
                }
                newContacts[key] = normalA;
                string message = contacts.ContainsKey(key) ? "OnCollisionStay2D" : "OnCollisionEnter2D";

                ContactPoint2D forA = new ContactPoint2D { normal = normalA, point = point };
                ContactPoint2D forB = new ContactPoint2D { normal = new Vector2(-normalA.x, -normalA.y), point = point };
                SendCollision(message, a, b, forA);
                SendCollision(message, b, a, forB);
            }
            // A collider a handler turned off during this step starts over (it can enter again).
            newTriggers.RemoveWhere(k => !Alive(k.a) || !Alive(k.b));
            foreach (Pair k in new List<Pair>(newContacts.Keys))
            {
                if (!Alive(k.a) || !Alive(k.b))
                    newContacts.Remove(k);
            }
            // Triggers only ever get OnTriggerEnter2D, and collisions only get Enter and Stay.
            // Unity also sends OnTriggerStay2D, OnTriggerExit2D and OnCollisionExit2D, but this
            // stub never does, so a pair dropped from these sets separates without any message.
            triggerPairs = newTriggers;
            contacts = newContacts;

            // 3. Friction on the bodies standing on something.
            var slowed = new HashSet<Rigidbody2D>(ReferenceEqualityComparer.Instance);
            foreach (KeyValuePair<Pair, Vector2> entry in contacts)
            {
                if (entry.Value.y > 0.5f)
                    ApplyFriction(BodyOf(entry.Key.a), dt, slowed);
                else if (entry.Value.y < -0.5f)
                    ApplyFriction(BodyOf(entry.Key.b), dt, slowed);
            }
        }

        private static void ApplyFriction(Rigidbody2D body, float dt, HashSet<Rigidbody2D> slowed)
        {
            if (body == null || body.isKinematic || !slowed.Add(body))
                return;
            Vector2 v = body.velocity;
            v.x = Mathf.MoveTowards(v.x, 0f, Friction * Math.Abs(gravity.y) * Math.Max(body.gravityScale, 0f) * dt);
            body.velocity = v;
        }

        private static void CarryRiders(Dictionary<Rigidbody2D, Vector2> deltas, HashSet<Rigidbody2D> movedByMovePosition)
        {
            if (deltas.Count == 0 || contacts.Count == 0)
                return;
            var carried = new HashSet<Rigidbody2D>(ReferenceEqualityComparer.Instance);
            foreach (KeyValuePair<Pair, Vector2> entry in contacts)
            {
                Collider2D a = entry.Key.a, b = entry.Key.b;
                if (!Alive(a) || !Alive(b))
                    continue;
                Vector2 n = entry.Value;
                if (n.y > 0.5f)
                    Carry(a, b, deltas, movedByMovePosition, carried);
                else if (n.y < -0.5f)
                    Carry(b, a, deltas, movedByMovePosition, carried);
            }
        }

        private static void Carry(Collider2D rider, Collider2D under, Dictionary<Rigidbody2D, Vector2> deltas,
            HashSet<Rigidbody2D> movedByMovePosition, HashSet<Rigidbody2D> carried)
        {
            Rigidbody2D riderBody = BodyOf(rider);
            Rigidbody2D underBody = BodyOf(under);
            if (riderBody == null || underBody == null || ReferenceEquals(riderBody, underBody))
                return;
            if (riderBody.isKinematic || carried.Contains(riderBody))
                return;
            if (!underBody.isKinematic && !movedByMovePosition.Contains(underBody))
                return;
            Vector2 d;
            if (!deltas.TryGetValue(underBody, out d))
                return;
            carried.Add(riderBody);
            float dx = riderBody.FrozenX ? 0f : d.x;
            float dy = riderBody.FrozenY ? 0f : d.y;
            if (dx == 0f && dy == 0f)
                return;
            Transform t = riderBody.transform;
            Vector3 p = t.position;
            t.position = new Vector3(p.x + dx, p.y + dy, p.z);
        }

        // Pairs of boxes closer than margin where at least one has a body and they do not share one.
        // solidOnly: only solid pairs with a dynamic side that really overlap (for pushing).
        private static List<Candidate> Candidates(List<Box> boxes, float margin, bool solidOnly)
        {
            var result = new List<Candidate>();
            int n = boxes.Count;
            for (int i = 0; i < n; i++)
            {
                Box a = boxes[i];
                if (a.body == null)
                    continue;
                for (int j = 0; j < n; j++)
                {
                    if (j == i)
                        continue;
                    Box b = boxes[j];
                    if (b.body != null && j < i)
                        continue; // that pair is taken when i is j
                    if (b.body != null && ReferenceEquals(a.body, b.body))
                        continue;
                    if (ignoredLayers.Contains((Math.Min(a.collider.gameObject.layer, b.collider.gameObject.layer), Math.Max(a.collider.gameObject.layer, b.collider.gameObject.layer))))
                        continue;
                    if (solidOnly)
                    {
                        if (a.collider.isTrigger || b.collider.isTrigger)
                            continue;
                        if (!a.dynamic && !b.dynamic)
                            continue;
                    }
                    float ox, oy;
                    Overlap(a, b, out ox, out oy);
                    if (solidOnly ? (ox <= 0f || oy <= 0f) : (ox <= -margin || oy <= -margin))
                        continue;
                    Box first = i < j ? a : b, second = i < j ? b : a;
                    result.Add(new Candidate
                    {
                        a = first,
                        b = second,
                        area = ox * oy,
                        order = (long)first.index * n + second.index
                    });
                }
            }
            result.Sort((m, k) => m.order.CompareTo(k.order));
            return result;
        }

        // Pushes the dynamic side(s) of an overlapping solid pair apart along the shallower axis.
        private static void Resolve(Box a, Box b, Dictionary<Rigidbody2D, List<Box>> bodyBoxes)
        {
            if (!Alive(a.collider) || !Alive(b.collider))
                return;
            float ox, oy;
            Overlap(a, b, out ox, out oy);
            if (ox <= 0f || oy <= 0f)
                return;

            bool alongX = ox < oy;
            float depth = alongX ? ox : oy;
            // s: direction that moves a away from b along the axis.
            float s = alongX ? (a.cx >= b.cx ? 1f : -1f) : (a.cy >= b.cy ? 1f : -1f);

            bool aMoves = a.dynamic && !(alongX ? a.body.FrozenX : a.body.FrozenY);
            bool bMoves = b.dynamic && !(alongX ? b.body.FrozenX : b.body.FrozenY);
            float shareA = aMoves ? (bMoves ? 0.5f : 1f) : 0f;
            float shareB = bMoves ? (aMoves ? 0.5f : 1f) : 0f;

            if (shareA > 0f)
                Push(a.body, alongX, s * depth * shareA, bodyBoxes);
            if (shareB > 0f)
                Push(b.body, alongX, -s * depth * shareB, bodyBoxes);
            if (a.dynamic)
                StopInto(a.body, alongX, s);
            if (b.dynamic)
                StopInto(b.body, alongX, -s);
        }

        private static void Push(Rigidbody2D body, bool alongX, float amount, Dictionary<Rigidbody2D, List<Box>> bodyBoxes)
        {
            Transform t = body.transform;
            Vector3 p = t.position;
            t.position = alongX ? new Vector3(p.x + amount, p.y, p.z) : new Vector3(p.x, p.y + amount, p.z);
            List<Box> list;
            if (bodyBoxes.TryGetValue(body, out list))
            {
                foreach (Box b in list)
                {
                    if (alongX) b.cx += amount;
                    else b.cy += amount;
                }
            }
        }

        // Zeroes the body's velocity component that points against away (i.e. into the other side).
        private static void StopInto(Rigidbody2D body, bool alongX, float away)
        {
            Vector2 v = body.velocity;
            if (alongX)
            {
                if (v.x * away < 0f)
                    v.x = 0f;
            }
            else if (v.y * away < 0f)
                v.y = 0f;
            body.velocity = v;
        }

        private static void SendTrigger(Box receiver, Box other)
        {
            Deliver(receiver, other, "OnTriggerEnter2D", other.collider);
        }

        private static void SendCollision(string message, Box receiver, Box other, ContactPoint2D contact)
        {
            if (!Alive(receiver.collider) || !Alive(other.collider))
                return;
            Deliver(receiver, other, message, new Collision2D(other.collider, other.body, contact));
        }

        // To the collider's GameObject and, if different, its body's GameObject.
        private static void Deliver(Box receiver, Box other, string message, object arg)
        {
            if (!Alive(receiver.collider) || !Alive(other.collider))
                return;
            GameObject go = receiver.collider.gameObject;
            go.SendMessageInternal(message, arg);
            Rigidbody2D body = receiver.body;
            if (body == null)
                return;
            GameObject bodyObject = body.gameObject;
            if (bodyObject == null || ReferenceEquals(bodyObject, go))
                return;
            if (!Alive(receiver.collider) || !Alive(other.collider))
                return;
            bodyObject.SendMessageInternal(message, arg);
        }

        // ---------------------------------------------------------------- helpers

        private static bool Alive(Collider2D c)
        {
            if (c == null || !c.enabled)
                return false;
            GameObject go = c.gameObject;
            return go != null && go.activeInHierarchy;
        }

        private static Rigidbody2D BodyOf(Collider2D c)
        {
            Rigidbody2D body = c.GetComponentInParent<Rigidbody2D>();
            return body != null ? body : null;
        }

        private static Box Measure(BoxCollider2D c)
        {
            Transform t = c.transform;
            Vector2 off = c.offset;
            Vector3 centre = t.TransformPoint(new Vector3(off.x, off.y, 0f));
            Vector3 scale = t.lossyScale;
            Rigidbody2D body = BodyOf(c);
            return new Box
            {
                collider = c,
                body = body,
                dynamic = body != null && !body.isKinematic,
                cx = centre.x,
                cy = centre.y,
                hx = MathF.Abs(c.size.x * scale.x) * 0.5f,
                hy = MathF.Abs(c.size.y * scale.y) * 0.5f
            };
        }

        // Overlap depth on each axis (negative: the gap between the boxes on that axis).
        private static void Overlap(Box a, Box b, out float ox, out float oy)
        {
            ox = a.hx + b.hx - MathF.Abs(a.cx - b.cx);
            oy = a.hy + b.hy - MathF.Abs(a.cy - b.cy);
        }

        private sealed class Box
        {
            public BoxCollider2D collider;
            public Rigidbody2D body;
            public bool dynamic;
            public float cx, cy, hx, hy;
            public int index;
        }

        private struct Candidate
        {
            public Box a, b;
            public float area;
            public long order;
        }

        // An unordered pair of colliders, compared by reference.
        private struct Pair : IEquatable<Pair>
        {
            public readonly Collider2D a, b;

            public Pair(Collider2D a, Collider2D b)
            {
                this.a = a;
                this.b = b;
            }

            public bool Equals(Pair other)
            {
                return (ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b))
                    || (ReferenceEquals(a, other.b) && ReferenceEquals(b, other.a));
            }

            public override bool Equals(object obj)
            {
                return obj is Pair && Equals((Pair)obj);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
            }
        }
    }
}
