// Stand-in for the Unity engine (UnityEngine): only the members that src/, example/ and tests/ call.
// Transforms have no rotation: forward and up are plain vectors, and cameras look along +z.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 up => new Vector2(0, 1);
        public float sqrMagnitude => x * x + y * y;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a * (1 - Mathf.Clamp01(t)) + b * Mathf.Clamp01(t);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 back => new Vector3(0, 0, -1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => MathF.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        // Equal within 1e-5, as the engine compares.
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => FormattableString.Invariant($"({x:0.00}, {y:0.00}, {z:0.00})");
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public static float Abs(float f) => Math.Abs(f);
        public static float Exp(float f) => MathF.Exp(f);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Clamp01(float f) => Math.Clamp(f, 0, 1);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 s for every frame, where Unity's varies with each frame's real length.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Input
    {
        // Set by the host, in screen pixels.
        public static Vector3 mousePosition { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080, unlike Unity, which reports the actual screen or window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public class Display
    {
        public static Display main = new Display();
        public int systemWidth = 2560, systemHeight = 1440;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0, 1);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct Plane
    {
        Vector3 normal;
        float distance;
        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
        public bool Raycast(Ray ray, out float enter)
        {
            float facing = Vector3.Dot(ray.direction, normal);
            enter = facing == 0 ? 0 : (-Vector3.Dot(ray.origin, normal) - distance) / facing;
            return facing != 0 && enter > 0;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) =>
            Raycast(new Ray(origin, direction), out hit, maxDistance, ~0);

        // The nearest enabled box collider of an active object on a layer of the mask.
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            foreach (BoxCollider box in EngineLoop.Colliders())
            {
                if ((layerMask & (1 << box.gameObject.layer)) != 0 && box.Intersect(ray, out float d) && d <= maxDistance && (hit.collider == null || d < hit.distance))
                    hit = new RaycastHit { collider = box, distance = d };
            }
            return hit.collider != null;
        }
    }

    public static class LayerMask
    {
        static readonly List<string> layers = new List<string> { "Default" };
        /// <summary>
        /// Unknown names are registered and get the next free index, where Unity returns -1 for an
        /// undefined layer.
        /// </summary>
        public static int NameToLayer(string name)
        {
            if (!layers.Contains(name)) layers.Add(name);
            return layers.IndexOf(name);
        }
        public static int GetMask(params string[] names) => names.Sum(n => 1 << NameToLayer(n));
    }

    public class Object
    {
        public string name;
        /// <summary>
        /// Returns the first matching component in add order, components of inactive objects
        /// included; Unity by default skips inactive objects.
        /// </summary>
        public static T FindFirstObjectByType<T>() where T : Object => EngineLoop.components.OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            EngineLoop.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => activeSelf = value;
        public bool CompareTag(string other) => tag == other;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this, name = name };
            components.Add(component);
            EngineLoop.Add(component);
            return component;
        }

        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) => EngineLoop.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public bool CompareTag(string other) => gameObject.CompareTag(other);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine up to its first yield now; the frame loop goes on with it.
        public void StartCoroutine(IEnumerator routine) => EngineLoop.Step(routine);
    }

    public class Transform : Component
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 forward = Vector3.forward, up = Vector3.up;

        // Setting the parent keeps the world position.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            // Only the parent's position is added, with no rotation or scale as Unity would apply.
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Transform GetChild(int index) => children[index];
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
        /// <summary>
        /// The box is centred on the transform with no center offset or scale, unlike Unity's
        /// BoxCollider.
        /// </summary>
        Vector3 Min => transform.position - size / 2;
        Vector3 Max => transform.position + size / 2;

        internal bool Overlaps(BoxCollider other)
        {
            for (int i = 0; i < 3; i++)
                if (Min[i] > other.Max[i] || other.Min[i] > Max[i]) return false;
            return true;
        }

        internal bool Intersect(Ray ray, out float distance)
        {
            // With near starting at 0, a ray whose origin lies inside the box hits at distance 0,
            // whereas Unity's raycast ignores colliders containing its origin.
            float near = 0, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float t1 = (Min[i] - ray.origin[i]) / ray.direction[i], t2 = (Max[i] - ray.origin[i]) / ray.direction[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 position { get => transform.position; set => transform.position = value; }
        /// <summary>
        /// Moves at once, where Unity applies MovePosition during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 target) => position = target;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public RenderTexture targetTexture;
        float TanHalf => MathF.Tan(fieldOfView * MathF.PI / 360);
        float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 point) => new Ray(transform.position,
            new Vector3((2 * point.x / Screen.width - 1) * TanHalf * Aspect, (2 * point.y / Screen.height - 1) * TanHalf, 1));

        public Vector3 WorldToViewportPoint(Vector3 point)
        {
            Vector3 d = point - transform.position;
            return new Vector3((d.x / (d.z * TanHalf * Aspect) + 1) / 2, (d.y / (d.z * TanHalf) + 1) / 2, d.z);
        }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    // No GPU here, so there is nothing to release.
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public void Release() { }
    }

    public class Material
    {
        public Color color;
        public Texture mainTexture;
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
        public Material[] materials => new[] { material };
    }

    public enum CursorMode { Auto }

    public static class Cursor
    {
        // The image last set, for the host to show.
        public static Texture2D current { get; internal set; }
        /// <summary>
        /// Only records the texture; the hotspot and mode are ignored and no system cursor changes,
        /// unlike Unity.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => current = texture;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Draws nothing, unlike Unity, which shows the ray in the scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 direction, Color color) { }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeFieldAttribute : Attribute { }
}
