// Stand-in for the Unity engine, not the engine: the frame loop, scenes, time, input and the other
// static services that DRASAVO's scripts call. Engine is the part a host program drives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroying = new List<Object>();
        static float fixedTime;
        static int frame;

        // Scenes in build order: a scene's build index is its place here.
        public static void AddScene(string name, Action build) { SceneManager.scenes.Add((name, build)); }

        // A prefab lies outside every scene: it gets no messages and is kept across scene loads.
        public static GameObject Prefab(GameObject gameObject)
        {
            gameObject.prefab = true;
            foreach (Transform child in gameObject.transform.children)
            {
                Prefab(child.gameObject);
            }
            return gameObject;
        }

        public static void Reset()
        {
            foreach (GameObject gameObject in objects.ToArray())
            {
                Remove(gameObject);
            }
            coroutines.Clear();
            destroying.Clear();
            Physics2D.touching.Clear();
            SceneManager.scenes.Clear();
            SceneManager.pending = null;
            Input.pressed.Clear();
            Input.axes.Clear();
            Time.time = 0;
            Time.timeScale = 1;
            fixedTime = 0;
        }

        // One frame of 1/60 s.
        public static void Frame()
        {
            // Every frame here lasts exactly 1/60 s of game time, unlike Unity, where deltaTime
            // follows the real time between frames.
            frame++;
            Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime;
            Wake();
            for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
            {
                SendAll("FixedUpdate");
                Physics2D.Step();
            }
            SendAll("Update");
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.owner.destroyed)
                {
                    coroutines.Remove(coroutine);
                }
                else if (coroutines.Contains(coroutine) && frame > coroutine.frame && Time.time >= coroutine.resumeAt
                    && !(coroutine.routine.Current is WaitUntil wait && !wait.predicate()))
                {
                    Resume(coroutine);
                }
            }
            if (SceneManager.pending != null)
            {
                LoadScene(SceneManager.pending);
            }
            foreach (Object obj in destroying)
            {
                if (obj is GameObject gameObject)
                {
                    Remove(gameObject);
                }
                else if (obj is Component component)
                {
                    component.destroyed = true;
                    component.gameObject.components.Remove(component);
                }
            }
            destroying.Clear();
            Input.pressed.Clear();
        }

        static void LoadScene(string name)
        {
            SceneManager.pending = null;
            foreach (GameObject gameObject in objects.ToArray())
            {
                Transform root = gameObject.transform;
                while (root.parent != null)
                {
                    root = root.parent;
                }
                if (!gameObject.prefab && !root.gameObject.kept)
                {
                    Remove(gameObject);
                }
            }
            int index = SceneManager.scenes.FindIndex(scene => scene.name == name);
            SceneManager.active = new Scene { name = name, buildIndex = index };
            SceneManager.scenes[index].build();
            SendAll("OnLevelWasLoaded", index);
        }

        static void Remove(GameObject gameObject)
        {
            gameObject.transform.SetParent(null);
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                Remove(child.gameObject);
            }
            gameObject.destroyed = true;
            gameObject.components.ForEach(component => component.destroyed = true);
            objects.Remove(gameObject);
        }

        // Awake, then Start, for every new script of an active object, until no new ones are left.
        static void Wake()
        {
            bool woke = true;
            while (woke)
            {
                woke = false;
                foreach (MonoBehaviour script in All<MonoBehaviour>().Where(script => !script.awoken))
                {
                    script.awoken = woke = true;
                    Fill(script);
                    Call(script, "Awake");
                }
                foreach (MonoBehaviour script in All<MonoBehaviour>().Where(script => !script.started && script.enabled))
                {
                    script.started = woke = true;
                    Call(script, "Start");
                }
            }
        }

        // As Unity's serializer leaves a scene object: public lists, strings and serializable classes are never null.
        static void Fill(object target)
        {
            foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                object value = field.GetValue(target);
                if (value == null && field.FieldType == typeof(string))
                {
                    field.SetValue(target, "");
                }
                else if (value == null && Serialized(field.FieldType))
                {
                    field.SetValue(target, value = Activator.CreateInstance(field.FieldType));
                }
                if (value is System.Collections.IList list)
                {
                    foreach (object item in list)
                    {
                        if (item != null && Serialized(item.GetType()))
                        {
                            Fill(item);
                        }
                    }
                }
                else if (value != null && Serialized(value.GetType()))
                {
                    Fill(value);
                }
            }
        }

        static bool Serialized(Type type)
        {
            return type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type);
        }

        internal static T[] All<T>()
        {
            return objects.Where(o => !o.prefab && o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
        }

        static void SendAll(string message, params object[] args)
        {
            foreach (MonoBehaviour script in All<MonoBehaviour>().Where(script => script.started && script.enabled))
            {
                Call(script, message, args);
            }
        }

        internal static void Call(MonoBehaviour script, string message, params object[] args)
        {
            MethodInfo method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null && !script.destroyed)
            {
                method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }

        internal static void Resume(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext())
            {
                coroutines.Remove(coroutine);
                return;
            }
            coroutine.frame = frame;
            coroutine.resumeAt = Time.time + (coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : 0);
            if (!coroutines.Contains(coroutine))
            {
                coroutines.Add(coroutine);
            }
        }
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
    }

    // Set by the host for each frame: the keys and buttons pressed down in it, the axes held.
    public static class Input
    {
        public static readonly HashSet<string> pressed = new HashSet<string>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;
        public static bool GetKeyDown(string name) { return pressed.Contains(name); }
        public static bool GetButtonDown(string name) { return pressed.Contains(name); }
        /// <summary>
        /// In this stub an axis returns the held value at once. Unity's GetAxis instead eases
        /// keyboard axes toward that value.
        /// </summary>
        public static float GetAxis(string name) { return axes.TryGetValue(name, out float value) ? value : 0; }
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DRASAVO");

        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(dataPath).FullName; }
            // persistentDataPath can be set in this stub, unlike Unity, where it is read-only.
            set { dataPath = value; }
        }

        public static event Action quitting;
        /// <summary>
        /// Here Quit only raises quitting and the program carries on. In a built player, Unity's
        /// Quit also closes the application.
        /// </summary>
        public static void Quit() { quitting?.Invoke(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
        /// <summary>
        /// The drawing calls do nothing in this stub, unlike Unity, which draws these lines in the
        /// Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 direction, Color color = default, float duration = 0) { }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// This stub serializes through System.Text.Json, which also writes public properties;
        /// Unity's JsonUtility keeps to serializable fields.
        /// </summary>
        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) { return random.Next(min, max); }
        /// <summary>
        /// The float range here never returns max, unlike Unity's float Random.Range, which
        /// includes it.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    // LoadScene takes effect at the end of the frame.
    public static class SceneManager
    {
        internal static readonly List<(string name, Action build)> scenes = new List<(string name, Action build)>();
        internal static string pending;
        internal static Scene active;

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string name)
        {
            if (scenes.Exists(scene => scene.name == name))
            {
                pending = name;
            }
            else
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            }
        }
    }
}
