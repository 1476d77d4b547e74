// Stand-in for Unity's rendering types: plain holders (no renderer is written), and Camera's orthographic screen maths.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Texture2D texture { get; set; }
        public float pixelsPerUnit { get; set; } = 100f;
        /// <summary>
        /// Unity moves a sprite's bounds with its pivot, but here they are always centred at the
        /// origin: a 200×100 rect at 100 pixels per unit gives a 2×1×0 box.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        internal static readonly HashSet<string> keywords = new HashSet<string>();
        internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

        /// <summary>
        /// Unity returns null for a shader name it doesn't know, but this stub always returns a new
        /// Shader that carries the name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }

        public static void EnableKeyword(string keyword) => keywords.Add(keyword);
        public static void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public static bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
        public static void SetGlobalFloat(string name, float value) => globals[name] = value;
        /// <summary>
        /// A value set by id is kept under "#" plus the id, apart from one set by name. So a name
        /// and its PropertyToID id reach two different entries here, whereas in Unity they are one
        /// property.
        /// </summary>
        public static void SetGlobalFloat(int nameID, float value) => globals["#" + nameID] = value;
        public static void SetGlobalColor(string name, Color value) => globals[name] = value;
        public static void SetGlobalColor(int nameID, Color value) => globals["#" + nameID] = value;
        public static void SetGlobalVector(string name, Vector4 value) => globals[name] = value;
        public static void SetGlobalVector(int nameID, Vector4 value) => globals["#" + nameID] = value;
        public static void SetGlobalTexture(string name, Texture value) => globals[name] = value;
        public static void SetGlobalTexture(int nameID, Texture value) => globals["#" + nameID] = value;
    }

    // Property values kept by name (or by id as "#id").
    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// Ids get the same "#" keys as the Shader globals, so a value set by name can't be read
        /// back by its id.
        /// </summary>
        private static string Key(int id) => "#" + id;

        public void Clear() => values.Clear();
        public bool isEmpty => values.Count == 0;
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetFloat(int nameID, float value) => values[Key(nameID)] = value;
        public void SetInt(string name, int value) => values[name] = (float)value;
        public void SetColor(string name, Color value) => values[name] = value;
        public void SetColor(int nameID, Color value) => values[Key(nameID)] = value;
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public void SetVector(int nameID, Vector4 value) => values[Key(nameID)] = value;
        public void SetTexture(string name, Texture value) => values[name] = value;
        public void SetTexture(int nameID, Texture value) => values[Key(nameID)] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public float GetFloat(int nameID) => GetFloat(Key(nameID));
        public Color GetColor(string name) => values.TryGetValue(name, out object v) && v is Color c ? c : default;
        public Color GetColor(int nameID) => GetColor(Key(nameID));
        public Vector4 GetVector(string name) => values.TryGetValue(name, out object v) && v is Vector4 c ? c : default;
        public Vector4 GetVector(int nameID) => GetVector(Key(nameID));

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            values.Clear();
            foreach (KeyValuePair<string, object> pair in other.values) values[pair.Key] = pair.Value;
        }
    }

    public class Material : Object
    {
        private readonly MaterialPropertyBlock properties = new MaterialPropertyBlock();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; properties.CopyFrom(source.properties); }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetFloat(string name, float value) => properties.SetFloat(name, value);
        public void SetFloat(int nameID, float value) => properties.SetFloat(nameID, value);
        public void SetInt(string name, int value) => properties.SetInt(name, value);
        public void SetColor(string name, Color value) => properties.SetColor(name, value);
        public void SetColor(int nameID, Color value) => properties.SetColor(nameID, value);
        public void SetVector(string name, Vector4 value) => properties.SetVector(name, value);
        public void SetVector(int nameID, Vector4 value) => properties.SetVector(nameID, value);
        public void SetTexture(string name, Texture value) => properties.SetTexture(name, value);
        public float GetFloat(string name) => properties.GetFloat(name);
        public float GetFloat(int nameID) => properties.GetFloat(nameID);
        public Color GetColor(string name) => properties.GetColor(name);
        public Vector4 GetVector(string name) => properties.GetVector(name);
    }

    public class Renderer : Component
    {
        private readonly MaterialPropertyBlock block = new MaterialPropertyBlock();
        private Material[] materials = new Material[0];

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Unity counts a renderer visible when some camera draws it. Here it only has to be
        /// enabled and in an active hierarchy, with no camera check.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// Unity gives the world box around the drawn geometry, but this stub gives a zero-size box
        /// at the transform's position.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public Material sharedMaterial
        {
            get => materials.Length > 0 ? materials[0] : null;
            set => materials = new[] { value };
        }

        // Unity gives each renderer its own copy on first access.
        public Material material
        {
            get
            {
                if (materials.Length > 0 && materials[0] != null && !materialInstanced)
                {
                    materials[0] = new Material(materials[0]);
                    materialInstanced = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; materialInstanced = true; }
        }

        private bool materialInstanced;

        public Material[] sharedMaterials { get => materials; set => materials = value ?? new Material[0]; }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => block.CopyFrom(properties);

        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.CopyFrom(block);
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public bool useWorldSpace { get; set; } = true;
        public AnimationCurve widthCurve { get; set; } = new AnimationCurve(new Keyframe(0f, 1f));
        public float widthMultiplier { get; set; } = 1f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];

        public void SetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, this.positions.Length);
            Array.Copy(positions, this.positions, n);
        }

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, this.positions.Length);
            Array.Copy(this.positions, positions, n);
            return n;
        }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    // An orthographic camera over the player's screen (Screen.width × Screen.height).
    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                return Engine.SceneObjects().Where(go => go.activeInHierarchy && go.CompareTag("MainCamera"))
                    .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = Color.black;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.SolidColor;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        /// <summary>
        /// Unity sizes a camera by its targetTexture when one is set. Here the pixel size always
        /// comes from Screen and the viewport rect: 1920 × 0.5 = 960 for a half-width rect.
        /// </summary>
        public int pixelWidth => (int)(Screen.width * rect.width);
        public int pixelHeight => (int)(Screen.height * rect.height);
        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        /// <summary>
        /// Unity projects with fieldOfView when orthographic is false, but this maths is
        /// orthographic whatever the flag says. orthographicSize is half the view's height in world
        /// units.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float height = 2f * orthographicSize, width = height * aspect;
            return new Vector3(local.x / width + 0.5f, local.y / height + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float height = 2f * orthographicSize, width = height * aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * width, (position.y - 0.5f) * height, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3((position.x - rect.x * Screen.width) / pixelWidth, (position.y - rect.y * Screen.height) / pixelHeight, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth + rect.x * Screen.width, position.y * pixelHeight + rect.y * Screen.height, position.z);
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Unity draws source into dest, through the material's shader when one is given; both
        /// overloads here do nothing.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
