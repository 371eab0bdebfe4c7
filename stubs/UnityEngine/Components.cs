// A stand-in for the Unity engine's camera, physics, rendering, animation, sound and UI text.
// Nothing is drawn or heard: these keep the values the scripts set and read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Fixed at 1080 by 1920 here; Unity reports the real display's size.
    /// </summary>
    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction / direction.magnitude; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public class Collider : Component { }

    public class BoxCollider : Collider { }

    public static class Physics
    {
        // The nearest collider hit within maxDistance; each collider is a unit box around its object.
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            // Every collider counts as a unit cube around its position, ignoring its real shape,
            // size and rotation, unlike Unity.
            hit = new RaycastHit { distance = float.MaxValue };
            foreach (Collider c in Engine.Active<Collider>())
            {
                Vector3 center = c.transform.position;
                float near = 0, far = maxDistance;
                float[] o = { ray.origin.x - center.x, ray.origin.y - center.y, ray.origin.z - center.z };
                float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (Math.Abs(d[i]) < 1e-9f) { if (Math.Abs(o[i]) > 0.5f) near = float.MaxValue; continue; }
                    float t1 = (-0.5f - o[i]) / d[i], t2 = (0.5f - o[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near < hit.distance) hit = new RaycastHit { collider = c, distance = near };
            }
            return hit.collider != null;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public Color backgroundColor;

        /// <summary>
        /// The first enabled camera, with no tag check; Unity requires the MainCamera tag.
        /// </summary>
        public static Camera main => Engine.Active<Camera>().FirstOrDefault(c => c.enabled);

        float TanHalf => (float)Math.Tan(fieldOfView * Math.PI / 360);
        float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 local = new Vector3((2 * p.x / Screen.width - 1) * TanHalf * Aspect, (2 * p.y / Screen.height - 1) * TanHalf, 1);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((local.x / (local.z * TanHalf * Aspect) + 1) / 2 * Screen.width, (local.y / (local.z * TanHalf) + 1) / 2 * Screen.height, local.z);
        }
    }

    public static class RenderSettings
    {
        public static float fogDensity;
        public static Color fogColor;
    }

    public static class LayerMask
    {
        /// <summary>
        /// Knows only 'Default' as 0 and 'Focused' as 8; Unity reads the project's layer names.
        /// </summary>
        public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : layerName == "Focused" ? 8 : -1;
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public bool isInitialized => gameObject.activeInHierarchy;
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// Plays nothing, unlike Unity, which starts the clip.
        /// </summary>
        public void Play() { }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }
}
