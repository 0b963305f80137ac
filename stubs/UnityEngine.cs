// Stand-in for the Unity engine API: only the members that the scripts in src/ call, plain, doing
// the work that the scripts rely on. The scene is a list of objects that SceneManager.Frame runs
// one frame at a time, as the engine's loop would; stubs/Player.cs drives it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        internal virtual bool dead => destroyed;

        static bool IsNull(Object o) => (object)o == null || o.dead;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => (object)a == null || (object)b == null ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Unlike Unity, which finishes a Destroy after the current Update loop, the flag takes
        /// effect at once, so the object and its children equal null straight away.
        /// </summary>
        public static void Destroy(Object o)
        {
            o.destroyed = true;
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.position = original.transform.position;
            copy.transform.parent = parent;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                Component n = (Component)System.Activator.CreateInstance(c.GetType());
                foreach (FieldInfo f in c.GetType().GetFields())
                    f.SetValue(n, f.GetValue(c));
                n.gameObject = copy;
                if (n is UI.Button b)
                    b.onClick = new UI.Button.ButtonClickedEvent();
                copy.components.Add(n);
            }
            foreach (Transform child in original.transform.children)
                Instantiate(child.gameObject, copy.transform);
            return copy;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Instantiate(original, (Transform)null);
            copy.transform.position = position;
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        public bool activeSelf = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            SceneManager.objects.Add(this);
        }

        internal override bool dead => destroyed || transform.parent != null && transform.parent.gameObject.dead;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject;

        internal override bool dead => destroyed || gameObject.dead;

        public Transform transform => gameObject.transform;

        public string tag => gameObject.tag;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        /// <summary>
        /// Kept apart from the parent: children do not follow a moved parent, unlike Unity.
        /// </summary>
        public Vector3 position;
        public List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public void Translate(Vector3 move)
        {
            position = new Vector3(position.x + move.x, position.y + move.y, position.z + move.z);
        }

        /// <summary>
        /// Direct children only, by exact name; Unity's Find also takes a path such as a/b.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.gameObject.name == childName);
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void Invoke(string methodName, float time)
        {
            SceneManager.invokes.Add((this, methodName, SceneManager.time + time));
        }

        public void CancelInvoke(string methodName)
        {
            SceneManager.invokes.RemoveAll(i => i.target == this && i.method == methodName);
        }

        // Messages are found by name, private ones too; an exception is reported and the frame goes on.
        internal void Send(string message, params object[] args)
        {
            try
            {
                GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                System.Console.Error.WriteLine(e.InnerException);
            }
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 right => new Vector2(1, 0);

        public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1;
        }

        public static Color blue => new Color(0, 0, 1);
        public static Color green => new Color(0, 1, 0);
        public static Color red => new Color(1, 0, 0);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
        public static Color white => new Color(1, 1, 1);
    }

    public static class Mathf
    {
        public static float Abs(float f) => System.Math.Abs(f);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);

        // The int form leaves max out.
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed, unlike Unity's varying deltaTime; each Frame call advances time by this much.
        /// </summary>
        public static readonly float deltaTime = 0.02f;
    }

    public enum KeyCode { Space }

    // The player program sets what is held.
    public static class Input
    {
        public static float horizontal;
        public static bool space;

        /// <summary>
        /// The held value at once, without Unity's axis smoothing.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Horizontal" ? horizontal : 0;

        public static bool GetKey(KeyCode key) => key == KeyCode.Space && space;
    }

    // There is no art: a load gives a blank placeholder named after its path.
    public static class Resources
    {
        /// <summary>
        /// Never null, unlike Unity, which gives null for a path with no asset.
        /// </summary>
        public static T Load<T>(string path) where T : Object, new() => new T { name = path };
    }

    public class Sprite : Object { }

    public class RuntimeAnimatorController : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Collider2D : Component { }

    public class BoxCollider2D : Collider2D { }

    public class Rigidbody2D : Component
    {
        public float gravityScale = 1;
        public bool freezeRotation;
    }

    public class Animator : Component
    {
        public RuntimeAnimatorController runtimeAnimatorController;
    }

    // Values are kept in PlayerPrefs.txt in the working folder, so they survive a restart.
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";
        static Dictionary<string, string> values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();

        public static bool HasKey(string key) => values.ContainsKey(key);

        public static string GetString(string key) => values.TryGetValue(key, out string value) ? value : "";

        public static void SetString(string key, string value)
        {
            values[key] = value;
            // Written on each change, unlike Unity, which saves on quit or on PlayerPrefs.Save.
            Save();
        }

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }

        static void Save() => File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
    }

    public static class Application
    {
        public static bool quitting;

        public static void Quit()
        {
            // Unlike Unity, nothing ends here; only the flag that Player's input loop checks is
            // set.
            quitting = true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Button : Component
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            List<System.Action> listeners = new List<System.Action>();

            public void AddListener(System.Action call) => listeners.Add(call);

            public void Invoke() => listeners.ForEach(call => call());
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static List<GameObject> objects = new List<GameObject>();
        internal static List<(MonoBehaviour target, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static double time;
        static HashSet<(GameObject, GameObject)> touching = new HashSet<(GameObject, GameObject)>();

        // Drops every object of the running scene and builds the scene with that index.
        public static void LoadScene(int sceneBuildIndex)
        {
            objects.ForEach(Object.Destroy);
            objects.Clear();
            invokes.Clear();
            touching.Clear();
            // Built at once, whereas Unity completes LoadScene in the next frame.
            Player.BuildScene(sceneBuildIndex);
        }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject g) => g.components.OfType<MonoBehaviour>().ToList();

        static bool Live(GameObject g) => g != null && g.activeInHierarchy;

        // One frame: Start and Update on the live objects, the due Invokes, then OnTriggerEnter2D
        // for each pair of colliders that begins to overlap, then destroyed objects leave.
        public static void Frame()
        {
            time += Time.deltaTime;
            foreach (GameObject g in objects.ToList())
                foreach (MonoBehaviour m in Behaviours(g))
                    if (Live(g) && m != null)
                    {
                        // Start runs just before the same object's Update, not, as in Unity, for
                        // all objects before any Update.
                        if (!m.started)
                        {
                            m.started = true;
                            m.Send("Start");
                        }
                        m.Send("Update");
                    }
            foreach (var i in invokes.Where(i => i.due <= time + 0.0001).OrderBy(i => i.due).ToList())
                if (invokes.Remove(i) && i.target != null)
                    i.target.Send(i.method);
            List<GameObject> colliders = objects.Where(g => Live(g) && g.GetComponent<Collider2D>() != null).ToList();
            HashSet<(GameObject, GameObject)> now = new HashSet<(GameObject, GameObject)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    GameObject a = colliders[i], b = colliders[j];
                    Vector3 p = a.transform.position, q = b.transform.position;
                    // Overlap is a unit square around each position whatever the collider, needs
                    // no Rigidbody2D, reports only entering, and runs after Update rather than in
                    // a physics step.
                    if (System.Math.Abs(p.x - q.x) < 1 && System.Math.Abs(p.y - q.y) < 1 && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        foreach (MonoBehaviour m in Behaviours(a))
                            if (m != null && b != null) m.Send("OnTriggerEnter2D", b.GetComponent<Collider2D>());
                        foreach (MonoBehaviour m in Behaviours(b))
                            if (m != null && a != null) m.Send("OnTriggerEnter2D", a.GetComponent<Collider2D>());
                    }
                }
            touching = now;
            objects.RemoveAll(g => g == null);
        }
    }
}
