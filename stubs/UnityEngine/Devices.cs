// Stand-in for the Unity engine: the camera's projection, renderers' bounds, the line, input fed by the host,
// audio that prints what plays, Application and Debug. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    /// <summary>A perspective camera looking along its forward, over a Screen-sized picture.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        float HalfHeight(float depth) => Mathf.Tan(fieldOfView / 2 * Mathf.Deg2Rad) * depth;

        /// <summary>position.z is the depth in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z), w = h * Screen.width / Screen.height;
            var local = new Vector3((position.x / Screen.width * 2 - 1) * w, (position.y / Screen.height * 2 - 1) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z), w = h * Screen.width / Screen.height;
            return new Vector3((local.x / w + 1) / 2 * Screen.width, (local.y / h + 1) / 2 * Screen.height, local.z);
        }
    }

    /// <summary>Its bounds are a unit cube at the transform, scaled by lossyScale.</summary>
    public class MeshRenderer : Component
    {
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class LineRenderer : Component
    {
        readonly List<Vector3> positions = new List<Vector3>();

        public int positionCount
        {
            get => positions.Count;
            set
            {
                positions.RemoveRange(Math.Min(value, positions.Count), Math.Max(positions.Count - value, 0));
                while (positions.Count < value)
                {
                    positions.Add(Vector3.zero);
                }
            }
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    /// <summary>The host feeds the mouse with SetMouse, one frame at a time.</summary>
    public static class Input
    {
        static bool held, wasHeld, nextHeld;
        static Vector3 nextPosition;

        public static Vector3 mousePosition { get; private set; }

        public static void SetMouse(Vector3 position, bool held)
        {
            nextPosition = position;
            nextHeld = held;
        }

        internal static void Tick()
        {
            wasHeld = held;
            held = nextHeld;
            mousePosition = nextPosition;
        }

        public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    /// <summary>Prints "[audio] clip" when it plays unmuted.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        public float volume = 1;

        public void Play() => PlayOneShot(clip, volume);

        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            if (!mute && clip != null)
            {
                Console.WriteLine("[audio] " + clip.name);
            }
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static void OpenURL(string url) => Console.WriteLine("[url] " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine(exception.GetType().Name + ": " + exception.Message);
    }
}
