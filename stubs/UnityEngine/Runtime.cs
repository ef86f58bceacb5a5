// Stand-in for the Unity engine's runtime services (time, screen, input, GUI labels, player prefs, curves) and for
// its player loop, which the host drives frame by frame. Only the members the game's scripts call, plus the host's part.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1f;
        /// <summary>Game time since the scene began, advanced by the player loop.</summary>
        public static float time;
    }

    public static class Screen
    {
        public static int width, height;
    }

    public enum ScreenOrientation { Portrait, LandscapeLeft }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public enum TextAnchor { MiddleRight }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>The labels drawn in the last frame's GUI pass, for the host to print.</summary>
        public static readonly List<string> Labels = new List<string>();
        public static void Label(Rect position, string text) { Labels.Add(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Labels.Add(text); }
    }

    public enum EventType { Repaint }

    public class Event
    {
        public EventType type;
        public static Event current = new Event();
    }

    public enum KeyCode { Home, End, PageUp, PageDown, F1 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
        public Vector2 position;
        public Vector2 deltaPosition;
        public int tapCount;
    }

    /// <summary>The host sets the fields frame by frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseButtonHeld, mouseButtonUp;
        public static Touch[] touches = new Touch[0];
        public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();

        public static bool GetMouseButton(int button) { return button == 0 && mouseButtonHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseButtonUp; }
        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
    }

    /// <summary>Saved to a file beside the running program, which a later run reads back.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static string FilePath { get { return Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                    s_Values = !File.Exists(FilePath) ? new Dictionary<string, string>()
                        : File.ReadAllLines(FilePath).Select(l => l.Split('\t'))
                              .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]));
                return s_Values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key) { return Values.GetValueOrDefault(key, string.Empty); }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }

        /// <summary>Forgets what is in memory, as a new run of the program would.</summary>
        internal static void Forget() { s_Values = null; }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Keys with flat tangents: between two keys the value eases in and out.</summary>
    public class AnimationCurve
    {
        readonly List<Keyframe> m_Keys = new List<Keyframe>();

        public Keyframe[] keys { get { return m_Keys.ToArray(); } }

        public int AddKey(Keyframe key)
        {
            if (m_Keys.Any(k => k.time == key.time))
                return -1;
            int index = m_Keys.FindIndex(k => k.time > key.time);
            if (index < 0)
                index = m_Keys.Count;
            m_Keys.Insert(index, key);
            return index;
        }

        public void RemoveKey(int index) { m_Keys.RemoveAt(index); }

        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0)
                return 0f;
            if (time <= m_Keys[0].time)
                return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Count; i++)
            {
                if (time <= m_Keys[i].time)
                {
                    Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                    float u = (time - a.time) / (b.time - a.time);
                    return a.value + (b.value - a.value) * u * u * (3f - 2f * u);
                }
            }
            return m_Keys[m_Keys.Count - 1].value;
        }
    }

    /// <summary>
    /// The engine's player loop, driven by the host: every live behaviour, in creation order, gets Awake and Start
    /// once before its first Update (all Awakes first), then each frame FixedUpdate, Update, LateUpdate and OnGUI (a Repaint event).
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Component> s_Components = new List<Component>();
        static readonly HashSet<Component> s_Started = new HashSet<Component>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<Component> live = Live();
            List<Component> starting = live.Where(c => s_Started.Add(c)).ToList();
            foreach (string step in new[] { "Awake", "Start" })
                foreach (Component c in starting)
                    Call(c, step);
            foreach (string step in new[] { "FixedUpdate", "Update", "LateUpdate" })
                foreach (Component c in live.Where(IsLive))
                    Call(c, step);
            GUI.Labels.Clear();
            Event.current = new Event { type = EventType.Repaint };
            foreach (Component c in live.Where(IsLive))
                Call(c, "OnGUI");
        }

        public static void Quit()
        {
            foreach (Component c in Live())
                Call(c, "OnApplicationQuit");
        }

        /// <summary>Empties the scene and starts game time again, as a new run of the program would.</summary>
        public static void Reset()
        {
            s_Objects.Clear();
            s_Components.Clear();
            s_Started.Clear();
            Time.time = 0f;
            GUI.Labels.Clear();
            Input.keysHeld.Clear();
            Input.mouseButtonHeld = Input.mouseButtonUp = false;
            Input.touches = new Touch[0];
            PlayerPrefs.Forget();
        }

        /// <summary>A destroyed component leaves the loop.</summary>
        internal static void Forget(Component c)
        {
            s_Components.Remove(c);
            s_Started.Remove(c);
        }

        static bool IsLive(Component c)
        {
            return !c.m_Destroyed && (!(c is Behaviour b) || b.enabled) && c.gameObject.activeInHierarchy;
        }

        static List<Component> Live() { return s_Components.Where(c => c is MonoBehaviour && IsLive(c)).ToList(); }

        /// <summary>Calls the named message method, public or private, if the component's type has it.</summary>
        internal static void Call(Component c, string method)
        {
            Type t = c.GetType();
            if (!s_Methods.TryGetValue((t, method), out MethodInfo m))
                s_Methods[(t, method)] = m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            m?.Invoke(c, null);
        }
    }
}
