// Stand-in for the Unity engine: the object model (objects, components, behaviours, renderers,
// colliders, cameras). It is not the engine; it does the plain work of the members the scripts call.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Equality and the bool conversion look only at the reference; in Unity a destroyed object
        /// also compares equal to null and converts to false.
        /// </summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null);
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !ReferenceEquals(a, b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        /// <summary>Clones a game object into the scene; its behaviours wake at once and start next frame.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var source = (GameObject)original;
            // The rotation is ignored and children are not cloned, and components are copied field
            // by field; Unity applies the rotation and copies the whole hierarchy.
            var copy = new GameObject(source.name + "(Clone)") { active = source.active };
            foreach (Component c in source.components)
                if (!(c is Transform))
                    copy.Attach(c.Clone());
            copy.transform.position = position;
            // Awake runs at once even when the copy is inactive, whereas Unity waits until the
            // object is activated.
            foreach (Component c in copy.components)
                if (c is MonoBehaviour) Engine.Call(c, "Awake");
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;
        public bool active = true;

        /// <summary>A new object joins the current scene, as in the engine.</summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        public Renderer renderer => GetComponent<Renderer>();
        public Collider collider => GetComponent<Collider>();

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found) return found;
            return default(T);
        }

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        /// <summary>Calls the named method on every behaviour of the object that has it.</summary>
        public void SendMessage(string methodName, object value)
        {
            // A method that no behaviour has is skipped silently, unlike Unity, which by default
            // logs an error for a message with no receiver.
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour) Engine.Call(c, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public Renderer renderer => gameObject.renderer;
        public Collider collider => gameObject.collider;
        public AudioSource audio => gameObject.GetComponent<AudioSource>();
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal virtual Component Clone() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Transform parent;
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(routine);
        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine { }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : System.Attribute { }

    public class Material
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();

        internal override Component Clone()
        {
            var copy = (Renderer)base.Clone();
            copy.material = new Material { color = material.color };
            return copy;
        }
    }

    /// <summary>An axis-aligned box of the given size around its transform.</summary>
    public class Collider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            float near = 0, far = maxDistance;
            Vector3 centre = transform.position;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                float low = centre[i] - size[i] / 2, high = centre[i] + size[i] / 2;
                if (d == 0)
                {
                    if (o < low || o > high) return false;
                    continue;
                }
                float t1 = (low - o) / d, t2 = (high - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
                if (near > far) return false;
            }
            hitInfo = new RaycastHit { collider = this, distance = near, point = ray.origin + ray.direction * near };
            return true;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Vector3 point;
        public Transform transform => collider.transform;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public static class Physics
    {
        /// <summary>The nearest hit among the active scene objects' colliders.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            bool any = false;
            foreach (GameObject o in Engine.Objects)
            {
                Collider c = o.active ? o.collider : null;
                if (c != null && c.Raycast(ray, out RaycastHit hit, maxDistance) && (!any || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    any = true;
                }
            }
            return any;
        }
    }

    /// <summary>An orthographic camera looking along +z from its transform.</summary>
    public class Camera : Component
    {
        /// <summary>Half the height of the view, in world units.</summary>
        public float orthographicSize = 5;

        /// <summary>The scene's first active camera.</summary>
        public static Camera main
        {
            get
            {
                // Takes the first active object with a camera, in order of creation; Unity instead
                // takes the first enabled camera tagged MainCamera.
                foreach (GameObject o in Engine.Objects)
                    if (o.active && o.GetComponent<Camera>() != null) return o.GetComponent<Camera>();
                return null;
            }
        }

        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        float UnitsPerPixel => orthographicSize * 2 / Screen.height;

        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), new Vector3(0, 0, 1));

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
                               c.y + (position.y - Screen.height / 2f) * UnitsPerPixel, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / UnitsPerPixel + Screen.width / 2f,
                               (position.y - c.y) / UnitsPerPixel + Screen.height / 2f, position.z - c.z);
        }
    }
}
