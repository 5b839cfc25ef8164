// Engine stand-in: a plain replacement for the Unity engine's objects, components and their
// copying. It is not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenu : Attribute
    {
        public string menuName { get; set; }
    }

    public class Object
    {
        private static int nextId;

        internal readonly int id = ++nextId;
        internal bool destroyed;

        public string name { get; set; }

        /// <summary>
        /// A destroyed or missing object equals null, as in the engine.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object obj) => ReferenceEquals(this, obj);
        public override int GetHashCode() => id;

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Copy(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Copy(original, parent);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Copy(original, null, position, rotation);
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.ToDestroy.Add(obj);
            }
        }

        /// <summary>
        /// The scene's components of the type, on active and inactive objects alike.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            // Unity's FindObjectsOfType<T>() leaves out inactive objects unless asked to include
            // them; this stub returns them too.
            return Engine.Live.SelectMany(o => o.components.OfType<T>()).ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs; Unity's CreateInstance also calls Awake and OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new();
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool isPrefab;
        internal bool active = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        /// <summary>
        /// The stand-in's way to make a prefab: kept out of the running scene, its scripts don't
        /// run until Instantiate copies it.
        /// </summary>
        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name) { isPrefab = true };
        }

        public int layer { get; set; }
        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal bool InScene => !destroyed && !(transform.parent is null ? isPrefab : !transform.parent.gameObject.InScene);

        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is sent, unlike Unity; a newly active object only gets its
            // pending Awake.
            active = value;
            Engine.AwakeAll();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            Engine.AwakeAll();
            return component;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public new string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
    }

    /// <summary>
    /// Children move with their parent; the rotation is the object's own.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Quaternion rotation { get; set; }
        public int childCount => children.Count;

        public Vector3 position
        {
            // The parent's rotation and scale are ignored: the world position is the parent's
            // position plus localPosition, whereas Unity transforms localPosition by the parent's
            // rotation and scale.
            get => parent is null ? localPosition : parent.position + localPosition;
            set => localPosition = parent is null ? value : value - parent.position;
        }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal readonly List<(IEnumerator routine, float until)> coroutines = new();

        /// <summary>
        /// Runs the routine to its first yield at once; the loop resumes it each frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
    }

    /// <summary>
    /// Waits in scaled time.
    /// </summary>
    public class WaitForSeconds
    {
        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }

        internal float Seconds { get; }
    }
}
