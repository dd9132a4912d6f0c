// Stands in for the engine (Unity): the frame loop that the host drives, with time, input, screen,
// resources, the log and the data folder. No renderer, physics or editor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Holds the scene and runs its frames: Start, Update, due invokes, due coroutines, then the
    /// objects destroyed during the frame go.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal static List<GameObject> doomed = new List<GameObject>();
        internal static int frame;
        static List<MonoBehaviour> unborn;

        internal static double time
        {
            get { return frame / 60.0; }
        }

        /// <summary>
        /// Host call: runs one frame of 1/60 s.
        /// </summary>
        public static void RunFrame()
        {
            frame++;
            foreach (MonoBehaviour behaviour in Scripts())
            {
                if (!behaviour.started && Live(behaviour))
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            }
            foreach (MonoBehaviour behaviour in Scripts())
            {
                if (behaviour.started && Live(behaviour))
                {
                    behaviour.Call("Update");
                }
            }
            foreach (MonoBehaviour behaviour in Scripts())
            {
                if (!behaviour.gameObject.destroyed)
                {
                    behaviour.RunInvocations();
                }
            }
            foreach (MonoBehaviour behaviour in Scripts())
            {
                if (!behaviour.gameObject.destroyed && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.RunRoutines();
                }
            }
            foreach (GameObject gameObject in doomed.ToArray())
            {
                gameObject.transform.parent = null;
                Remove(gameObject);
            }
            doomed.Clear();
            Input.EndFrame();
        }

        /// <summary>
        /// Replaces every scene object with what build creates; the new scripts get Awake and
        /// OnEnable after build returns, in creation order.
        /// </summary>
        internal static void Load(Action build)
        {
            foreach (GameObject gameObject in scene.ToArray())
            {
                Remove(gameObject);
            }
            unborn = new List<MonoBehaviour>();
            build();
            List<MonoBehaviour> born = unborn;
            unborn = null;
            foreach (MonoBehaviour behaviour in born)
            {
                if (scene.Contains(behaviour.gameObject))
                {
                    Awaken(behaviour);
                }
            }
        }

        internal static void Created(MonoBehaviour behaviour)
        {
            if (behaviour == null)
            {
                return;
            }
            if (unborn != null)
            {
                unborn.Add(behaviour);
            }
            else
            {
                Awaken(behaviour);
            }
        }

        internal static void Enable(GameObject root)
        {
            foreach (MonoBehaviour behaviour in Behaviours(root))
            {
                if (unborn == null || !unborn.Contains(behaviour))
                {
                    Awaken(behaviour);
                }
            }
        }

        static void Awaken(MonoBehaviour behaviour)
        {
            if (behaviour.gameObject.isAsset || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                behaviour.Call("Awake");
            }
            if (behaviour.enabled)
            {
                behaviour.Call("OnEnable");
            }
        }

        /// <summary>
        /// The scripts on root and its descendants, in the order of the scene list.
        /// </summary>
        internal static List<MonoBehaviour> Behaviours(GameObject root)
        {
            List<MonoBehaviour> found = root.components.OfType<MonoBehaviour>().ToList();
            foreach (Transform child in root.transform)
            {
                found.AddRange(Behaviours(child.gameObject));
            }
            return found;
        }

        internal static List<MonoBehaviour> Scripts()
        {
            return scene.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        static bool Live(MonoBehaviour behaviour)
        {
            return !behaviour.gameObject.destroyed && behaviour.isActiveAndEnabled;
        }

        internal static bool Reached(double moment)
        {
            return time >= moment - 1e-6;
        }

        internal static void Remove(GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform)
            {
                Remove(child.gameObject);
            }
            gameObject.destroyed = true;
            scene.Remove(gameObject);
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>())
            {
                behaviour.routines.Clear();
                behaviour.invocations.Clear();
            }
        }
    }

    public static class Time
    {
        public static float deltaTime
        {
            get { return 1f / 60f; }
        }

        public static float time
        {
            get { return (float)Engine.time; }
        }
    }

    public enum KeyCode {Escape, UpArrow, DownArrow, Mouse0, Mouse1}

    /// <summary>
    /// Keys and mouse buttons that the host holds and lets go; a key let go is "up" for the next
    /// frame.
    /// </summary>
    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> released = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return released.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        /// <summary>
        /// Host call: holds a key down from the next frame on.
        /// </summary>
        public static void Hold(KeyCode key)
        {
            held.Add(key);
        }

        /// <summary>
        /// Host call: lets a held key go.
        /// </summary>
        public static void LetGo(KeyCode key)
        {
            if (held.Remove(key))
            {
                released.Add(key);
            }
        }

        internal static void EndFrame()
        {
            released.Clear();
        }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public static class Resources
    {
        static Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();

        public static Object Load(string path)
        {
            GameObject asset;
            return assets.TryGetValue(path, out asset) ? asset : null;
        }

        /// <summary>
        /// Host call: makes prefab an asset, out of the scene, and loadable under path.
        /// </summary>
        public static void Register(string path, GameObject prefab)
        {
            MarkAsset(prefab);
            assets[path] = prefab;
        }

        static void MarkAsset(GameObject gameObject)
        {
            gameObject.isAsset = true;
            Engine.scene.Remove(gameObject);
            foreach (Transform child in gameObject.transform)
            {
                MarkAsset(child.gameObject);
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// The folder Assets under the working directory, created if missing.
        /// </summary>
        public static string dataPath
        {
            get { return Directory.CreateDirectory(Path.Combine(Directory.GetCurrentDirectory(), "Assets")).FullName; }
        }
    }
}
