// Stand-in for UnityEngine's assets and engine components (attributes, Camera, Canvas, Sprite, Texture2D, Material, renderers, audio, particles, colliders, Physics, Resources, ScriptableObject): state only, nothing drawn or played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    // ---- attributes ----
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public abstract class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;
        public SpaceAttribute() { height = 8f; }
        public SpaceAttribute(float height) { this.height = height; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : PropertyAttribute
    {
        public readonly int minLines;
        public readonly int maxLines;
        public TextAreaAttribute() { minLines = 3; maxLines = 3; }
        public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        {
            m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    // ---- assets ----
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            CallMagic(so, "Awake");
            CallMagic(so, "OnEnable");
            return so;
        }

        static void CallMagic(ScriptableObject so, string name)
        {
            for (Type t = so.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                var mi = t.GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (mi != null) { mi.Invoke(so, null); return; }
            }
        }
    }

    public class TextAsset : Object
    {
        [SerializeField] string m_Text;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; }

        public string text { get { return m_Text; } }
    }

    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".txt", ".csv", ".json", ".bytes" };

        // Resources/<path> next to the program, as text
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            // Unlike Unity, which loads any asset type from the project's Resources folders, this
            // stub returns null for any requested type that a TextAsset cannot be assigned to. For
            // the rest it tries .txt, .csv, .json and .bytes in that order and reads the first
            // file that exists as text.
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (string ext in s_TextExtensions)
            {
                string file = basePath + ext;
                if (File.Exists(file))
                {
                    TextAsset ta = new TextAsset(File.ReadAllText(file));
                    ta.name = Path.GetFileName(path);
                    return ta;
                }
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            // Unlike Unity, which unloads assets no longer referenced, this stub only forces a
            // garbage collection.
            GC.Collect();
            op.SetDoneNextFrame();
            return op;
        }
    }

    public class Texture : Object
    {
        [SerializeField] protected int m_Width;
        [SerializeField] protected int m_Height;

        public virtual int width { get { return m_Width; } }
        public virtual int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
    }

    public sealed class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;

        internal Sprite() { }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }

        /// <summary>
        /// The pivot argument is ignored in this stub, unlike Unity, which keeps it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect };
        }
    }

    public sealed class Shader : Object
    {
        internal Shader() { }

        /// <summary>
        /// This stub always returns a new shader carrying the given name, unlike Unity, which
        /// returns null for a name it has no shader for.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        [SerializeField] Shader m_Shader;
        [SerializeField] Texture m_MainTexture;
        Dictionary<string, int> m_Ints = new Dictionary<string, int>();

        public Material(Shader shader) { m_Shader = shader; name = shader != null ? shader.name : ""; }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_MainTexture = source.m_MainTexture;
            m_Ints = new Dictionary<string, int>(source.m_Ints);
            name = source.name;
        }

        public Shader shader { get { return m_Shader; } }
        public Texture mainTexture { get { return m_MainTexture; } set { m_MainTexture = value; } }

        public void SetInt(string name, int value) { m_Ints[name] = value; }
        public int GetInt(string name) { return m_Ints.TryGetValue(name, out int v) ? v : 0; }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
    }

    // ---- engine components ----
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] int m_SortingLayerID;
        [SerializeField] int m_SortingOrder;
        [SerializeField] Material m_Material;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

        // like Unity: the first read gives the renderer its own copy of the shared material
        public Material material
        {
            get
            {
                if (m_Material != null && !m_OwnMaterial)
                {
                    m_Material = new Material(m_Material);
                    m_OwnMaterial = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_OwnMaterial = true; }
        }
        bool m_OwnMaterial;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX;
        [SerializeField] bool m_FlipY;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
        public bool flipY { get { return m_FlipY; } set { m_FlipY = value; } }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        bool m_Playing;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        /// <summary>
        /// Nothing is played, so once Play has set the flag, isPlaying stays true until Stop is
        /// called or the component stops being active and enabled. In Unity it turns false when a
        /// non-looping clip ends.
        /// </summary>
        public bool isPlaying { get { return m_Playing && isActiveAndEnabled; } }

        public void Play() { if (isActiveAndEnabled) m_Playing = true; }
        public void Stop() { m_Playing = false; }
    }

    public sealed class ParticleSystem : Component
    {
        bool m_Playing;

        /// <summary>
        /// The flag stays true until Stop is called or the object leaves the active hierarchy. A
        /// Unity system that does not loop stops playing on its own after its duration.
        /// </summary>
        public bool isPlaying { get { return m_Playing && gameObject.activeInHierarchy; } }

        // with its child systems, like Unity
        public void Play()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps.m_Playing = true;
        }

        public void Stop()
        {
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps.m_Playing = false;
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>
        /// A plain Collider here is a zero-size box at its position, so Physics.Raycast meets it
        /// only on a ray through that exact point. Unity tests each collider's actual shape.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        // the box in world space (rotation left out: an axis-aligned box)
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 abs = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
                return new Bounds(transform.TransformPoint(m_Center), Vector3.Scale(m_Size, abs));
            }
        }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point;
        internal float m_Distance;

        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Vector3 point { get { return m_Point; } }
        public float distance { get { return m_Distance; } }
    }

    public static class Physics
    {
        // the nearest enabled collider on an active object whose box the ray meets
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            bool found = false;
            foreach (Collider c in PlayerLoop.FindObjects(typeof(Collider), false).Cast<Collider>())
            {
                if (!c.enabled) continue;
                if (!c.bounds.IntersectRay(ray, out float dist)) continue;
                if (found && dist >= hitInfo.m_Distance) continue;
                found = true;
                hitInfo = new RaycastHit { m_Collider = c, m_Distance = dist, m_Point = ray.GetPoint(dist) };
            }
            return found;
        }
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] int m_SortingLayerID;
        [SerializeField] int m_SortingOrder;
        [SerializeField] Camera m_Camera;

        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
    }

    // an orthographic camera looking along +z; screen pixels map linearly onto its view
    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_NearClipPlane = 0.3f;

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        // the first enabled camera tagged MainCamera, else the first enabled camera
        public static Camera main
        {
            get
            {
                List<Camera> cams = PlayerLoop.FindObjects(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).ToList();
                // When no enabled camera is tagged MainCamera, this stub falls back to any enabled
                // camera, unlike Unity, which returns null.
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfH = m_OrthographicSize, halfW = m_OrthographicSize * aspect;
            Vector3 cam = transform.position;
            return new Vector3(
                cam.x + (position.x / pixelWidth - 0.5f) * 2f * halfW,
                cam.y + (position.y / pixelHeight - 0.5f) * 2f * halfH,
                cam.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float halfH = m_OrthographicSize, halfW = m_OrthographicSize * aspect;
            Vector3 cam = transform.position;
            return new Vector3(
                ((position.x - cam.x) / (2f * halfW) + 0.5f) * pixelWidth,
                ((position.y - cam.y) / (2f * halfH) + 0.5f) * pixelHeight,
                position.z - cam.z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(pos.x, pos.y, m_NearClipPlane));
            // The direction is always world +z and the camera's rotation is ignored, as it is in
            // ScreenToWorldPoint. Unity casts along the camera's own orientation.
            return new Ray(origin, Vector3.forward);
        }
    }

    public static class RectTransformUtility
    {
        // screen point to the rectangle's local x, y (cam null: an overlay canvas, screen pixels are world units)
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam != null
                ? cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z))
                : new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
