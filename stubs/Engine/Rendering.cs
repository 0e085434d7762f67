// Unity engine stand-in: renderer-side parts (camera, materials, animators, gizmos, audio) that keep or ignore what is set.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }

    public class Material : Object
    {
        public Vector2 mainTextureOffset;

        internal Material() { }
        public Material(Material source) { mainTextureOffset = source.mainTextureOffset; }
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public float GetFloat(string name) => _floats.TryGetValue(name, out var v) ? v : 0;
        public void SetFloat(string name, float value) => _floats[name] = value;
    }

    public class Animation : Behaviour
    {
        public bool Play() => true;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) { }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
