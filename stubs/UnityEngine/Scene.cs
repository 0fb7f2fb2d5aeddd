// Stand-in for the Unity engine, not the engine itself: a scene of GameObjects and components,
// the frame step that runs the scripts, rigid-body motion and a raycast against collider bounds.
// No renderer. The class host is the part a host program calls to build the scene and step it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        internal virtual bool destroyed => false;

        /// <summary>A destroyed object compares equal to null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object other && this == other;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// The clone keeps the original's name here, where Unity adds (Clone). Fields are copied
        /// shallowly, so a reference to an object inside the original still points there, where
        /// Unity remaps it to the copy. A copied script that had already started keeps started set
        /// and never gets Start.
        /// </summary>
        public static GameObject Instantiate(GameObject original) => original.copy(null);
        public static void Destroy(GameObject obj) => host.doomed.Add(obj);
        public static T[] FindObjectsOfType<T>() => host.live().SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool active = true;
        internal bool gone;
        internal List<Component> components = new List<Component>();

        /// <summary>A new object in the scene; a RectTransform among the types takes the place of the Transform.</summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (Type t in types.Where(t => t != typeof(RectTransform)))
            {
                attach((Component)Activator.CreateInstance(t));
            }
            host.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        internal bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;
        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        public static GameObject Find(string name) => host.live().FirstOrDefault(g => g.name == name);
        /// <summary>
        /// Any tag string matches here; Unity throws for a tag that is not defined in its tag list.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => host.live().Where(g => g.tag == tag).ToArray();

        internal override bool destroyed => gone;

        private void attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        /// <summary>Clones the object, its components' fields and its children into the scene.</summary>
        internal GameObject copy(Transform parent)
        {
            GameObject g = (GameObject)MemberwiseClone();
            g.components = new List<Component>();
            foreach (Component c in components)
            {
                g.attach((Component)c.clone());
            }
            g.transform.children = new List<Transform>();
            g.transform.parent = parent;
            parent?.children.Add(g.transform);
            host.objects.Add(g);
            foreach (Transform child in transform.children)
            {
                child.gameObject.copy(g.transform);
            }
            return g;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        internal override bool destroyed => gameObject.destroyed;
        internal object clone() => MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>Calls the script's own Start, FixedUpdate or Update, if it has one.</summary>
        internal void call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();
        internal Quaternion local_rotation = Quaternion.identity;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        /// <summary>
        /// The parents' scale is ignored here, where Unity scales a child's local position by it.
        /// </summary>
        public Vector3 position
        {
            get => parent is null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent is null ? value : parent.rotation.inverse * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent is null ? local_rotation : parent.rotation * local_rotation;
            set => local_rotation = parent is null ? value : parent.rotation.inverse * value;
        }

        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public void Rotate(Vector3 eulers) => local_rotation = local_rotation * Quaternion.euler(eulers);
        public Vector3 InverseTransformDirection(Vector3 direction) => rotation.inverse * direction;

        /// <summary>Moves under a new parent, keeping its place and turn in the world.</summary>
        public void SetParent(Transform p)
        {
            Vector3 at = position;
            Quaternion turn = rotation;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            position = at;
            rotation = turn;
        }

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public struct Rect
    {
        public float width;
        public float height;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Rect rect => new Rect { width = sizeDelta.x, height = sizeDelta.y };
    }

    public enum ForceMode { Acceleration }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePosition = 1, FreezeRotation = 2 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        /// <summary>Radians a second about a world axis.</summary>
        public Vector3 angularVelocity;
        public RigidbodyConstraints constraints;

        /// <summary>Acceleration: the force, turned by the body's rotation, times the step, ignoring mass.</summary>
        public void AddRelativeForce(Vector3 force, ForceMode mode) => velocity = velocity + transform.rotation * force * Time.deltaTime;
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) => angularVelocity = angularVelocity + transform.rotation * torque * Time.deltaTime;

        /// <summary>One physics step: moves and turns by the velocities unless frozen. No gravity.</summary>
        internal void move(float dt)
        {
            // Velocities apply directly, with no collisions, no drag and no cap on angular speed,
            // unlike a Unity Rigidbody, which by default has angular drag and a maximum angular
            // velocity.
            if (!constraints.HasFlag(RigidbodyConstraints.FreezePosition))
            {
                transform.position = transform.position + velocity * dt;
            }
            float angle = angularVelocity.n.Length() * dt;
            if (!constraints.HasFlag(RigidbodyConstraints.FreezeRotation) && angle > 0)
            {
                transform.rotation = new Quaternion(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(angularVelocity.n), angle)) * transform.rotation;
            }
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;
    }

    public abstract class Collider : Component
    {
        /// <summary>The world box that holds the collider, along the world axes.</summary>
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Quaternion turn = transform.rotation;
                N.Vector3 half = size.n * transform.localScale.n / 2;
                N.Vector3 extent = N.Vector3.Abs((turn * new Vector3(half.X, 0, 0)).n)
                    + N.Vector3.Abs((turn * new Vector3(0, half.Y, 0)).n) + N.Vector3.Abs((turn * new Vector3(0, 0, half.Z)).n);
                return new Bounds { center = transform.position, size = Vector3.of(extent * 2) };
            }
        }
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class Physics
    {
        /// <summary>The nearest collider of an active scene object that the ray meets within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            float nearest = maxDistance;
            N.Vector3 d = N.Vector3.Normalize(direction.n);
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                Bounds b = c.bounds;
                N.Vector3 t1 = ((b.center - b.size * 0.5f).n - origin.n) / d;
                N.Vector3 t2 = ((b.center + b.size * 0.5f).n - origin.n) / d;
                N.Vector3 low = N.Vector3.Min(t1, t2);
                N.Vector3 high = N.Vector3.Max(t1, t2);
                // Clamping enter to zero makes a box that holds the origin count as a hit at
                // distance zero, where Unity's raycast skips colliders it starts inside. The test
                // is also made against the axis-aligned bounds rather than the turned box.
                float enter = Math.Max(0, Math.Max(low.X, Math.Max(low.Y, low.Z)));
                float leave = Math.Min(high.X, Math.Min(high.Y, high.Z));
                if (enter <= leave && enter < nearest)
                {
                    nearest = enter;
                    hit.transform = c.transform;
                }
            }
            return hit.transform is not null;
        }
    }

    public class Camera : Component
    {
    }

    public class Canvas : Component
    {
        public float scaleFactor = 1;
    }

    /// <summary>A blank placeholder image that has only its name.</summary>
    public class Sprite : Object
    {
    }

    public static class host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> doomed = new List<GameObject>();

        internal static List<GameObject> live() => objects.Where(g => g.activeInHierarchy).ToList();

        /// <summary>Empties the scene and lifts every finger.</summary>
        public static void reset()
        {
            objects.Clear();
            doomed.Clear();
            Input.fingers.Clear();
        }

        /// <summary>Takes the object and its children out of the scene, as an asset to clone.</summary>
        public static void prefab(GameObject g)
        {
            objects.Remove(g);
            foreach (Transform child in g.transform.children)
            {
                prefab(child.gameObject);
            }
        }

        /// <summary>One frame: Start where not yet called, FixedUpdate, the physics step, Update, then the Destroys.</summary>
        public static void frame()
        {
            // FixedUpdate runs exactly once a frame here, where Unity runs it as many times as its
            // fixed step needs. Awake and LateUpdate are never called, and scripts have no enabled
            // flag.
            MonoBehaviour[] scripts = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour s in scripts.Where(s => !s.started))
            {
                s.started = true;
                s.call("Start");
            }
            foreach (MonoBehaviour s in scripts)
            {
                s.call("FixedUpdate");
            }
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.move(Time.deltaTime);
            }
            foreach (MonoBehaviour s in scripts)
            {
                s.call("Update");
            }
            foreach (GameObject g in doomed)
            {
                remove(g);
            }
            doomed.Clear();
        }

        private static void remove(GameObject g)
        {
            g.gone = true;
            objects.Remove(g);
            g.transform.parent?.children.Remove(g.transform);
            foreach (Transform child in g.transform.children.ToList())
            {
                remove(child.gameObject);
            }
        }
    }
}
