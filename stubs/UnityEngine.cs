// Stand-in for the Unity engine (UnityEngine): objects and components, a frame loop that runs Start,
// Update, coroutines and LateUpdate on frame time, and the few engine services the module calls.
// It is not Unity; it only lets the module's code run on .NET.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;

namespace UnityEngine.Networking { }
namespace UnityEngine.SceneManagement { }

namespace UnityEngine
{
    /// <summary>
    /// Keeps a list of root objects, each owning a Transform tree of components;
    /// Application.RunFrame advances Time and sends Start, Update and LateUpdate by name to the
    /// active behaviours under those roots, resuming coroutines after Update.
    /// </summary>
    public class Object
    {
        public string name;

        // There are no scene loads here for an object to be kept across.
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>
        /// Unity destroys at the end of the frame and accepts any Object; this takes only a
        /// GameObject, and it detaches it and sends OnDestroy at once.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            obj.transform.SetParent(null);
            GameObject.roots.Remove(obj);
            foreach (var behaviour in obj.transform.GetComponentsInChildren<MonoBehaviour>(true))
            {
                behaviour.SendMessage("OnDestroy");
            }
        }

        public static T FindObjectOfType<T>()
        {
            return GameObject.roots.Select(r => r.transform.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// The scene's root objects, in the order they were made; the host walks them.
        /// </summary>
        public static readonly List<GameObject> roots = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        private bool m_Active = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            roots.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }

        public bool activeInHierarchy
        {
            get { return m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy && component is MonoBehaviour behaviour)
            {
                behaviour.Wake();
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Awake runs when an object first becomes active; deactivating stops its coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            // Unlike Unity, no OnEnable or OnDisable is sent.
            m_Active = value;
            foreach (var behaviour in transform.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (!value)
                {
                    behaviour.StopAllCoroutines();
                }
                else if (behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.Wake();
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || gameObject.activeInHierarchy)
            {
                found.AddRange(gameObject.components.OfType<T>());
                foreach (var child in transform.children)
                {
                    found.AddRange(child.GetComponentsInChildren<T>(includeInactive));
                }
            }
            return found.ToArray();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            if (parent != null) parent.children.Remove(this); else GameObject.roots.Remove(gameObject);
            parent = newParent;
            if (parent != null) parent.children.Add(this); else GameObject.roots.Add(gameObject);
        }

        public void SetAsLastSibling()
        {
            // A root has no parent, so this throws here, while Unity reorders root objects.
            parent.children.Remove(this);
            parent.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        private bool m_Awoken;
        private bool m_Started;
        private readonly Dictionary<IEnumerator, float> m_Routines = new Dictionary<IEnumerator, float>();

        internal void Wake()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                SendMessage("Awake");
            }
        }

        public void SendMessage(string methodName)
        {
            // Unlike Unity, only this behaviour is called, not every script on the object, and a
            // missing method is skipped without Unity's error.
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(this, null);
        }

        /// <summary>
        /// One step of the frame: Start before the first Update; coroutines resume after Update.
        /// </summary>
        internal void Step(string message)
        {
            // A disabled behaviour's coroutines also stop resuming here; in Unity, disabling the
            // script alone leaves them running.
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return;
            }
            if (message == "Start")
            {
                if (!m_Started)
                {
                    m_Started = true;
                    SendMessage("Start");
                }
                return;
            }
            SendMessage(message);
            if (message == "Update")
            {
                foreach (var routine in m_Routines.Keys.ToArray())
                {
                    if (m_Routines.TryGetValue(routine, out float resumeTime) && Time.time >= resumeTime)
                    {
                        Resume(routine);
                    }
                }
            }
        }

        /// <summary>
        /// Runs to the first yield at once; null waits for the next frame, WaitForSeconds for that
        /// much frame time.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Unity returns a Coroutine and runs a yielded IEnumerator as a nested routine; here
            // nothing is returned and any value but WaitForSeconds waits one frame.
            m_Routines[routine] = 0f;
            Resume(routine);
        }

        public void StopCoroutine(string methodName)
        {
            // Unity's string overload stops only routines started by name; this stops every
            // routine whose type name begins with the bracketed method name.
            foreach (var routine in m_Routines.Keys.Where(r => r.GetType().Name.StartsWith("<" + methodName + ">")).ToArray())
            {
                m_Routines.Remove(routine);
            }
        }

