// Stand-in for the Unity engine's objects, components and assets: only the members the game's scripts call
// (plus what the host's loop needs). Nothing is drawn; meshes, materials and textures only hold their data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        public string name { get; set; } = string.Empty;
        internal bool m_Destroyed;

        /// <summary>
        /// Destruction happens at once: OnDestroyed runs before the call returns. Unity's Destroy
        /// waits until the end of the current frame, so in this stub the object already compares
        /// equal to null on the next line.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null || obj.m_Destroyed)
                return;
            obj.m_Destroyed = true;
            obj.OnDestroyed();
        }

        public static void DestroyImmediate(Object obj) { Destroy(obj); }

        /// <summary>As in the engine, a destroyed object compares equal to null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            return ReferenceEquals(a, b) || (a is null || a.m_Destroyed) && (b is null || b.m_Destroyed);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        internal virtual void OnDestroyed() { }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return gameObject.m_Components.FirstOrDefault(c => c.GetType().Name == type); }

        internal override void OnDestroyed()
        {
            gameObject.m_Components.Remove(this);
            PlayerLoop.Call(this, "OnDestroy");
            PlayerLoop.Forget(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        bool m_Active = true;
        public bool isStatic;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            PlayerLoop.s_Objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new() { return (T)Attach(new T()); }

        /// <summary>The old engine call that names an engine component's type.</summary>
        public Component AddComponent(string type)
        {
            Type t = typeof(Component).Assembly.GetTypes().FirstOrDefault(x => x.Name == type && typeof(Component).IsAssignableFrom(x));
            return t == null ? null : Attach((Component)Activator.CreateInstance(t));
        }

        Component Attach(Component c)
        {
            c.gameObject = this;
            m_Components.Add(c);
            PlayerLoop.s_Components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : class { return m_Components.OfType<T>().FirstOrDefault(); }
        public void SetActive(bool value) { m_Active = value; }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get { return m_Active && !m_Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        /// <summary>An active object by name, or by a "/" path from a root object.</summary>
        public static GameObject Find(string name)
        {
            GameObject found;
            if (name.Contains("/"))
            {
                string[] path = name.TrimStart('/').Split('/');
                Transform t = PlayerLoop.s_Objects.Where(o => o.transform.parent == null && o.name == path[0])
                    .Select(o => o.transform).FirstOrDefault();
                for (int i = 1; i < path.Length && t != null; i++)
                    t = t.Find(path[i]);
                found = t == null ? null : t.gameObject;
            }
            else
                found = PlayerLoop.s_Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
            return found != null && found.activeInHierarchy ? found : null;
        }

        internal override void OnDestroyed()
        {
            foreach (Transform child in transform.m_Children.ToList())
                Destroy(child.gameObject);
            foreach (Component c in m_Components.ToList())
                Destroy(c);
            transform.parent = null;
            PlayerLoop.s_Objects.Remove(this);
        }
    }

    public class Transform : Component
    {
        Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>Reparenting keeps the world position.</summary>
        public Transform parent
        {
            get { return m_Parent; }
            set
            {
                Vector3 world = position;
                if (m_Parent != null)
                    m_Parent.m_Children.Remove(this);
                m_Parent = value;
                if (m_Parent != null)
                    m_Parent.m_Children.Add(this);
                position = world;
            }
        }

        public Vector3 position
        {
            // World position is the sum of the local positions up the parent chain. Unlike Unity,
            // the parents' rotation and scale are not applied.
            get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }
        public Transform Find(string name) { return m_Children.FirstOrDefault(c => c.gameObject.name == name); }
    }

    /// <summary>An orthographic camera looking along +z.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>Screen pixels, origin bottom-left, to world space.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * orthographicSize * aspect,
                               c.y + (p.y / Screen.height * 2f - 1f) * orthographicSize, c.z + p.z);
        }
    }

    public static class GeometryUtility
    {
        /// <summary>The six planes of the camera's orthographic box, facing in.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 c = camera.transform.position;
            float h = camera.orthographicSize, w = h * camera.aspect;
            return new[]
            {
                new Plane(new Vector3(1, 0, 0), -(c.x - w)), new Plane(new Vector3(-1, 0, 0), c.x + w),
                new Plane(new Vector3(0, 1, 0), -(c.y - h)), new Plane(new Vector3(0, -1, 0), c.y + h),
                new Plane(new Vector3(0, 0, 1), -(c.z + camera.nearClipPlane)), new Plane(new Vector3(0, 0, -1), c.z + camera.farClipPlane),
            };
        }

        /// <summary>False only when the box lies wholly outside one of the planes.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 min = bounds.min, max = bounds.max;
            foreach (Plane p in planes)
            {
                Vector3 n = p.normal;
                Vector3 far = new Vector3(n.x >= 0 ? max.x : min.x, n.y >= 0 ? max.y : min.y, n.z >= 0 ? max.z : min.z);
                if (n.x * far.x + n.y * far.y + n.z * far.z + p.distance < 0)
                    return false;
            }
            return true;
        }
    }

    public class Renderer : Component
    {
        public bool castShadows = true;
        public bool receiveShadows = true;
        public Material sharedMaterial;

        /// <summary>The world box of the object's mesh.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null)
                    return new Bounds(transform.position, Vector3.zero);
                Bounds local = filter.sharedMesh.bounds;
                // Only the object's own localScale and position are applied. Unity's bounds use
                // the full world transform, including rotation and the parents' scale.
                Vector3 s = transform.localScale;
                return new Bounds(transform.position + new Vector3(local.center.x * s.x, local.center.y * s.y, local.center.z * s.z),
                                  new Vector3(local.size.x * s.x, local.size.y * s.y, local.size.z * s.z));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
        public Bounds bounds;

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            colors = new Color[0];
            triangles = new int[0];
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>
        /// The body is empty, so no normals are computed, unlike Unity.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class Collider : Component { }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public class Shader : Object
    {
        /// <summary>
        /// This always gives a new shader with that name. Unity's Shader.Find gives null for a name
        /// it doesn't know.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Color> m_Colours = new Dictionary<string, Color>();
        /// <summary>
        /// The shader argument is dropped. A Unity material keeps the shader it was made with.
        /// </summary>
        public Material(Shader shader) { }
        public void SetTexture(string property, Texture texture) { m_Textures[property] = texture; }
        public void SetColor(string property, Color colour) { m_Colours[property] = colour; }
        public Texture mainTexture { get { return m_Textures.GetValueOrDefault("_MainTex"); } set { m_Textures["_MainTex"] = value; } }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture { }

    public class TextAsset : Object
    {
        public byte[] bytes = new byte[0];
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool loop;
        public AudioClip clip;
        bool m_Playing;
        float m_StartedAt;

        /// <summary>
        /// No sound is produced. Play only records the start in game time for isPlaying.
        /// </summary>
        public void Play() { m_Playing = true; m_StartedAt = Time.time; }
        public void Stop() { m_Playing = false; }
        /// <summary>True from Play until the clip's length has passed in game time, always while looping.</summary>
        public bool isPlaying { get { return m_Playing && clip != null && (loop || Time.time - m_StartedAt < clip.length); } }
    }

    /// <summary>Alive until its duration has passed in game time from its creation.</summary>
    public class ParticleSystem : Component
    {
        public float duration;
        readonly float m_CreatedAt = Time.time;
        public bool IsAlive() { return Time.time - m_CreatedAt < duration; }
    }

    /// <summary>Assets from the Resources folder beside the running program.</summary>
    public static class Resources
    {
        static readonly string[] s_Extensions = { ".png", ".xml", ".txt", ".bytes", ".wav" };

        public static Object Load(string path)
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (string ext in s_Extensions)
            {
                string file = Path.Combine(root, path + ext);
                if (File.Exists(file))
                    return Read(file, ext);
            }
            return null;
        }

        public static Object Load(string path, Type type)
        {
            Object asset = Load(path);
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>
        /// This does nothing here, whereas Unity frees the assets that are no longer referenced.
        /// </summary>
        public static void UnloadUnusedAssets() { }

        static Object Read(string file, string ext)
        {
            byte[] data = File.ReadAllBytes(file);
            string name = Path.GetFileNameWithoutExtension(file);
            // Only the size is kept, read from the big-endian width and height in the PNG header
            // chunk. Unlike a Unity texture, the pixels are never loaded.
            if (ext == ".png")
                return new Texture2D { name = name, width = BigEndian(data, 16), height = BigEndian(data, 20) };
            if (ext == ".wav")
                return new AudioClip { name = name, length = WavLength(data) };
            return new TextAsset { name = name, bytes = data };
        }

        static int BigEndian(byte[] d, int at) { return d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3]; }

        /// <summary>Seconds of sound in a PCM WAV file, from its fmt and data chunks.</summary>
        static float WavLength(byte[] d)
        {
            int bytesPerSecond = 0, dataSize = 0;
            for (int at = 12; at + 8 <= d.Length; at += 8 + BitConverter.ToInt32(d, at + 4))
            {
                string id = System.Text.Encoding.ASCII.GetString(d, at, 4);
                if (id == "fmt ")
                    bytesPerSecond = BitConverter.ToInt32(d, at + 16);
                else if (id == "data")
                    dataSize = BitConverter.ToInt32(d, at + 4);
            }
            return bytesPerSecond == 0 ? 0f : (float)dataSize / bytesPerSecond;
        }
    }
}
