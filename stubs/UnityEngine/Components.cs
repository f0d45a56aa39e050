// Part of the UnityEngine stand-in (a plain headless stand-in for the engine, written from the game's callers): engine components and assets; they hold state only, and audio sources print what they play.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>World axis-aligned bounds.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>The box of the 8 transformed corners.</summary>
        public override Bounds bounds
        {
            get
            {
                // TransformPoint is affine: corner = c + sum of the signed half axes.
                Transform t = transform;
                Vector3 c = t.TransformPoint(center), h = size * 0.5f;
                Vector3 ax = t.TransformPoint(center + new Vector3(h.x, 0, 0)) - c;
                Vector3 ay = t.TransformPoint(center + new Vector3(0, h.y, 0)) - c;
                Vector3 az = t.TransformPoint(center + new Vector3(0, 0, h.z)) - c;
                var extents = new Vector3(
                    Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                    Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(c, extents * 2);
            }
        }
    }

    /// <summary>
    /// Nothing is simulated, so the body stays where it is whatever isKinematic says. In Unity a
    /// non-kinematic body moves under gravity and collisions.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
    }

    /// <summary>A plain perspective or orthographic camera over Screen.width/height.</summary>
    public class Camera : Behaviour
    {
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float fieldOfView { get; set; } = 60;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;

        private float PixelWidth { get { return rect.width * Screen.width; } }
        private float PixelHeight { get { return rect.height * Screen.height; } }

        public float aspect { get { return PixelHeight > 0 ? PixelWidth / PixelHeight : 1; } }

        /// <summary>The first live, enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in Engine.components)
                    if (c is Camera cam && cam.enabled && cam.gameObject.tag == "MainCamera" && cam.gameObject.activeInHierarchy) return cam;
                return null;
            }
        }

        // Half the view's height and width at depth 1 (perspective) or in total (orthographic).
        private float HalfHeight { get { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        /// <summary>x, y in 0..1 over the camera's rect; z the depth along the camera's forward.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight * (orthographic ? 1 : v.z);
            float w = h * aspect;
            return new Vector3((v.x / w + 1) * 0.5f, (v.y / h + 1) * 0.5f, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight * (orthographic ? 1 : position.z);
            float w = h * aspect;
            var v = new Vector3((position.x * 2 - 1) * w, (position.y * 2 - 1) * h, position.z);
            return transform.position + transform.rotation * v;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(rect.x * Screen.width + v.x * PixelWidth, rect.y * Screen.height + v.y * PixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewport(position, position.z));
        }

        /// <summary>From the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(ScreenToViewport(position, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }

        private Vector3 ScreenToViewport(Vector3 p, float z)
        {
            return new Vector3((p.x - rect.x * Screen.width) / PixelWidth, (p.y - rect.y * Screen.height) / PixelHeight, z);
        }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized] private bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public int priority { get; set; } = 128;
        public int timeSamples { get; set; }
        public bool isPlaying { get { return playing; } }

        /// <summary>
        /// Play only sets a flag. isPlaying stays true until Stop, even for a clip that does not
        /// loop, and timeSamples never advances. In Unity a non-looping source stops by itself at
        /// the clip's end, and its playback position moves as it plays.
        /// </summary>
        public void Play() { playing = true; Debug.Log("Audio: Play " + Name(clip)); }
        public void Stop() { playing = false; Debug.Log("Audio: Stop " + Name(clip)); }

        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log(string.Format(CultureInfo.InvariantCulture, "Audio: PlayOneShot {0} volume={1:0.##} pitch={2:0.##} listener={3:0.##}",
                Name(clip), volume, pitch, AudioListener.volume));
        }

        private static string Name(AudioClip clip) { return clip == null ? "(no clip)" : clip.name; }
    }

    /// <summary>Remembers its parameters and the last state played.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] private Dictionary<int, float> parameters;
        [NonSerialized] private string state;

        private Dictionary<int, float> Parameters { get { return parameters ?? (parameters = new Dictionary<int, float>()); } }

        /// <summary>A stable hash of the name (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return (int)h;
        }

        public void SetFloat(int id, float value) { Parameters[id] = value; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public float GetFloat(int id) { float v; return Parameters.TryGetValue(id, out v) ? v : 0; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public void SetBool(int id, bool value) { Parameters[id] = value ? 1 : 0; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        /// <summary>
        /// Only the state name is kept, and layer and normalizedTime are ignored. The parameters
        /// set above never move the animator to another state, whereas Unity plays the state from
        /// the given time and lets the controller's transitions follow.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] private bool playing;

        public bool isPlaying { get { return playing; } }

        public void Play(bool withChildren) { foreach (var p in Affected(withChildren)) p.playing = true; }
        public void Stop(bool withChildren) { foreach (var p in Affected(withChildren)) p.playing = false; }
        /// <summary>
        /// Does nothing, since the stub holds no particles. In Unity, Clear removes every live
        /// particle, and those of the children too when withChildren is true.
        /// </summary>
        public void Clear(bool withChildren) { }

        private ParticleSystem[] Affected(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }
}
