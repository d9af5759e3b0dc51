// Stand-in for the Unity engine: the frame loop, time, input, settings and the host's surface.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// What the Unity player and its physics do for a scene: frames, contacts and a reset.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static int frame;

        /// <summary>
        /// The scene names in build order, as Unity's build settings hold them.
        /// </summary>
        public static List<string> BuildScenes = new List<string>();

        public static void Step(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.elapsed += Time.deltaTime;

            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.Live && !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }

            // Unity calls FixedUpdate zero or more times a frame at a fixed step and moves bodies
            // at that step; here both happen exactly once per Step, with the frame's scaled
            // deltaTime.
            Send("FixedUpdate");

            foreach (GameObject go in objects.Where(o => o.activeInHierarchy).ToArray())
            {
                Rigidbody2D body = go.GetComponent<Rigidbody2D>();
                if (body != null && body.simulated)
                {
                    body.Step(Time.deltaTime);
                }
            }

            Send("Update");

            foreach (Coroutine routine in coroutines.ToArray())
            {
                if (!routine.owner.Alive || !routine.owner.gameObject.activeInHierarchy)
                {
                    routine.done = true;
                }
                else if (routine.Ready)
                {
                    routine.Advance();
                }
            }

            coroutines.RemoveAll(c => c.done);

            foreach (var call in invokes.Where(i => i.due <= Time.elapsed + 1e-5).ToArray())
            {
                invokes.Remove(call);
                if (call.owner.Alive)
                {
                    call.owner.Send(call.method);
                }
            }

            while (pendingDestroy.Count > 0)
            {
                Object target = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(target);
            }

            Input.EndFrame();
        }

        /// <summary>
        /// A contact that Unity's physics would report between two objects.
        /// </summary>
        public static void Collide(GameObject a, GameObject b, Vector2 point)
        {
            // Unlike Unity's physics, a contact here changes no velocity and sends only the Enter
            // message, never Stay or Exit; any bounce has to come from the receiving scripts.
            if (!Simulated(a) || !Simulated(b))
            {
                return;
            }

            Collider2D colliderA = a.GetComponent<Collider2D>();
            Collider2D colliderB = b.GetComponent<Collider2D>();

            if ((colliderA != null && colliderA.isTrigger) || (colliderB != null && colliderB.isTrigger))
            {
                Send(a, "OnTriggerEnter2D", colliderB);
                Send(b, "OnTriggerEnter2D", colliderA);
            }
            else
            {
                Send(a, "OnCollisionEnter2D", new Collision2D(b, colliderB, point));
                Send(b, "OnCollisionEnter2D", new Collision2D(a, colliderA, point));
            }
        }

        /// <summary>
        /// Destroys every object and clears time, input and the active scene.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                DestroyNow(go);
            }

            pendingDestroy.Clear();
            coroutines.Clear();
            invokes.Clear();
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Time.elapsed = 0;
            Input.Clear();
            SceneManager.active = default;
        }

        internal static void DestroyNow(Object target)
        {
            if (target.destroyed)
            {
                return;
            }

            if (target is GameObject go)
            {
                foreach (Transform child in go.transform)
                {
                    DestroyNow(child.gameObject);
                }

                go.transform.SetParent(null);
                foreach (Component component in go.components.ToArray())
                {
                    DestroyNow(component);
                }

                objects.Remove(go);
            }
            else if (target is Component component)
            {
                if (component is MonoBehaviour behaviour && behaviour.awoken)
                {
                    behaviour.Send("OnDestroy");
                }

                component.gameObject.components.Remove(component);
            }

            target.destroyed = true;
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray();
        }

        private static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.Live && behaviour.started)
                {
                    behaviour.Send(message);
                }
            }
        }

        private static void Send(GameObject go, string message, object argument)
        {
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray())
            {
                behaviour.Send(message, argument);
            }
        }

        private static bool Simulated(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }

            Rigidbody2D body = go.GetComponent<Rigidbody2D>();
            return body == null || body.simulated;
        }
    }

    public static class Time
    {
        internal static double elapsed;

        public static float deltaTime { get; internal set; }

        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode
    {
        Space,
        LeftArrow,
        RightArrow,
        W,
        A,
        S,
        D
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        /// <summary>
        /// Holds the key down; the next frame sees it pressed.
        /// </summary>
        public static void Press(KeyCode key)
        {
            if (held.Add(key))
            {
                pressed.Add(key);
            }
        }

        public static void Release(KeyCode key) => held.Remove(key);

        internal static void EndFrame() => pressed.Clear();

        internal static void Clear()
        {
            held.Clear();
            pressed.Clear();
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        /// <summary>
        /// The last address OpenURL was given, for a host to read.
        /// </summary>
        public static string OpenedURL;

        /// <summary>
        /// Set by Quit, for a host to read.
        /// </summary>
        public static bool QuitRequested;

        public static void OpenURL(string url) => OpenedURL = url;

        public static void Quit() => QuitRequested = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class Screen
    {
        public static bool fullScreen = true;
    }

    /// <summary>
    /// Keys and values in memory; Save writes them to FilePath, which the next start reads back.
    /// </summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Unity keeps PlayerPrefs in a per-platform place of its own and also writes them on quit;
        /// here they reach this text file only when Save runs.
        /// </summary>
        public static string FilePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        private static Dictionary<string, object> values;

        private static Dictionary<string, object> Values => values ??= Load();

        private static Dictionary<string, object> Load()
        {
            Dictionary<string, object> loaded = new Dictionary<string, object>();
            if (File.Exists(FilePath))
            {
                foreach (string[] parts in File.ReadAllLines(FilePath).Select(line => line.Split('\t')))
                {
                    loaded[parts[0]] = parts[1] == "int"
                        ? int.Parse(parts[2], CultureInfo.InvariantCulture)
                        : float.Parse(parts[2], CultureInfo.InvariantCulture);
                }
            }

            return loaded;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object value) && value is int number ? number : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out object value) && value is float number ? number : defaultValue;
        }

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void SetFloat(string key, float value) => Values[key] = value;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(pair => string.Join('\t', pair.Key,
                pair.Value is int ? "int" : "float", Convert.ToString(pair.Value, CultureInfo.InvariantCulture))));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
