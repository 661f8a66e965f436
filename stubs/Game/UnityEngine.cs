// Stand-in for the Unity engine: the few types that the plug-in uses.
using System;

namespace UnityEngine
{
    public struct Vector2 { public float x, y; public Vector2(float x, float y) { this.x = x; this.y = y; } }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
    }

    // The host advances it each frame.
    public static class Time { public static float time; }

    public class Transform { public Vector3 position; }

    public class GameObject { public readonly Transform transform = new Transform(); }

    public class MonoBehaviour
    {
        public readonly GameObject gameObject = new GameObject();
        public Transform transform => gameObject.transform;
    }
}
