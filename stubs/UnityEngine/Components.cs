// Stand-in for Unity's rendering, audio, animation, physics and camera components and assets, written for this
// project: nothing is drawn or played; each component holds the values the scripts set on it.
using System;
using System.Linq;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture = new Texture2D();
        public Rect rect;
    }
    public class Texture : Object
    {
        public int width, height;
    }
    public class Texture2D : Texture { }
    public class RenderTexture : Texture { }
    public class AudioClip : Object
    {
        public float length;
    }
    public class AnimationClip : Object
    {
        public float length;
    }
    public class Mesh : Object { }
    public class Font : Object { }
    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader with the given name, unlike Unity, whose Shader.Find gives
        /// null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }
    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        public Vector2 mainTextureScale = Vector2.one;
        public Shader shader;
        public Material() { }
        /// <summary>
        /// Copies only color, main texture and shader, not the named properties set through
        /// SetColor and the like, while Unity's copy constructor copies every property.
        /// </summary>
        public Material(Material source) { color = source.color; mainTexture = source.mainTexture; shader = source.shader; }
        public Material(Shader shader) { this.shader = shader; }
        public void SetColor(string name, Color value) { properties[name] = value; }
        public Color GetColor(string name) { return properties.TryGetValue(name, out object v) ? (Color)v : Color.white; }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public float GetFloat(string name) { return properties.TryGetValue(name, out object v) ? (float)v : 0f; }
        public void SetTexture(string name, Texture value) { properties[name] = value; }
        public void SetInt(string name, int value) { properties[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { properties[name + "_Offset"] = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial = new Material();
        /// <summary>
        /// Returns the shared material itself, unlike Unity, where reading material hands back a
        /// per-renderer copy.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public int sortingOrder;
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
    public class LineRenderer : Renderer
    {
        public int positionCount;
        readonly Dictionary<int, Vector3> positions = new Dictionary<int, Vector3>();
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions.TryGetValue(index, out Vector3 p) ? p : Vector3.zero; }
        public void SetVertexCount(int count) { positionCount = count; }
        /// <summary>
        /// Both widths are ignored here; in Unity this sets the line's start and end width.
        /// </summary>
        public void SetWidth(float start, float end) { }
    }
    public class TrailRenderer : Renderer
    {
        public float startWidth = 1f;
        public float endWidth = 1f;
        public float time = 1f;
    }
    public class ParticleSystemRenderer : Renderer
    {
        public float lengthScale;
    }
    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }
    public class BoxCollider : Collider { }
    public class SphereCollider : Collider { }
    public struct RaycastHit
    {
        public Transform transform;
        public Collider collider;
        public Vector3 point;
    }
    public static class Physics
    {
        // Nothing has a collider shape here: a ray hits the world object (one without a UI Graphic) that the host's
        // pointer is on, unless its layer is masked out.
        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity, ~0); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray, out hit, maxDistance, ~0); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            GameObject on = EventSystems.EventSystem.current?.PointerObject;
            hit = default(RaycastHit);
            if (on == null || on.destroyed || on.components.Any(c => c is UI.Graphic) || (layerMask & (1 << on.layer)) == 0) return false;
            hit.transform = on.transform;
            hit.point = on.transform.position;
            return true;
        }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;
        public bool orthographic;
        public Color backgroundColor = Color.black;
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        // The enabled camera tagged MainCamera, as in Unity.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>()) if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // Only offsets by half the screen size, with no projection through field of view or
            // orthographic size as in Unity.
            return new Vector3(position.x + Screen.width / 2f, position.y + Screen.height / 2f, position.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, position.z);
        }
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(ScreenToWorldPoint(position), Vector3.forward); }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = WorldToScreenPoint(position);
            return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        }
        public Rect rect = new Rect(0, 0, 1, 1);
    }
    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float time;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause, whereas in Unity it turns false once a
        /// non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Play(ulong delay) { Play(); }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }
    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public class RuntimeAnimatorController : Object { }
    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float time;
        public float normalizedTime { get { return time; } }
        public bool IsName(string name) { return Animator.StringToHash(name) == hash; }
    }
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state = "";
        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;
        /// <summary>
        /// Uses string.GetHashCode, so the values differ from Unity's hashes and match only those
        /// made by this stub.
        /// </summary>
        public static int StringToHash(string name) { return name.GetHashCode(); }
        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) ? (int)v : 0; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters.Remove(name); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // layerIndex is ignored and normalizedTime is always 1, so a state read here always
            // looks finished.
            return new AnimatorStateInfo { hash = StringToHash(state), time = 1f };
        }
    }
    public class AnimationState
    {
        public float speed = 1f;
        public float time;
        public float length;
    }
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        public AnimationClip clip;
        public bool isPlaying { get; private set; }
        public AnimationClip GetClip(string name) { return clips.TryGetValue(name, out AnimationClip c) ? c : null; }
        public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; }
        public bool Play() { isPlaying = clip != null; return isPlaying; }
        public bool Play(string animation) { isPlaying = clips.ContainsKey(animation); return isPlaying; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// Every lookup gives a fresh AnimationState with default values, unlike Unity, which gives
        /// the state of the named clip.
        /// </summary>
        public AnimationState this[string name] { get { return new AnimationState(); } }
    }

    public class ParticleSystem : Component
    {
        public struct ShapeModule
        {
            public ParticleSystemShapeType shapeType;
            public float radius;
            public float angle;
            public Vector3 scale;
        }
        public ShapeModule shape;
        public Color startColor = Color.white;
        public float startSpeed = 5f;
        public float startSize = 1f;
        public float startLifetime = 5f;
        /// <summary>
        /// Always 0 in this stub.
        /// </summary>
        public int particleCount { get { return 0; } }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
    }

    public enum ParticleSystemShapeType { Sphere, Hemisphere, Cone, Box, HemisphereShell }
    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }
    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }
    public static class GUI
    {
        public static Color color = Color.white;
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}
