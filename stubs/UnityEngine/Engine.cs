// Stands in for Unity's API (UnityEngine): only what ValleLia's scripts call, not Unity itself.
// No renderer: Gizmos writes the lines it would draw to standard output.
using System;
using System.Collections;
using System.Globalization;

namespace UnityEngine
{
    public static class Mathf
    {
        public static int Abs(int value) => Math.Abs(value);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
    }

    public struct Rect
    {
        public Rect(Vector2 position, Vector2 size) { this.position = position; this.size = size; }

        public Vector2 position { get; }
        public Vector2 size { get; }
        public Vector2 min => position;
        public Vector2 max => position + size;
    }

    public struct BoundsInt
    {
        public BoundsInt(int xMin, int yMin, int zMin, int sizeX, int sizeY, int sizeZ)
        {
            position = new Vector3Int(xMin, yMin, zMin);
            size = new Vector3Int(sizeX, sizeY, sizeZ);
        }

        public Vector3Int position { get; }
        public Vector3Int size { get; }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color green => new Color(0f, 1f, 0f);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to) => Console.WriteLine($"Gizmos.DrawLine {from} {to} {color}");
    }

    /// <summary>No parents here: a transform's local position is its position.</summary>
    public class Transform
    {
        public Vector3 position { get; set; }
        public Vector3 localPosition { get => position; set => position = value; }
    }

    public class Component
    {
        public Transform transform { get; } = new Transform();
    }

    /// <summary>An orthographic camera looking down the z axis.</summary>
    public class Camera : Component
    {
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get; set; } = 1f;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var offset = position - transform.position;
            return new Vector3(offset.x / (2f * orthographicSize * aspect) + 0.5f, offset.y / (2f * orthographicSize) + 0.5f, offset.z);
        }
    }

    /// <summary>1×1 cells, counted from the transform's position.</summary>
    public class GridLayout : Component
    {
        public Vector3Int WorldToCell(Vector3 position)
        {
            var offset = position - transform.position;
            return new Vector3Int((int)MathF.Floor(offset.x), (int)MathF.Floor(offset.y), (int)MathF.Floor(offset.z));
        }
    }

    public class Grid : GridLayout { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class ScriptableObject
    {
        /// <summary>
        /// Only the constructor runs in this stub, whereas Unity's CreateInstance also sends Awake
        /// and OnEnable to the new asset.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenuAttribute : Attribute
    {
        /// <summary>
        /// The item name is dropped in this stub, whereas Unity shows it as the entry in the
        /// inspector's context menu.
        /// </summary>
        public ContextMenuAttribute(string itemName) { }
    }

    [Flags]
    public enum SnapAxis { None = 0, X = 1, Y = 2, Z = 4, All = X | Y | Z }
}
