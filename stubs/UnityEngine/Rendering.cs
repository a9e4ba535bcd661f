// Stand-in for the Unity engine's cameras, renderers, materials, textures and animation. Nothing
// is drawn: materials keep their textures and colours, cameras project points, and an Animator
// plays the states host/ gives it, firing their events by SendMessage as a clip would.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 1f;
        public float nearClipPlane = 0.3f;
        public int cullingMask = -1;


        float Focal => Screen.height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = transform.InverseTransformPoint(p);
            if (orthographic) return new Vector3(Screen.width * 0.5f + local.x * Screen.height * 0.5f / orthographicSize, Screen.height * 0.5f + local.y * Screen.height * 0.5f / orthographicSize, local.z);
            float z = Mathf.Max(local.z, 1E-4f);
            return new Vector3(Screen.width * 0.5f + local.x / z * Focal, Screen.height * 0.5f + local.y / z * Focal, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            if (orthographic)
                return transform.TransformPoint(new Vector3((s.x - Screen.width * 0.5f) * orthographicSize / (Screen.height * 0.5f), (s.y - Screen.height * 0.5f) * orthographicSize / (Screen.height * 0.5f), s.z));
            return transform.TransformPoint(new Vector3((s.x - Screen.width * 0.5f) * s.z / Focal, (s.y - Screen.height * 0.5f) * s.z / Focal, s.z));
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 far = ScreenToWorldPoint(new Vector3(s.x, s.y, 10f));
            return new Ray(transform.position, far - transform.position);
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGBAHalf = 17 }

    public class Texture2D : Texture
    {
        public byte[] data;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        /// <summary>
        /// LoadImage keeps the bytes undecoded and leaves width and height as they were, unlike
        /// Unity, which decodes the image and resizes the texture to it.
        /// </summary>
        public bool LoadImage(byte[] bytes) { data = bytes; return bytes != null && bytes.Length > 0; }
        /// <summary>
        /// ReadPixels does nothing here, unlike Unity, which copies screen pixels into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>
        /// EncodeToPNG returns the bytes LoadImage was given, or none, unlike Unity, which encodes
        /// the texture's pixels.
        /// </summary>
        public byte[] EncodeToPNG() => data ?? new byte[0];
    }


    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in source.offsets) offsets[kv.Key] = kv.Value;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
        }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string prop, Color c) => colors[prop] = c;
        public Color GetColor(string prop) => colors.TryGetValue(prop, out Color c) ? c : Color.white;
        public void SetTexture(string prop, Texture t) => textures[prop] = t;
        public Texture GetTexture(string prop) => textures.TryGetValue(prop, out Texture t) ? t : null;
        public void SetTextureOffset(string prop, Vector2 o) => offsets[prop] = o;
        public Vector2 GetTextureOffset(string prop) => offsets.TryGetValue(prop, out Vector2 o) ? o : Vector2.zero;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public Material[] sharedMaterials;
        Material instance;
        Material[] instances;
        /// <summary>As in Unity, the first read makes this renderer's own copy.</summary>
        public Material material
        {
            get
            {
                // sharedMaterial still holds the original after this copy, whereas in Unity it
                // then returns the copy.
                if (instance == null) instance = new Material(sharedMaterial ?? new Material());
                return instance;
            }
            set { instance = value; }
        }
        public Material[] materials
        {
            get
            {
                if (instances == null)
                {
                    Material[] shared = sharedMaterials ?? new[] { sharedMaterial ?? new Material() };
                    instances = Array.ConvertAll(shared, m => new Material(m ?? new Material()));
                }
                return instances;
            }
            set { instances = value; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class AnimationState
    {
        public float speed = 1f;
        public float time;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationState this[string name]
        {
            get
            {
                // An unknown name makes a new state here, unlike Unity, which gives null.
                if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState();
                return s;
            }
        }
    }

    /// <summary>A state that host/ gives an Animator: its length, what follows it, and its events.</summary>
    public class AnimatorStateInfo
    {
        public string name;
        public float length = 1f;
        public string next;
        public readonly List<(float time, string function, string parameter)> events = new List<(float, string, string)>();
    }

    public class Animator : Behaviour
    {
        public Dictionary<string, AnimatorStateInfo> states = new Dictionary<string, AnimatorStateInfo>();
        public Dictionary<string, string> triggers = new Dictionary<string, string>();
        public string defaultState;
        public float speed = 1f;
        string current;
        float stateTime;
        bool entered;


        /// <summary>host/: adds a state; events are (time, function, parameter).</summary>
        public AnimatorStateInfo AddState(string name, float length, string next = null, params (float, string, string)[] events)
        {
            AnimatorStateInfo s = new AnimatorStateInfo { name = name, length = length, next = next };
            s.events.AddRange(events);
            states[name] = s;
            if (defaultState == null) defaultState = name;
            return s;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            current = stateName;
            entered = false;
            stateTime = states.TryGetValue(stateName, out AnimatorStateInfo s) && normalizedTime > 0 ? normalizedTime * s.length : 0f;
        }
        /// <summary>
        /// A trigger jumps straight to its mapped state and an unmapped one does nothing, unlike
        /// Unity, where it sets a parameter that transitions consume.
        /// </summary>
        public void SetTrigger(string name) { if (triggers.TryGetValue(name, out string state)) Play(state); }
        public void Rebind() { current = defaultState; stateTime = 0; entered = false; speed = 1f; }

        internal void Advance(float dt)
        {
            if (current == null) { if (defaultState == null) return; Play(defaultState); }
            if (!states.TryGetValue(current, out AnimatorStateInfo s)) return;
            float before = stateTime;
            bool first = !entered;
            entered = true;
            stateTime += dt * speed;
            foreach (var e in s.events)
                if ((first ? e.time >= before : e.time > before) && e.time <= stateTime)
                {
                    gameObject.SendMessage(e.function, e.parameter, SendMessageOptions.DontRequireReceiver);
                    if (current != s.name) return;
                }
            if (stateTime >= s.length && s.next != null) Play(s.next);
        }
    }

}
