// Stand-in for Unity's rendering, audio, effects and physics components: they hold their values and draw nothing.
using System;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public partial class Shader : Object
    {
        public bool isSupported => true;
    }

    public partial class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { CopyPropertiesFromMaterial(source); name = source?.name; }
        public Material() { }
        readonly System.Collections.Generic.Dictionary<string, float> floats = new();
        public void SetFloat(string name, float value) => floats[name] = value;
        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) throw new ArgumentNullException(nameof(mat));
            color = mat.color; shader = mat.shader;
            foreach (var kv in mat.floats) floats[kv.Key] = kv.Value;
        }
    }

    public partial class Texture : Object { }
    public partial class RenderTexture : Texture { }
    public partial class Sprite : Object { }

    public static class Graphics
    {
        /// <summary>
        /// Blit does nothing in this stub; Unity copies the source into the destination, through
        /// the material's shader when one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    /// <summary>
    /// Button always returns false in this stub; Unity returns true on the frame the button is
    /// clicked.
    /// </summary>
    public static class GUI { public static bool Button(Rect position, string text) => false; }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
    }

    public partial class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public Color backgroundColor;
        public static Camera main => Engine.FindAll(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = transform.InverseTransformDirection(position - transform.position);
            float z = local.z == 0 ? 1e-4f : local.z;
            float f = Screen.height * 0.5f / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(Screen.width * 0.5f + local.x / z * f, Screen.height * 0.5f + local.y / z * f, local.z);
        }
    }

    public partial class Renderer : Component
    {
        public bool enabled = true;
        public Material m_Material;
        public Material[] m_Materials;
        bool ownsMaterial;
        // Like Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!ownsMaterial) { m_Material = m_Material == null ? new Material() : new Material(m_Material); ownsMaterial = true; }
                return m_Material;
            }
            set { m_Material = value; ownsMaterial = true; }
        }
        public Material sharedMaterial { get => m_Material; }
        public Material[] materials
        {
            // The first read builds a two-entry array, this renderer's own copy of material and a
            // blank material, whatever the renderer was given; Unity copies each shared material
            // the renderer holds.
            get => m_Materials ??= new[] { material, new Material() };
            set => m_Materials = value;
        }
    }
    public partial class MeshRenderer : Renderer { }
    public partial class SkinnedMeshRenderer : Renderer { }
    public partial class SpriteRenderer : Renderer { public Color color = Color.white; }
    public partial class ParticleSystemRenderer : Renderer { public float lengthScale; }

    public partial class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public float startSpeed, emissionRate;
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }

    public partial class Animator : Behaviour
    {
        public float speed = 1f;
        public string state;
        public void Play(string stateName) => state = stateName;
        public void Rebind() => state = null;
    }

    public partial class AudioSource : Behaviour
    {
        public int playCount;
        public void Play() { playCount++; Debug.Log("sound " + name); }
    }

    public partial class Canvas : Behaviour { public int sortingOrder; public float scaleFactor = 1f; }
    public partial class CanvasRenderer : Component { public float alpha = 1f; public void SetAlpha(float alpha) => this.alpha = alpha; }

    public partial class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center;
    }
    public partial class SphereCollider : Collider { public float radius = 0.5f; }
    public partial class BoxCollider : Collider { public Vector3 size = Vector3.one; }
    public partial class Rigidbody : Component { }
}
