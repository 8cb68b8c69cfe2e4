// Stand-in for the game engine (UnityEngine): camera, input, sound, animator, renderers and assets.
// No drawing and no sound output; the start program and the tests set the input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A perspective camera looking along its transform's forward over the whole screen.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        public static Camera main => Engine.FindAll<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public float aspect => (float)Screen.width / Screen.height;
        float TanHalf => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float x = local.x / (local.z * TanHalf * aspect), y = local.y / (local.z * TanHalf);
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float x = (position.x / Screen.width * 2f - 1f) * TanHalf * aspect * position.z;
            float y = (position.y / Screen.height * 2f - 1f) * TanHalf * position.z;
            return transform.position + transform.rotation * new Vector3(x, y, position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
            => new Ray(transform.position, ScreenToWorldPoint(new Vector3(position.x, position.y, 1f)) - transform.position);
    }

    public static class GeometryUtility
    {
        /// <summary>Left, right, bottom, top, near and far planes, their normals pointing inside.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 eye = camera.transform.position, forward = camera.transform.forward;
            Vector3 Corner(float x, float y) => camera.ScreenToWorldPoint(new Vector3(x * Screen.width, y * Screen.height, 1f)) - eye;
            Vector3 bl = Corner(0, 0), br = Corner(1, 0), tl = Corner(0, 1), tr = Corner(1, 1);
            Plane Side(Vector3 a, Vector3 b)
            {
                Vector3 n = Vector3.Cross(a, b);
                return new Plane(Vector3.Dot(n, forward) < 0f ? -n : n, eye);
            }
            return new[]
            {
                Side(bl, tl), Side(br, tr), Side(bl, br), Side(tl, tr),
                new Plane(forward, eye + forward * camera.nearClipPlane),
                new Plane(-forward, eye + forward * camera.farClipPlane),
            };
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal, e = bounds.extents;
                Vector3 farthest = bounds.center + new Vector3(n.x >= 0 ? e.x : -e.x, n.y >= 0 ? e.y : -e.y, n.z >= 0 ? e.z : -e.z);
                if (plane.GetDistanceToPoint(farthest) < 0f) return false;
            }
            return true;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        LeftShift = 304,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    /// <summary>Keys and mouse as the start program or a test sets them before a frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> before = new HashSet<KeyCode>();
        public static Vector3 mousePosition;
        public static Vector2 mouseScrollDelta;

        /// <summary>Holds a key (or mouse button) down from the next frame on, or lets it go.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) held.Add(key);
            else held.Remove(key);
        }

        internal static void Reset()
        {
            held.Clear();
            before.Clear();
            mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            mouseScrollDelta = Vector2.zero;
        }
        internal static void EndFrame()
        {
            before = new HashSet<KeyCode>(held);
            mouseScrollDelta = Vector2.zero;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && before.Contains(key);
        public static bool anyKeyDown => held.Any(k => !before.Contains(k));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static float GetAxisRaw(string axisName)
        {
            float Pair(KeyCode plus, KeyCode plusAlt, KeyCode minus, KeyCode minusAlt)
                => (GetKey(plus) || GetKey(plusAlt) ? 1f : 0f) - (GetKey(minus) || GetKey(minusAlt) ? 1f : 0f);
            switch (axisName)
            {
                case "Horizontal": return Pair(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return Pair(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);
                default: throw new ArgumentException($"Input Axis {axisName} is not setup.");
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    /// <summary>Busy from Play until its clip's length has passed in real time (always while looping).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        [NonSerialized] bool playing;
        [NonSerialized] double startedAt;

        public bool isPlaying => playing && clip != null && (loop || Time.realTime - startedAt < clip.length);
        public void Play()
        {
            playing = true;
            startedAt = Time.realTime;
        }
        public void Stop() => playing = false;
    }

    /// <summary>Keeps the parameters that the scripts give it.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>
        /// Any parameter name is stored here, including one no controller defines, and a trigger
        /// stays true until overwritten. Unity warns about a parameter the controller lacks and
        /// resets a trigger once a transition uses it.
        /// </summary>
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) ? (float)v : 0f;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
    }

    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material(string name) { this.name = name; }
        public Material(Material source) : this(source.name)
        {
            foreach (var pair in source.floats) floats[pair.Key] = pair.Value;
        }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] Material own;
        /// <summary>A material of this renderer's own, copied from the shared one on first use.</summary>
        public Material material => own ??= new Material(sharedMaterial ?? new Material("Default"));
    }

    public class MeshRenderer : Renderer { }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }
}
