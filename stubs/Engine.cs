// Engine stand-in: a plain replacement for the Unity engine's frame loop, scenes, time and saved
// settings. It is not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    /// <summary>
    /// The loop that the host drives: Start registers the scene builder and loads the first scene,
    /// Step runs one frame.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new();
        internal static readonly List<Object> ToDestroy = new();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new();
        private static Action<int> sceneBuilder;
        private static int loading;
        internal static int? SceneToLoad;
        internal static int ActiveScene;

        public static int Frame { get; private set; }

        internal static List<GameObject> Live => Objects.Where(o => o.InScene).ToList();

        public static void Start(Action<int> builder, int scene)
        {
            Time.timeScale = 1;
            Time.time = 0;
            Frame = 0;
            Cursor.visible = true;
            Application.QuitCalled = false;
            // Each Start empties PlayerPrefs, which Unity keeps on disk across runs.
            PlayerPrefs.DeleteAll();
            InputSystem.InputSystem.actions = null;
            sceneBuilder = builder;
            Load(scene);
        }

        /// <summary>
        /// One frame: a FixedUpdate step with physics (skipped while time is stopped), Update and
        /// the host's own part of it (a UI click), the coroutines, then the frame's destroys and
        /// scene load.
        /// </summary>
        public static void Step(Action update = null)
        {
            Frame++;
            // Each frame lasts exactly fixedDeltaTime scaled by timeScale and runs at most one
            // FixedUpdate step, unlike Unity, where deltaTime is the measured frame time and a
            // frame may run none or several FixedUpdate steps.
            Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
            if (Time.timeScale > 0)
            {
                Send("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
            }
            Send("Update");
            update?.Invoke();
            Time.time += Time.deltaTime;
            foreach (var behaviour in Behaviours())
            {
                foreach (var entry in behaviour.coroutines.Where(c => c.until <= Time.time).ToList())
                {
                    behaviour.coroutines.Remove(entry);
                    Resume(behaviour, entry.routine);
                }
            }
            InputSystem.InputSystem.EndFrame();
            foreach (var obj in ToDestroy.ToList())
            {
                Remove(obj);
            }
            ToDestroy.Clear();
            Objects.RemoveAll(o => o.destroyed);
            if (SceneToLoad is int index)
            {
                Load(index);
            }
        }

        private static void Load(int index)
        {
            SceneToLoad = null;
            Objects.ForEach(Remove);
            Objects.Clear();
            Physics2D.Contacts.Clear();
            ActiveScene = index;
            loading++;
            sceneBuilder(index);
            loading--;
            AwakeAll();
        }

        /// <summary>
        /// Destroying only marks and detaches objects; no OnDisable or OnDestroy is called, unlike
        /// Unity, which calls them on destroyed behaviours.
        /// </summary>
        private static void Remove(Object obj)
        {
            obj.destroyed = true;
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                return;
            }
            var gameObject = (GameObject)obj;
            gameObject.components.ForEach(c => c.destroyed = true);
            gameObject.transform.children.ToList().ForEach(c => Remove(c.gameObject));
            gameObject.transform.parent = null;
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return Live.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<MonoBehaviour>().ToList())
                .Where(b => !b.destroyed);
        }

        internal static void AwakeAll()
        {
            if (loading > 0)
            {
                return;
            }
            foreach (var behaviour in Behaviours().Where(b => !b.awoken))
            {
                behaviour.awoken = true;
                Invoke(behaviour, "Awake");
            }
        }

        private static void Send(string message)
        {
            List<MonoBehaviour> starting;
            while ((starting = Behaviours().Where(b => b.awoken && !b.started).ToList()).Count > 0)
            {
                foreach (var behaviour in starting)
                {
                    behaviour.started = true;
                    Invoke(behaviour, "Start");
                }
            }
            foreach (var behaviour in Behaviours().Where(b => b.started))
            {
                Invoke(behaviour, message);
            }
        }

        /// <summary>
        /// Calls a message found by name, public or private; an exception is written to standard
        /// error and the loop goes on.
        /// </summary>
        internal static void Invoke(MonoBehaviour behaviour, string message, params object[] args)
        {
            var key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = key.Item1; method is null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                }
                messages[key] = method;
            }
            try
            {
                method?.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static void Resume(MonoBehaviour behaviour, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                // Only WaitForSeconds delays the routine; any other yielded value, a nested
                // IEnumerator included, is not run and counts as no wait, whereas Unity runs a
                // yielded IEnumerator as a nested coroutine.
                float wait = routine.Current is WaitForSeconds w ? w.Seconds : 0;
                behaviour.coroutines.Add((routine, Time.time + wait));
            }
        }

        /// <summary>
        /// Copies a GameObject with its children: new components take the copied values of the
        /// serialised fields, references into the copied hierarchy point at the copies, and Awake
        /// runs on the copy at once.
        /// </summary>
        internal static Object Copy(Object original, Transform parent, Vector3? position = null, Quaternion? rotation = null)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            loading++;
            var copy = CopyHierarchy(source, map);
            foreach (var (from, to) in map.Where(p => p.Key is Component and not Transform))
            {
                CopyFields(from, to, map);
            }
            copy.name = source.name + "(Clone)";
            if (parent is not null)
            {
                copy.transform.parent = parent;
                copy.transform.localPosition = source.transform.localPosition;
            }
            copy.transform.position = position ?? copy.transform.position;
            copy.transform.rotation = rotation ?? copy.transform.rotation;
            loading--;
            AwakeAll();
            return map[original];
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, active = source.activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.rotation = source.transform.rotation;
            foreach (var component in source.components.Skip(1))
            {
                map[component] = copy.AddComponent(component.GetType());
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.parent = copy.transform;
                childCopy.transform.localPosition = child.localPosition;
            }
            return copy;
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                bool engine = type.Assembly == typeof(Engine).Assembly;
                foreach (var field in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!field.IsInitOnly && (engine || IsSerialized(field)))
                    {
                        field.SetValue(to, MapValue(field.GetValue(from), map));
                    }
                }
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            return !field.IsDefined(typeof(NonSerializedAttribute)) && (field.IsPublic || field.IsDefined(typeof(SerializeField))) && IsSerializable(field.FieldType);
        }

        private static bool IsSerializable(Type type)
        {
            // Any value type counts as serialised here, while Unity needs [Serializable] on a
            // custom struct.
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.IsDefined(typeof(SerializableAttribute))
                || (type.IsArray && type.GetArrayRank() == 1 && IsSerializable(type.GetElementType()));
        }

        private static object MapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(MapValue(copy.GetValue(i), map), i);
                }
                return copy;
            }
            // Only arrays are duplicated: any other reference value, such as a List or an instance
            // of a [Serializable] class, is set on the copy as the same instance the original
            // holds, whereas Unity gives the copy its own copy of serialised values.
            return value is Object obj && map.TryGetValue(obj, out var mapped) ? mapped : value;
        }
    }

    public static class Time
    {
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float time { get; internal set; }
    }

    /// <summary>
    /// Kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? (int)v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out var v) ? (float)v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Application
    {
        /// <summary>
        /// The stand-in's flag that tells the host Quit was called.
        /// </summary>
        public static bool QuitCalled { get; internal set; }

        /// <summary>
        /// Quit only sets QuitCalled and the process goes on, whereas a built Unity player closes.
        /// </summary>
        public static void Quit() => QuitCalled = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.SceneToLoad = sceneBuildIndex;

        public static Scene GetActiveScene() => new() { buildIndex = Engine.ActiveScene };
    }
}
