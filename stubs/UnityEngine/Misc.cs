// Stand-in for Unity's input, camera, physics, rendering components, logging and attributes, so that Program's
// scripts run on .NET. It is not Unity and renders nothing: the host sets the input and reads the scene.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class SpaceAttribute : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 every frame; in Unity it is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public static class Application
    {
        public static event Action quitting;
        /// <summary>
        /// Only raises quitting and stops nothing, unlike a Unity player, which exits; Program's
        /// loop ends on the event instead.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    /// <summary>The host sets a button or a click for the next frame.</summary>
    public static class Input
    {
        static string button;
        static bool click;
        public static Vector3 mousePosition { get; private set; }

        public static bool GetButtonDown(string buttonName) => button == buttonName;
        public static bool GetMouseButtonDown(int mouseButton) => mouseButton == 0 && click;
        public static void PressButton(string buttonName) => button = buttonName;

        public static void Click(Vector3 position)
        {
            mousePosition = position;
            click = true;
        }

        internal static void EndFrame()
        {
            button = null;
            click = false;
        }
    }

    /// <summary>A camera looking straight down; a screen pixel is a hundredth of a unit.</summary>
    public sealed class Camera : Component
    {
        const float pixelsPerUnit = 100;
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");

        /// <summary>
        /// Ignores the camera's rotation and field of view, and puts the camera's own position at
        /// screen (0, 0); Unity projects through both and puts (0, 0) at the bottom-left corner.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 point) => new Vector3(
            (point.x - transform.position.x) * pixelsPerUnit, (point.z - transform.position.z) * pixelsPerUnit, transform.position.y - point.y);

        public Ray ScreenPointToRay(Vector3 point) => new Ray(new Vector3(
            transform.position.x + point.x / pixelsPerUnit, transform.position.y, transform.position.z + point.y / pixelsPerUnit), Vector3.down);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Transform transform;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>The nearest live MeshCollider whose mesh bounds the ray crosses.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            foreach (MeshCollider collider in Object.FindObjectsOfType<MeshCollider>())
            {
                Vector3[] points = collider.sharedMesh.vertices.Select(collider.transform.TransformPoint).ToArray();
                float near = 0, far = float.MaxValue;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float min = points.Min(p => p[i]), max = points.Max(p => p[i]), o = ray.origin[i], d = ray.direction[i];
                    if (d == 0)
                    {
                        if (o < min || o > max) near = float.MaxValue;
                        continue;
                    }
                    float a = (min - o) / d, b = (max - o) / d;
                    near = Math.Max(near, Math.Min(a, b));
                    far = Math.Min(far, Math.Max(a, b));
                }
                if (near <= far && near < hit.distance) hit = new RaycastHit { transform = collider.transform, distance = near };
            }
            return hit.transform != null;
        }
    }

    public sealed class Canvas : Component { }
    public class Sprite : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public sealed class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])value.Clone(); }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
        Mesh _mesh;
        /// <summary>This filter's own copy of the shared mesh, made at first use.</summary>
        public Mesh mesh => _mesh ?? (sharedMesh = _mesh = new Mesh { vertices = sharedMesh.vertices });
    }

    public sealed class MeshCollider : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public Material[] materials = new Material[0];
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }
}
