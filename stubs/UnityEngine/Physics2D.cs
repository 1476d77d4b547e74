// Stand-in for Unity's 2D physics: rigidbodies integrated each fixed step, circle and box colliders, contacts, triggers, queries and joints.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum RigidbodySleepMode2D { NeverSleep = 0, StartAwake = 1, StartAsleep = 2 }
    public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1, Extrapolate = 2 }

    // The pose is the transform's: writing either moves both.
    public sealed class Rigidbody2D : Component
    {
        private float rotationValue;
        private float massValue = 1f;
        internal Vector2 force;
        internal float torque;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        // Unbounded like Unity's, and following rotations written to the transform.
        public float rotation
        {
            get => rotationValue + Mathf.DeltaAngle(rotationValue, transform.eulerAngles.z);
            set
            {
                rotationValue = value;
                transform.rotation = Quaternion.Euler(0f, 0f, value);
            }
        }

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        /// <summary>
        /// Step never reads gravityScale and adds only forces given through AddForce, whereas
        /// Unity's step also applies the global 2D gravity times this scale.
        /// </summary>
        public float gravityScale { get; set; } = 1f;
        public bool simulated { get; set; } = true;
        public RigidbodyType2D bodyType { get; set; }
        /// <summary>
        /// Step reads neither sleepMode nor interpolation, unlike Unity, where they put resting
        /// bodies to sleep and smooth the transform between steps.
        /// </summary>
        public RigidbodySleepMode2D sleepMode { get; set; } = RigidbodySleepMode2D.StartAwake;
        public RigidbodyInterpolation2D interpolation { get; set; }
        public bool useAutoMass { get; set; }

        public bool isKinematic
        {
            get => bodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        // With useAutoMass, the area of its colliders at density 1.
        public float mass
        {
            get => useAutoMass ? Mathf.Max(0.0001f, Colliders().Sum(c => c.Area())) : massValue;
            set => massValue = Mathf.Max(0.0001f, value);
        }

        public float inertia
        {
            get
            {
                float m = mass;
                float sum = 0f;
                foreach (Collider2D c in Colliders())
                {
                    Physics2D.Shape s = c.Shape();
                    Vector2 offset = s.center - position;
                    sum += s.circle ? 0.5f * s.radius * s.radius + offset.sqrMagnitude
                        : ((s.max - s.min).sqrMagnitude) / 12f + offset.sqrMagnitude;
                }
                return Mathf.Max(0.0001f, m * (sum > 0f ? sum : 0.5f));
            }
        }

        /// <summary>
        /// Always the body's position here, whereas Unity derives the centre of mass from the
        /// colliders' shapes and offsets, so a force at a point turns the body differently.
        /// </summary>
        public Vector2 worldCenterOfMass => position;

        internal bool IsDynamic => bodyType == RigidbodyType2D.Dynamic;
        internal float InverseMass => IsDynamic ? 1f / mass : 0f;

        internal IEnumerable<Collider2D> Colliders() => GetComponentsInChildren<Collider2D>().Where(c => c.attachedRigidbody == this);

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (!IsDynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += force / mass;
            else this.force += force;
        }

        public void AddRelativeForce(Vector2 relativeForce) => AddRelativeForce(relativeForce, ForceMode2D.Force);

        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode) => AddForce(GetRelativeVector(relativeForce), mode);

        public void AddForceAtPosition(Vector2 force, Vector2 position) => AddForceAtPosition(force, position, ForceMode2D.Force);

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode)
        {
            AddForce(force, mode);
            Vector2 arm = position - worldCenterOfMass;
            AddPhysicalTorque(arm.x * force.y - arm.y * force.x, mode);
        }

        public void AddTorque(float torque) => AddTorque(torque, ForceMode2D.Force);

        // As in Unity's 2D physics, a torque given here is in degrees: torque / inertia is the angular acceleration in deg/s².
        public void AddTorque(float torque, ForceMode2D mode) => AddPhysicalTorque(torque * Mathf.Deg2Rad, mode);

        // A torque in newton-metres, such as a force off the centre gives.
        private void AddPhysicalTorque(float torque, ForceMode2D mode)
        {
            if (!IsDynamic) return;
            if (mode == ForceMode2D.Impulse) angularVelocity += torque / inertia * Mathf.Rad2Deg;
            else this.torque += torque;
        }

        public bool IsTouching(Collider2D collider) => Colliders().Any(c => Physics2D.Touching(c, collider));

        public Vector2 GetRelativeVector(Vector2 relativeVector)
        {
            float r = rotation * Mathf.Deg2Rad, c = Mathf.Cos(r), s = Mathf.Sin(r);
            return new Vector2(relativeVector.x * c - relativeVector.y * s, relativeVector.x * s + relativeVector.y * c);
        }

        public Vector2 GetRelativePoint(Vector2 relativePoint) => position + GetRelativeVector(relativePoint);
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                Physics2D.Shape s = Shape();
                return new Bounds(s.center, s.max - s.min);
            }
        }

        internal abstract Physics2D.Shape Shape();

        internal float Area()
        {
            Physics2D.Shape s = Shape();
            return s.circle ? Mathf.PI * s.radius * s.radius : (s.max.x - s.min.x) * (s.max.y - s.min.y);
        }

        // The parts of the shape and the body it moves with count only while the collider and its body take part in the simulation.
        internal bool Simulated
        {
            get
            {
                if (destroyed || !enabled || !gameObject.activeInHierarchy || !Engine.IsInScene(gameObject)) return false;
                Rigidbody2D body = attachedRigidbody;
                return body == null || body.simulated;
            }
        }

        public bool OverlapPoint(Vector2 point) => Shape().Contains(point);

        public bool IsTouching(Collider2D collider) => Physics2D.Touching(this, collider);

        public int GetContacts(ContactPoint2D[] contacts) => GetContacts(new ContactFilter2D().NoFilter(), contacts);

        public int GetContacts(ContactFilter2D contactFilter, ContactPoint2D[] contacts)
        {
            int n = 0;
            foreach (ContactPoint2D contact in Physics2D.ContactsOf(this, contactFilter))
            {
                if (n == contacts.Length) break;
                contacts[n++] = contact;
            }
            return n;
        }

        public int GetContacts(ContactFilter2D contactFilter, Collider2D[] colliders)
        {
            int n = 0;
            foreach (ContactPoint2D contact in Physics2D.ContactsOf(this, contactFilter))
            {
                if (n == colliders.Length) break;
                colliders[n++] = contact.collider;
            }
            return n;
        }

        // Sweeps this collider's shape, hitting other bodies' colliders that the filter lets through.
        public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance)
        {
            Physics2D.Shape s = Shape();
            // A box or polygon sweeps as the circle around its bounds, so it can hit sooner than
            // Unity's cast of the collider's own shape.
            float radius = s.circle ? s.radius : (s.max - s.min).magnitude / 2f;
            Rigidbody2D own = attachedRigidbody;
            List<RaycastHit2D> hits = Physics2D.Sweep(s.center, radius, direction, distance, -1,
                c => c != this && (own == null || c.attachedRigidbody != own) && Physics2D.Passes(contactFilter, c));
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        public ColliderDistance2D Distance(Collider2D collider)
        {
            Physics2D.Shape a = Shape(), b = collider.Shape();
            Physics2D.Touch touch = Physics2D.Separation(a, b);
            return new ColliderDistance2D
            {
                distance = touch.separation,
                normal = touch.normal,
                pointA = touch.point,
                pointB = touch.point + touch.normal * touch.separation,
                isValid = true
            };
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Physics2D.Shape Shape()
        {
            Vector3 scale = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            Vector2 c = transform.TransformPoint(offset);
            return new Physics2D.Shape { circle = true, center = c, radius = r, min = c - Vector2.one * r, max = c + Vector2.one * r };
        }
    }

    // By its bounds: the box turned with its transform, as an axis-aligned box.
    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Physics2D.Shape Shape()
        {
            Vector2 h = size / 2f;
            return Physics2D.Shape.Around(new[] { offset + new Vector2(-h.x, -h.y), offset + new Vector2(h.x, -h.y), offset + h, offset + new Vector2(-h.x, h.y) }, transform);
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0f, 0.5f) };

        /// <summary>
        /// Collides as the axis-aligned box around its transformed points, not as the polygon
        /// itself as in Unity.
        /// </summary>
        internal override Physics2D.Shape Shape() => Physics2D.Shape.Around(points.Select(p => p + offset).ToArray(), transform);
    }

    public struct ColliderDistance2D
    {
        public Vector2 pointA { get; set; }
        public Vector2 pointB { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public bool isOverlapped => distance < 0f;
        public bool isValid { get; set; }
    }

    // Seen from one collider (otherCollider/otherRigidbody are its own): normal points from the other collider toward it.
    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float separation { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public Rigidbody2D otherRigidbody { get; internal set; }
    }

    // Seen from the receiver: collider/rigidbody are the other's, otherCollider/otherRigidbody its own.
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public Rigidbody2D otherRigidbody { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        internal ContactPoint2D[] contactPoints = new ContactPoint2D[0];
        public ContactPoint2D[] contacts => contactPoints;
        public int contactCount => contactPoints.Length;
        public ContactPoint2D GetContact(int index) => contactPoints[index];

        public int GetContacts(ContactPoint2D[] contacts)
        {
            int n = Math.Min(contacts.Length, contactPoints.Length);
            Array.Copy(contactPoints, contacts, n);
            return n;
        }
    }

    // As in Unity, the layer mask counts only when useLayerMask is set.
    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        public ContactFilter2D NoFilter()
        {
            useTriggers = true;
            useLayerMask = false;
            layerMask = -1;
            return this;
        }

        public void SetLayerMask(LayerMask mask)
        {
            layerMask = mask;
            useLayerMask = true;
        }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Collider2D collider { get; set; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public abstract class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
        public bool enableCollision { get; set; }
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
        internal bool configured;

        // Applies the joint for one step and returns the force and torque it needed.
        internal abstract (float force, float torque) Solve(Rigidbody2D body, float dt);
    }

    // Holds its body at the pose relative to the connected body (or the world) that it had when first simulated.
    public sealed class FixedJoint2D : Joint2D
    {
        public bool autoConfigureConnectedAnchor { get; set; } = true;
        /// <summary>
        /// Solve reads frequency but never dampingRatio, unlike Unity, where it damps the joint's
        /// spring.
        /// </summary>
        public float dampingRatio { get; set; }
        public float frequency { get; set; }
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
        public float referenceAngle { get; private set; }

        internal override (float force, float torque) Solve(Rigidbody2D body, float dt)
        {
            Rigidbody2D other = connectedBody;
            if (!configured)
            {
                configured = true;
                Vector2 world = body.GetRelativePoint(anchor);
                if (autoConfigureConnectedAnchor) connectedAnchor = other != null ? (Vector2)other.transform.InverseTransformPoint(world) : world;
                referenceAngle = (other != null ? other.rotation : 0f) - body.rotation;
            }
            Vector2 target = other != null ? (Vector2)other.transform.TransformPoint(connectedAnchor) : connectedAnchor;
            Vector2 error = target - body.GetRelativePoint(anchor);
            float angleError = Mathf.DeltaAngle(body.rotation, (other != null ? other.rotation : 0f) - referenceAngle);
            float stiffness = frequency <= 0f ? 1f : Mathf.Clamp01(4f * Mathf.PI * Mathf.PI * frequency * frequency * dt * dt);
            return Physics2D.Drive(body, other, error * stiffness / dt, angleError * stiffness / dt, float.PositiveInfinity, float.PositiveInfinity, dt);
        }
    }

    // Drives its body so that the connected body (or the world origin) stands at linearOffset in this body's frame and
    // turned by angularOffset from it, within maxForce and maxTorque: Unity's RelativeJoint2D is Box2D's motor joint
    // with the joint's own body as body A, whose linear offset is B's position seen from A and angular offset B's
    // angle minus A's (the game's spike thrusts forward by lowering linearOffset.x).
    public sealed class RelativeJoint2D : Joint2D
    {
        public float maxForce { get; set; } = 10000f;
        public float maxTorque { get; set; } = 10000f;
        public float correctionScale { get; set; } = 0.3f;
        public bool autoConfigureOffset { get; set; } = true;
        public Vector2 linearOffset { get; set; }
        public float angularOffset { get; set; }

        internal override (float force, float torque) Solve(Rigidbody2D body, float dt)
        {
            Rigidbody2D other = connectedBody;
            Vector2 otherPosition = other != null ? other.position : Vector2.zero;
            float otherRotation = other != null ? other.rotation : 0f;
            if (!configured)
            {
                configured = true;
                if (autoConfigureOffset)
                {
                    linearOffset = Quaternion.Euler(0f, 0f, -body.rotation) * (Vector3)(otherPosition - body.position);
                    angularOffset = otherRotation - body.rotation;
                }
            }
            Vector2 target = otherPosition - body.GetRelativeVector(linearOffset);
            float targetAngle = otherRotation - angularOffset;
            Vector2 desired = (target - body.position) * correctionScale / dt;
            float desiredSpin = Mathf.DeltaAngle(body.rotation, targetAngle) * correctionScale / dt;
            return Physics2D.Drive(body, other, desired, desiredSpin, maxForce, maxTorque, dt);
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 1 << 2;

        private static readonly HashSet<(Collider2D, Collider2D)> ignoredPairs = new HashSet<(Collider2D, Collider2D)>();
        internal static readonly int[] layerCollisionMasks = Enumerable.Repeat(-1, 32).ToArray();

        internal struct Shape
        {
            public bool circle;
            public Vector2 center;
            public float radius;
            public Vector2 min;
            public Vector2 max;

            internal static Shape Around(Vector2[] localPoints, Transform transform)
            {
                Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
                foreach (Vector2 p in localPoints)
                {
                    Vector2 w = transform.TransformPoint(p);
                    min = Vector2.Min(min, w);
                    max = Vector2.Max(max, w);
                }
                return new Shape { center = (min + max) / 2f, min = min, max = max, radius = ((max - min) / 2f).magnitude };
            }

            internal bool Contains(Vector2 p)
            {
                if (circle) return (p - center).sqrMagnitude <= radius * radius;
                return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
            }

            internal Vector2 Closest(Vector2 p) => circle ? center + (p - center).normalized * radius : Vector2.Max(min, Vector2.Min(max, p));
        }

        // How two shapes stand: separation (negative when overlapping), normal from a to b, and a point on a's surface.
        internal struct Touch
        {
            public float separation;
            public Vector2 normal;
            public Vector2 point;
        }

        internal static Touch Separation(Shape a, Shape b)
        {
            if (a.circle && b.circle)
            {
                Vector2 d = b.center - a.center;
                float dist = d.magnitude;
                Vector2 n = dist > 1e-6f ? d / dist : Vector2.right;
                return new Touch { separation = dist - a.radius - b.radius, normal = n, point = a.center + n * a.radius };
            }
            if (a.circle || b.circle)
            {
                bool circleFirst = a.circle;
                Shape c = circleFirst ? a : b, box = circleFirst ? b : a;
                Touch t = CircleBox(c, box);
                if (!circleFirst)
                {
                    t.point = t.point + t.normal * t.separation;
                    t.normal = -t.normal;
                }
                return t;
            }
            float overlapX = Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x);
            float overlapY = Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y);
            Vector2 between = b.center - a.center;
            if (overlapX < overlapY)
            {
                Vector2 n = new Vector2(Mathf.Sign(between.x), 0f);
                return new Touch { separation = -overlapX, normal = n, point = new Vector2(n.x > 0 ? a.max.x : a.min.x, (Mathf.Max(a.min.y, b.min.y) + Mathf.Min(a.max.y, b.max.y)) / 2f) };
            }
            Vector2 m = new Vector2(0f, Mathf.Sign(between.y));
            return new Touch { separation = -overlapY, normal = m, point = new Vector2((Mathf.Max(a.min.x, b.min.x) + Mathf.Min(a.max.x, b.max.x)) / 2f, m.y > 0 ? a.max.y : a.min.y) };
        }

        private static Touch CircleBox(Shape c, Shape box)
        {
            Vector2 closest = Vector2.Max(box.min, Vector2.Min(box.max, c.center));
            Vector2 d = closest - c.center;
            float dist = d.magnitude;
            if (dist > 1e-6f && !box.Contains(c.center))
            {
                Vector2 n = d / dist;
                return new Touch { separation = dist - c.radius, normal = n, point = c.center + n * c.radius };
            }
            // The centre is inside the box: leave through the nearest side.
            float left = c.center.x - box.min.x, right = box.max.x - c.center.x, down = c.center.y - box.min.y, up = box.max.y - c.center.y;
            float least = Mathf.Min(Mathf.Min(left, right), Mathf.Min(down, up));
            Vector2 outward = least == left ? Vector2.left : least == right ? Vector2.right : least == down ? Vector2.down : Vector2.up;
            return new Touch { separation = -(least + c.radius), normal = -outward, point = c.center - outward * c.radius };
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) => IgnoreCollision(collider1, collider2, true);

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
        {
            if (ignore)
            {
                ignoredPairs.Add((collider1, collider2));
                ignoredPairs.Add((collider2, collider1));
            }
            else
            {
                ignoredPairs.Remove((collider1, collider2));
                ignoredPairs.Remove((collider2, collider1));
            }
        }

        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2) => ignoredPairs.Contains((collider1, collider2));

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                layerCollisionMasks[layer1] &= ~(1 << layer2);
                layerCollisionMasks[layer2] &= ~(1 << layer1);
            }
            else
            {
                layerCollisionMasks[layer1] |= 1 << layer2;
                layerCollisionMasks[layer2] |= 1 << layer1;
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (layerCollisionMasks[layer1] & (1 << layer2)) == 0;

        // The pose is the transform's, so there is nothing to catch up.
        public static void SyncTransforms() { }

        // ---- queries ----

        internal static List<Collider2D> AllColliders()
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is Collider2D collider && collider.Simulated) found.Add(collider);
                }
            }
            return found;
        }

        private static bool OnMask(Collider2D c, int layerMask) => (layerMask & (1 << c.gameObject.layer)) != 0;

        internal static bool Passes(ContactFilter2D filter, Collider2D c)
        {
            return (filter.useTriggers || !c.isTrigger) && (!filter.useLayerMask || OnMask(c, filter.layerMask));
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) => OverlapPointAll(point, layerMask).FirstOrDefault();

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return AllColliders().Where(c => OnMask(c, layerMask) && c.Shape().Contains(point)).ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) => OverlapCircleAll(point, radius, layerMask).FirstOrDefault();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            Shape probe = new Shape { circle = true, center = point, radius = radius, min = point - Vector2.one * radius, max = point + Vector2.one * radius };
            return AllColliders().Where(c => OnMask(c, layerMask) && Separation(probe, c.Shape()).separation <= 0f).ToArray();
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
            int n = Math.Min(all.Length, results.Length);
            Array.Copy(all, results, n);
            return n;
        }

        // A circle swept from origin along direction; a zero-length sweep is an overlap. Hits nearest first.
        internal static List<RaycastHit2D> Sweep(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask, Func<Collider2D, bool> accept)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 dir = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
            if (float.IsInfinity(distance)) distance = 100000f;
            if (dir == Vector2.zero) distance = 0f;
            foreach (Collider2D c in AllColliders())
            {
                if (!OnMask(c, layerMask) || !accept(c)) continue;
                Shape s = c.Shape();
                float? t = TimeOfImpact(origin, radius, dir, distance, s);
                if (t == null) continue;
                Vector2 centroid = origin + dir * t.Value;
                Vector2 surface = s.Closest(centroid);
                Vector2 normal = (centroid - surface).sqrMagnitude > 1e-12f ? (centroid - surface).normalized : -dir;
                hits.Add(new RaycastHit2D
                {
                    collider = c,
                    distance = t.Value,
                    fraction = distance > 0f ? t.Value / distance : 0f,
                    centroid = centroid,
                    point = t.Value == 0f ? surface : centroid - normal * radius,
                    normal = normal
                });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        private static float? TimeOfImpact(Vector2 origin, float radius, Vector2 dir, float distance, Shape s)
        {
            Shape probe = new Shape { circle = true, center = origin, radius = radius, min = origin - Vector2.one * radius, max = origin + Vector2.one * radius };
            if (Separation(probe, s).separation <= 0f) return 0f;
            if (distance <= 0f) return null;
            if (s.circle)
            {
                // Ray against the circle grown by the sweep's radius.
                Vector2 m = origin - s.center;
                float r = s.radius + radius;
                float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - r * r;
                float disc = b * b - c;
                if (disc < 0f) return null;
                float t = -b - Mathf.Sqrt(disc);
                return t >= 0f && t <= distance ? t : (float?)null;
            }
            // Ray against the box grown by the radius (slab test).
            Vector2 lo = s.min - Vector2.one * radius, hi = s.max + Vector2.one * radius;
            float tMin = 0f, tMax = distance;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? dir.x : dir.y;
                float l = axis == 0 ? lo.x : lo.y, h = axis == 0 ? hi.x : hi.y;
                if (Mathf.Abs(d) < 1e-9f)
                {
                    if (o < l || o > h) return null;
                    continue;
                }
                float t1 = (l - o) / d, t2 = (h - o) / d;
                if (t1 > t2) { float swap = t1; t1 = t2; t2 = swap; }
                tMin = Mathf.Max(tMin, t1);
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) return null;
            }
            return tMin;
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Sweep(origin, radius, direction, distance, layerMask, c => true).FirstOrDefault();
        }

        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = Sweep(origin, radius, direction, distance, layerMask, c => true);
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return Sweep(start, 0f, end - start, (end - start).magnitude, layerMask, c => true).FirstOrDefault();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Sweep(origin, 0f, direction, distance, layerMask, c => true).FirstOrDefault();
        }

        // ---- the step ----

        private sealed class Contact
        {
            public Collider2D a;
            public Collider2D b;
            public Vector2 normal;
            public Vector2 point;
            public float separation;
            public Vector2 relativeVelocity;
            public bool trigger;
        }

        private static Dictionary<(Collider2D, Collider2D), Contact> contacts = new Dictionary<(Collider2D, Collider2D), Contact>();

        internal static bool Touching(Collider2D a, Collider2D b) => contacts.ContainsKey(Key(a, b));

        private static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        internal static IEnumerable<ContactPoint2D> ContactsOf(Collider2D own, ContactFilter2D filter)
        {
            foreach (Contact c in contacts.Values)
            {
                if (c.a != own && c.b != own) continue;
                Collider2D other = c.a == own ? c.b : c.a;
                if (!filter.useTriggers && c.trigger || filter.useLayerMask && !OnMask(other, filter.layerMask)) continue;
                yield return View(c, own);
            }
        }

        private static ContactPoint2D View(Contact c, Collider2D own)
        {
            bool first = c.a == own;
            Collider2D other = first ? c.b : c.a;
            Rigidbody2D ownBody = own.attachedRigidbody, otherBody = other.attachedRigidbody;
            return new ContactPoint2D
            {
                collider = other,
                otherCollider = own,
                rigidbody = otherBody,
                otherRigidbody = ownBody,
                normal = first ? -c.normal : c.normal,
                point = c.point,
                separation = c.separation,
                relativeVelocity = first ? c.relativeVelocity : -c.relativeVelocity
            };
        }

        internal static void Reset()
        {
            contacts.Clear();
            ignoredPairs.Clear();
        }

        private static Vector2 Velocity(Rigidbody2D body) => body != null ? body.velocity : Vector2.zero;

        // Moves a body (and the connected one, opposite) toward a velocity and spin, within a force and torque; returns what it needed.
        internal static (float force, float torque) Drive(Rigidbody2D body, Rigidbody2D other, Vector2 desiredVelocity, float desiredSpin, float maxForce, float maxTorque, float dt)
        {
            float invA = body.InverseMass, invB = other != null ? other.InverseMass : 0f;
            if (invA + invB == 0f) return (0f, 0f);
            Vector2 relative = body.velocity - Velocity(other);
            Vector2 impulse = (desiredVelocity - relative) / (invA + invB);
            if (impulse.magnitude > maxForce * dt) impulse = impulse.normalized * maxForce * dt;
            body.velocity += impulse * invA;
            if (other != null) other.velocity -= impulse * invB;
            float inertiaA = body.IsDynamic ? 1f / body.inertia : 0f, inertiaB = other != null && other.IsDynamic ? 1f / other.inertia : 0f;
            float angular = 0f;
            if (inertiaA + inertiaB > 0f)
            {
                float spin = body.angularVelocity - (other != null ? other.angularVelocity : 0f);
                float limit = maxTorque * dt * Mathf.Rad2Deg;
                angular = Mathf.Clamp((desiredSpin - spin) / (inertiaA + inertiaB), -limit, limit);
                body.angularVelocity += angular * inertiaA;
                if (other != null) other.angularVelocity -= angular * inertiaB;
            }
            return (impulse.magnitude / dt, Mathf.Abs(angular) / dt * Mathf.Deg2Rad);
        }

        // One fixed step: forces, joints, motion, then contacts (solid ones pushed apart) and their messages.
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            List<Rigidbody2D> bodies = new List<Rigidbody2D>();
            List<Joint2D> joints = new List<Joint2D>();
            foreach (GameObject go in Engine.objects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is Rigidbody2D body && body.simulated && !body.destroyed) bodies.Add(body);
                    if (c is Joint2D joint && joint.enabled && !joint.destroyed) joints.Add(joint);
                }
            }

            foreach (Rigidbody2D body in bodies)
            {
                if (body.IsDynamic)
                {
                    body.velocity += body.force / body.mass * dt;
                    body.angularVelocity += body.torque / body.inertia * Mathf.Rad2Deg * dt;
                    body.velocity *= 1f / (1f + dt * body.drag);
                    body.angularVelocity *= 1f / (1f + dt * body.angularDrag);
                }
                body.force = Vector2.zero;
                body.torque = 0f;
            }

            foreach (Joint2D joint in joints)
            {
                Rigidbody2D body = joint.attachedRigidbody;
                if (body == null || !body.simulated) continue;
                (float force, float torque) = joint.Solve(body, dt);
                if (force > joint.breakForce || torque > joint.breakTorque)
                {
                    joint.enabled = false;
                    Engine.SendMessageToGameObject(joint.gameObject, "OnJointBreak2D", joint);
                    Object.Destroy(joint);
                }
            }

            // As in Unity, a body under another body's GameObject moves by its own velocity only, not along with its
            // parent body: parents move first, then each such child is put back at its own pose plus its own motion.
            Dictionary<Rigidbody2D, (Vector2 position, float rotation)> carried = bodies.Where(b => BodyAbove(b) != null)
                .ToDictionary(b => b, b => (b.position, b.rotation));
            foreach (Rigidbody2D body in bodies.OrderBy(b => Depth(b.transform)))
            {
                if (body.bodyType == RigidbodyType2D.Static) continue;
                if (carried.TryGetValue(body, out var pose))
                {
                    body.position = pose.position + body.velocity * dt;
                    body.rotation = pose.rotation + body.angularVelocity * dt;
                    continue;
                }
                if (body.velocity != Vector2.zero) body.position += body.velocity * dt;
                if (body.angularVelocity != 0f) body.rotation += body.angularVelocity * dt;
            }

            Dictionary<(Collider2D, Collider2D), Contact> previous = contacts;
            contacts = FindContacts(joints);
            SendMessages(previous);
        }

        private static Rigidbody2D BodyAbove(Rigidbody2D body)
        {
            for (Transform t = body.transform.parent; t != null; t = t.parent)
            {
                Rigidbody2D above = t.GetComponent<Rigidbody2D>();
                if (above != null && above.simulated) return above;
            }
            return null;
        }

        private static int Depth(Transform t)
        {
            int depth = 0;
            for (; t.parent != null; t = t.parent) depth++;
            return depth;
        }

        private static bool Connected(Rigidbody2D a, Rigidbody2D b, List<Joint2D> joints)
        {
            return joints.Any(j => !j.enableCollision && (j.attachedRigidbody == a && j.connectedBody == b || j.attachedRigidbody == b && j.connectedBody == a));
        }

        private static Dictionary<(Collider2D, Collider2D), Contact> FindContacts(List<Joint2D> joints)
        {
            Dictionary<(Collider2D, Collider2D), Contact> found = new Dictionary<(Collider2D, Collider2D), Contact>();
            List<Collider2D> all = AllColliders();
            List<(Collider2D collider, Shape shape, Rigidbody2D body)> items = all.Select(c => (c, c.Shape(), c.attachedRigidbody)).ToList();
            items.Sort((x, y) => x.shape.min.x.CompareTo(y.shape.min.x));
            for (int i = 0; i < items.Count; i++)
            {
                var a = items[i];
                for (int j = i + 1; j < items.Count && items[j].shape.min.x <= a.shape.max.x; j++)
                {
                    var b = items[j];
                    if (b.shape.min.y > a.shape.max.y || b.shape.max.y < a.shape.min.y) continue;
                    if (a.body != null && a.body == b.body) continue;
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    bool aMoves = a.body != null && a.body.IsDynamic, bMoves = b.body != null && b.body.IsDynamic;
                    if (trigger ? a.body == null && b.body == null : !aMoves && !bMoves) continue;
                    if (ignoredPairs.Contains((a.collider, b.collider)) || GetIgnoreLayerCollision(a.collider.gameObject.layer, b.collider.gameObject.layer)) continue;
                    if (a.body != null && b.body != null && Connected(a.body, b.body, joints)) continue;
                    Touch touch = Separation(a.shape, b.shape);
                    if (touch.separation > 0f) continue;
                    Contact contact = new Contact
                    {
                        a = a.collider,
                        b = b.collider,
                        normal = touch.normal,
                        point = touch.point,
                        separation = touch.separation,
                        relativeVelocity = Velocity(b.body) - Velocity(a.body),
                        trigger = trigger
                    };
                    found[Key(a.collider, b.collider)] = contact.a.GetInstanceID() < contact.b.GetInstanceID() ? contact : Flip(contact);
                    if (!trigger) PushApart(a.body, b.body, touch);
                }
            }
            return found;
        }

        private static Contact Flip(Contact c)
        {
            return new Contact { a = c.b, b = c.a, normal = -c.normal, point = c.point + c.normal * c.separation, separation = c.separation, relativeVelocity = -c.relativeVelocity, trigger = c.trigger };
        }

        // Solid bodies: the overlap is shared out by inverse mass, and the approaching speed along the normal is taken away.
        private static void PushApart(Rigidbody2D a, Rigidbody2D b, Touch touch)
        {
            float invA = a != null ? a.InverseMass : 0f, invB = b != null ? b.InverseMass : 0f;
            float total = invA + invB;
            if (total == 0f) return;
            Vector2 correction = touch.normal * (-touch.separation / total);
            if (invA > 0f) a.position -= correction * invA;
            if (invB > 0f) b.position += correction * invB;
            // Only the approaching speed along the normal is taken away, with no friction or
            // bounce, whereas Unity also applies friction and bounciness from the colliders'
            // physics materials.
            float approach = Vector2.Dot(Velocity(b) - Velocity(a), touch.normal);
            if (approach >= 0f) return;
            Vector2 impulse = touch.normal * (-approach / total);
            if (invA > 0f) a.velocity -= impulse * invA;
            if (invB > 0f) b.velocity += impulse * invB;
        }

        private static void SendMessages(Dictionary<(Collider2D, Collider2D), Contact> previous)
        {
            foreach (KeyValuePair<(Collider2D, Collider2D), Contact> pair in contacts.ToList())
            {
                bool stay = previous.ContainsKey(pair.Key);
                Contact c = pair.Value;
                if (c.trigger) Notify(c, stay ? "OnTriggerStay2D" : "OnTriggerEnter2D");
                else Notify(c, stay ? "OnCollisionStay2D" : "OnCollisionEnter2D");
            }
            foreach (KeyValuePair<(Collider2D, Collider2D), Contact> pair in previous)
            {
                if (contacts.ContainsKey(pair.Key)) continue;
                Notify(pair.Value, pair.Value.trigger ? "OnTriggerExit2D" : "OnCollisionExit2D");
            }
        }

        // Each side hears of the other, on its collider's GameObject and on its body's if that is another one.
        private static void Notify(Contact c, string message)
        {
            foreach (Collider2D own in new[] { c.a, c.b })
            {
                if (own.destroyed || !own.gameObject.activeInHierarchy) continue;
                Collider2D other = own == c.a ? c.b : c.a;
                object argument = other;
                if (!c.trigger)
                {
                    ContactPoint2D point = View(c, own);
                    argument = new Collision2D
                    {
                        collider = other,
                        otherCollider = own,
                        rigidbody = point.rigidbody,
                        otherRigidbody = point.otherRigidbody,
                        relativeVelocity = point.relativeVelocity,
                        contactPoints = new[] { point }
                    };
                }
                Engine.SendMessageToGameObject(own.gameObject, message, argument);
                Rigidbody2D body = own.attachedRigidbody;
                if (body != null && body.gameObject != own.gameObject && !body.destroyed) Engine.SendMessageToGameObject(body.gameObject, message, argument);
            }
        }
    }
}