        public void StopAllCoroutines()
        {
            m_Routines.Clear();
        }

        private void Resume(IEnumerator routine)
        {
            bool running = routine.MoveNext();
            if (!running || !m_Routines.ContainsKey(routine))
            {
                m_Routines.Remove(routine);
                return;
            }
            var wait = routine.Current as WaitForSeconds;
            m_Routines[routine] = Time.time + (wait != null ? wait.seconds : 0.0001f);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public static class Time
    {
        // Summed as a double, so frames stay their frame time apart however long the run.
        internal static double elapsed;

        public static float time { get { return (float)elapsed; } }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        private static NetworkReachability? s_Reachability;

        /// <summary>
        /// UNITY_PERSISTENT_DATA_PATH when set, else PersistentData in the current folder.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                              ?? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// NotReachable when no network interface but loopback is up. A test may set it, as a
        /// device going offline.
        /// </summary>
        public static NetworkReachability internetReachability
        {
            get
            {
                return s_Reachability ?? (NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                    n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    ? NetworkReachability.ReachableViaLocalAreaNetwork
                    : NetworkReachability.NotReachable);
            }
            set { s_Reachability = value; }
        }

        /// <summary>
        /// The host's frame: advances the time, then runs Start, Update with the coroutines and
        /// LateUpdate of every active behaviour.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.elapsed += deltaTime;
            foreach (var message in new[] { "Start", "Update", "LateUpdate" })
            {
                foreach (var behaviour in Behaviours())
                {
                    behaviour.Step(message);
                }
            }
        }

        public static void Quit()
        {
            foreach (var behaviour in Behaviours())
            {
                behaviour.SendMessage("OnApplicationQuit");
            }
        }

        private static MonoBehaviour[] Behaviours()
        {
            return GameObject.roots.ToArray().SelectMany(r => r.transform.GetComponentsInChildren<MonoBehaviour>()).ToArray();
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0, 0); } }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        public static Vector3 operator *(Vector3 v, float d)
        {
            return new Vector3(v.x * d, v.y * d, v.z * d);
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf
    {
        public static int Abs(int value)
        {
            return Math.Abs(value);
        }
    }

    public static class Debug
    {
        public static void LogError(object message)
        {
            Console.WriteLine("[Error] " + message);
        }
    }

    /// <summary>
    /// Kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> s_Strings = new Dictionary<string, string>();

        public static void SetString(string key, string value)
        {
            s_Strings[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return s_Strings.TryGetValue(key, out string value) ? value : defaultValue;
        }
    }

    /// <summary>
    /// Keeps the encoded image as it is; a PNG's header gives its size.
    /// </summary>
    public class Texture2D : Object
    {
        private byte[] m_Data;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }

        public bool LoadImage(byte[] data)
        {
            m_Data = data;
            if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            // Unlike Unity, which fails on bytes it can't decode, any non-empty array returns
            // true.
            return data.Length > 0;
        }

        public byte[] EncodeToPNG()
        {
            // Returns the loaded bytes unchanged, or null before any load; Unity encodes the
            // current pixels.
            return m_Data;
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // Texture and pivot are ignored; unlike Unity, the sprite holds only a name built from
            // the rect size, such as 3x2.
            return new Sprite { name = string.Format("{0}x{1}", rect.width, rect.height) };
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>
        /// Text assets are read from the Resources folder beside the program; a GameObject path
        /// is built by the prefab stand-in.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(GameObject))
            {
                return Prefabs.Build(path) as T;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { text = File.ReadAllText(file) } as T : null;
        }
    }

    /// <summary>
    /// The device's Java side: Settings.Secure's android_id is this machine's /etc/machine-id.
    /// </summary>
    public class AndroidJavaObject
    {
        public T Call<T>(string methodName, params object[] args)
        {
            return (T)(object)new AndroidJavaObject();
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }

        public T GetStatic<T>(string fieldName)
        {
            return (T)(object)new AndroidJavaObject();
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return (T)(object)File.ReadAllText("/etc/machine-id").Trim();
        }
    }
}
