// Stand-in for Unity's rendering-side types: Camera (orthographic screen/world math), renderers, Sprite, Texture, Material, Shader, Mesh, Animator, audio, Gizmos: plain data holders, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float d) => origin + direction * d;
    }

    public class Camera : Behaviour
    {
        internal static readonly List<Camera> s_Cameras = new List<Camera>();
        public Camera() { s_Cameras.Add(this); }
        public static Camera main => s_Cameras.FirstOrDefault(c => Alive(c) && c.isActiveAndEnabled && c.CompareTag("MainCamera"));
        public static Camera[] allCameras => s_Cameras.Where(c => Alive(c) && c.isActiveAndEnabled).ToArray();
        public bool orthographic = true;
        public float orthographicSize = 5f, fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        // orthographic: the view is 2*orthographicSize world units high, centred on the camera
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Orthographic math is used even when orthographic is false, unlike Unity, which
            // projects through fieldOfView for a perspective camera.
            var pr = pixelRect; float unit = orthographicSize / (pr.height / 2f);
            var local = new Vector3((p.x - pr.x - pr.width / 2f) * unit, (p.y - pr.y - pr.height / 2f) * unit, p.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var pr = pixelRect; float unit = orthographicSize / (pr.height / 2f);
            var local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            return new Vector3(local.x / unit + pr.x + pr.width / 2f, local.y / unit + pr.y + pr.height / 2f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(pixelRect.x + v.x * pixelWidth, pixelRect.y + v.y * pixelHeight, v.z));
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material, sharedMaterial;
        public Material[] materials = new Material[0], sharedMaterials = new Material[0];
        public int sortingOrder, sortingLayerID;
        public string sortingLayerName = "Default";
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public bool receiveShadows = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        /// <summary>
        /// This stub gives a box of zero size at the transform's position, unlike Unity, which
        /// gives the world-space box around the rendered geometry.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        public Vector2 size = Vector2.one;
        public SpriteMaskInteraction maskInteraction;
    }
    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        public float startWidth = 1f, endWidth = 1f, widthMultiplier = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public bool useWorldSpace = true, loop;
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }
        public void SetPosition(int index, Vector3 p) => m_Positions[index] = p;
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetPositions(Vector3[] p) { positionCount = p.Length; Array.Copy(p, m_Positions, p.Length); }
    }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; public Transform[] bones = new Transform[0]; public Transform rootBone; }
    public class MeshFilter : Component { public Mesh mesh, sharedMesh; }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public Bounds bounds;
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default; return; }
            Vector3 mn = vertices[0], mx = vertices[0];
            foreach (var v in vertices) { mn = Vector3.Min(mn, v); mx = Vector3.Max(mx, v); }
            bounds = new Bounds((mn + mx) * 0.5f, mx - mn);
        }
        /// <summary>
        /// Normals here are only reset to zero vectors, unlike Unity, which computes them from the
        /// triangles and vertices.
        /// </summary>
        public void RecalculateNormals() { normals = new Vector3[vertices.Length]; }
        /// <summary>
        /// Clear empties only vertices and triangles in this stub; Unity's Clear also drops
        /// normals, uv and colors.
        /// </summary>
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// A new shader comes back for any name in this stub, unlike Unity, which returns null for
        /// a shader it can't find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        /// <summary>
        /// IDs here are string hash codes, so two different names can share an ID, which Unity's
        /// property IDs never do.
        /// </summary>
        public static int PropertyToID(string name) => name.GetHashCode();
    }
    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public Shader shader;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; m_Props = new Dictionary<string, object>(source.m_Props); }
        public Material() { }
        public void SetFloat(string n, float v) => m_Props[n] = v;
        public float GetFloat(string n) => m_Props.TryGetValue(n, out var v) ? (float)v : 0f;
        public void SetInt(string n, int v) => m_Props[n] = (float)v;
        public int GetInt(string n) => (int)GetFloat(n);
        public void SetColor(string n, Color v) => m_Props[n] = v;
        public Color GetColor(string n) => m_Props.TryGetValue(n, out var v) ? (Color)v : Color.white;
        public void SetTexture(string n, Texture v) => m_Props[n] = v;
        public bool HasProperty(string n) => m_Props.ContainsKey(n);
        public void EnableKeyword(string k) { }
        public void DisableKeyword(string k) { }
    }
    public class Texture : Object
    {
        public virtual int width { get; set; } = 64;
        public virtual int height { get; set; } = 64;
    }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect = new Rect(0, 0, 64, 64), textureRect = new Rect(0, 0, 64, 64);
        public Vector2 pivot = new Vector2(32, 32);
        public float pixelsPerUnit = 100f;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, textureRect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }
    public class Font : Object { }
    public static class GUIUtility { public static string systemCopyBuffer { get; set; } = ""; }
    public class TextEditor { public string text = ""; public void OnFocus() { } public void Copy() => GUIUtility.systemCopyBuffer = text; public void Paste() => text = GUIUtility.systemCopyBuffer; }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public float normalizedTime, length, speed;
        public bool loop;
        public bool IsName(string name) => m_Name == name;
        public int shortNameHash => m_Name?.GetHashCode() ?? 0;
        public int fullPathHash => shortNameHash;
    }
    // a state plays for its clip's length (one second when the controller has no such clip), scaled by speed
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        string m_State; float m_Start;
        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController = new RuntimeAnimatorController();
        public bool isInitialized => isActiveAndEnabled;
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { m_State = stateName; m_Start = Time.time - normalizedTime * Length(stateName) / (speed == 0 ? 1 : speed); }
        public void Rebind() { m_State = null; m_Start = Time.time; }
        public void Update(float deltaTime) { m_Start -= deltaTime; }
        float Length(string state) => runtimeAnimatorController?.animationClips.FirstOrDefault(c => c != null && c.name == state)?.length ?? 1f;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float len = Length(m_State);
            return new AnimatorStateInfo { m_Name = m_State, length = len, speed = speed, normalizedTime = len <= 0 ? 1f : (Time.time - m_Start) * speed / len };
        }
        /// <summary>
        /// A trigger stays set until ResetTrigger in this stub, unlike Unity, where a transition
        /// that fires on it also clears it.
        /// </summary>
        public void SetTrigger(string n) => m_Params[n] = true;
        public void ResetTrigger(string n) => m_Params.Remove(n);
        public void SetBool(string n, bool v) => m_Params[n] = v;
        public bool GetBool(string n) => m_Params.TryGetValue(n, out var v) && (bool)v;
        public void SetInteger(string n, int v) => m_Params[n] = v;
        public int GetInteger(string n) => m_Params.TryGetValue(n, out var v) ? (int)v : 0;
        public void SetFloat(string n, float v) => m_Params[n] = v;
        public float GetFloat(string n) => m_Params.TryGetValue(n, out var v) ? (float)v : 0f;
    }
    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips = new AnimationClip[0]; }
    public class AnimationEvent { public string functionName, stringParameter; public int intParameter; public float floatParameter, time; }
    public class AnimationClip : Object { public float length = 1f; public AnimationEvent[] events = new AnimationEvent[0]; }
    public class AudioClip : Object { public float length; }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute, playOnAwake = true;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause in this stub, unlike Unity, where it turns
        /// false once a clip that doesn't loop reaches its end.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
