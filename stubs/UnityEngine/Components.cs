// Stand-in for Unity's built-in components: Camera (a top-down camera: world x/z to screen x/y),
// sprites, colliders, particle systems, Animator (remembers its parameters and state), audio (no
// output) and Gizmos (editor drawing: nothing is drawn here).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>Screen pixels per world unit.</summary>
        public float pixelsPerUnit = 100f;

        /// <summary>
        /// Any first-found Camera serves here, while Unity's Camera.main needs an enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>();
                return cameras.Length > 0 ? cameras[0] : null;
            }
        }

        /// <summary>
        /// This is a fixed top-down mapping that ignores the camera's rotation and projection
        /// settings, which Unity's version uses.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(Screen.width / 2f + (p.x - c.x) * pixelsPerUnit, Screen.height / 2f + (p.z - c.z) * pixelsPerUnit, c.y - p.y);
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 c = transform.position;
            Vector3 origin = new Vector3(c.x + (s.x - Screen.width / 2f) / pixelsPerUnit, c.y, c.z + (s.y - Screen.height / 2f) / pixelsPerUnit);
            return new Ray(origin, Vector3.down);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam.WorldToScreenPoint(worldPoint);
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Renderer : Component
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipY;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Collider : Component
    {
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class ParticleSystem : Component
    {
        /// <summary>How long the effect plays after its object becomes active.</summary>
        public float duration = 1f;
        private float startTime;

        public bool isPlaying
        {
            get { return gameObject.activeInHierarchy && Time.time < startTime + duration; }
        }

        internal override void EngineEnable()
        {
            startTime = Time.time;
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string state;

        internal AnimatorStateInfo(string state)
        {
            this.state = state;
        }

        public bool IsName(string name)
        {
            return state == name;
        }
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, float> parameters = new Dictionary<string, float>();
        private string state = string.Empty;

        public void SetBool(string name, bool value) { Parameters[name] = value ? 1f : 0f; }
        public bool GetBool(string name) { return GetFloat(name) != 0f; }
        public void SetFloat(string name, float value) { Parameters[name] = value; }
        public float GetFloat(string name) { return Parameters.TryGetValue(name, out float v) ? v : 0f; }
        public void Play(string stateName) { state = stateName; }
        /// <summary>
        /// The layer argument is ignored, while Unity reports the state of the layer given.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo(state); }

        /// <summary>The state and the parameters that the game set (look prints them).</summary>
        internal string Shown()
        {
            string shown = state;
            foreach (KeyValuePair<string, float> p in Parameters)
            {
                shown += p.Value == 0f ? string.Empty : p.Value == 1f ? " " + p.Key : " " + p.Key + "=" + p.Value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            }
            return shown.Trim();
        }

        private Dictionary<string, float> Parameters
        {
            get
            {
                // a clone made by Instantiate gets parameters of its own
                if (parameters == null || owner != this)
                {
                    parameters = new Dictionary<string, float>(parameters ?? new Dictionary<string, float>());
                    owner = this;
                }
                return parameters;
            }
        }

        private Animator owner;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// This plays nothing, while Unity plays the clip once on this source.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
        /// <summary>
        /// The volume starts at 0 here, while Unity's listener volume starts at 1.
        /// </summary>
        public static float volume { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
