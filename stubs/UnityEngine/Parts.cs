// A plain stand-in for the Unity engine, written for this project: not Unity's code.
// Engine parts: physics without simulation, audio without output, input, time, logging, settings
// and the scripts' attributes.
using System;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool isTrigger, enabled = true;
        /// <summary>
        /// Colliders other than BoxCollider report a zero-size box at the transform's position,
        /// while Unity gives the world box around the collider's shape.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        /// <summary>
        /// Ignores rotation and parents' scale, which Unity's world bounds take into account.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position, Vector3.Scale(size, transform.localScale));
    }

    public class MeshCollider : Collider { }

    public class WheelCollider : Collider
    {
        public float steerAngle, motorTorque, brakeTorque;
        public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1f, asymptoteSlip = 0.8f, asymptoteValue = 0.5f };
        public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1f, asymptoteSlip = 0.5f, asymptoteValue = 0.75f };

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            // Only steering is added, while Unity's pose also includes wheel spin and suspension
            // travel.
            quat = transform.rotation * Quaternion.Euler(new Vector3(0, steerAngle, 0));
        }
    }

    public struct WheelFrictionCurve
    {
        public float stiffness, asymptoteSlip, asymptoteValue;
    }

    public struct ContactPoint
    {
        public Vector3 normal;
    }

    /// <summary>A hit from the other object, with one contact whose normal points from it towards the receiver.</summary>
    public class Collision
    {
        internal Collision(GameObject other, GameObject receiver, float speed)
        {
            gameObject = other;
            // Always along world forward here, while Unity gives the actual relative velocity of
            // the two bodies.
            relativeVelocity = Vector3.forward * speed;
            contacts = new[] { new ContactPoint { normal = (receiver.transform.position - other.transform.position).normalized } };
        }

        public GameObject gameObject { get; }
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }
        public int contactCount => contacts.Length;
    }

    public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

    public enum ForceMode { Force = 0, Impulse = 1 }

    public class Rigidbody : Component
    {
        public Vector3 velocity, centerOfMass;
        public float mass = 1f;
        public RigidbodyConstraints constraints;

        /// <summary>
        /// Changes velocity at once and nothing moves the body, while Unity applies the force in
        /// the next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += force / mass * (mode == ForceMode.Impulse ? 1f : Engine.FrameTime);
    }

    public static class Physics
    {
        /// <summary>Tests the ray against the bounds of the live box colliders on the mask's layers.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var d = direction.normalized;
            float[] o = { origin.x, origin.y, origin.z }, dir = { d.x, d.y, d.z };
            foreach (var box in Engine.Components<BoxCollider>().Where(b => (layerMask & (1 << b.gameObject.layer)) != 0))
            {
                Bounds b = box.bounds;
                float[] min = { b.min.x, b.min.y, b.min.z }, max = { b.max.x, b.max.y, b.max.z };
                // With near starting at 0, a ray starting inside a box counts as a hit, which
                // Unity does not detect; isTrigger and enabled go unchecked.
                float near = 0f, far = maxDistance;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (Math.Abs(dir[i]) < 1e-6f)
                    {
                        if (o[i] < min[i] || o[i] > max[i]) far = -1f;
                        continue;
                    }
                    float t1 = (min[i] - o[i]) / dir[i], t2 = (max[i] - o[i]) / dir[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far) return true;
            }
            return false;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true, forceRenderingOff;
    }

    public class MeshRenderer : Renderer { }
    public class Light : Behaviour { }
    public class Canvas : Behaviour { }

    public class Camera : Behaviour
    {
        public static Camera main =>
            Engine.Live().Where(g => g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public class ParticleSystem : Component
    {
        public MainModule main = new MainModule { duration = 5f };
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true for good, while Unity's turns false once a non-looping system
        /// finishes.
        /// </summary>
        public void Play() => isPlaying = true;

        public struct MainModule
        {
            public float duration;
        }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;

        /// <summary>The terrain here is flat.</summary>
        public float SampleHeight(Vector3 worldPosition) => 0f;
    }

    public class TerrainData : Object
    {
        public Vector3 size;
        public Bounds bounds => new Bounds(size / 2, size);
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>A silent clip of lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1f, volume = 1f, time;
        public bool isPlaying { get; private set; }
        public AudioClip lastOneShot { get; private set; }

        public void Play()
        {
            time = 0f;
            isPlaying = clip != null;
        }

        public void PlayOneShot(AudioClip oneShot) => lastOneShot = oneShot;

        internal void Advance(float seconds)
        {
            if (!isPlaying) return;
            // Time advances at normal speed whatever the pitch, while Unity's playback follows it.
            time += seconds;
            if (time < clip.length) return;
            if (loop) time -= clip.length;
            else
            {
                time = clip.length;
                isPlaying = false;
            }
        }
    }

    public class AnimationCurve
    {
        private float _startTime, _startValue, _endTime = 1f, _endValue;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve { _startTime = timeStart, _startValue = valueStart, _endTime = timeEnd, _endValue = valueEnd };

        public float Evaluate(float time) =>
            Mathf.Lerp(_startValue, _endValue, (time - _startTime) / (_endTime - _startTime));
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.pressed.Contains(key);
        public static bool GetKey(KeyCode key) => Engine.held.Contains(key) || Engine.pressed.Contains(key);
        public static float GetAxis(string axisName) => Engine.axes.TryGetValue(axisName, out float v) ? v : 0f;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime => Engine.FrameTime;
        public static float timeScale { get; set; } = 1f;
    }

    public static class Application
    {
        public static bool isPlaying => !Engine.EditMode;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class QualitySettings
    {
        internal const int DefaultLevel = 3;
        internal static int level = DefaultLevel;

        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = Math.Clamp(index, 0, names.Length - 1);
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}
