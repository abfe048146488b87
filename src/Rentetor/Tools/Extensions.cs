using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools
{
    public static class Extensions
    {
        #region List
        public static bool IsNullOrEmpty<T>(this List<T> list)
            => list == null || list.Count == 0;

        public static void AddNotNullNoDuplicate<T>(this List<T> list, T item)
        {
            if (item != null && list.Contains(item) == false)
                list.Add(item);
        }

        public static void AddRangeNotNullNoDuplicate<T>(this List<T> list, List<T> items)
        {
            foreach (var item in items)
                list.AddNotNullNoDuplicate(item);
        }

        /// <summary>Gives each element back to its pool, then clears the list.</summary>
        public static void FreeAndClear<T>(this List<T> list) where T : class, IPoolable, new()
        {
            foreach (var item in list)
                StaticPooler<T>.Free(item);
            list.Clear();
        }

        public static PoolableList<T> Pool<T>(this List<T> list, out List<T> copy)
        {
            var pooled = PoolableList<T>.Pool(list);
            copy = pooled.List;
            return pooled;
        }

        public static PoolableHashSet<T> PoolHash<T>(this List<T> list, out HashSet<T> hashSet)
        {
            var pooled = StaticPooler<PoolableHashSet<T>>.Get();
            hashSet = pooled.HashSet;
            hashSet.UnionWith(list);
            return pooled;
        }
        #endregion

        #region Vector
        public static Vector3Int AddZ(this Vector3Int coordinates, int z)
            => new Vector3Int(coordinates.x, coordinates.y, coordinates.z + z);

        public static bool Matches2D(this Vector3Int coordinates, Vector3Int other)
            => coordinates.x == other.x && coordinates.y == other.y;
        #endregion

        #region Rect
        /// <summary>Moves the rect so that its point at the pivot (0..1 of its size) stands at the position.</summary>
        public static Rect SetPositionByPivot(this Rect rect, Vector2 pivot, Vector2 position)
            => new Rect(position - Vector2.Scale(pivot, rect.size), rect.size);

        /// <returns>The point at the pivot (0..1 of its size) of the rect.</returns>
        public static Vector2 GetPositionByPivot(this Rect rect, Vector2 pivot)
            => rect.position + Vector2.Scale(pivot, rect.size);

        /// <returns>The smallest rect that holds the rect and the point.</returns>
        public static Rect ExpandTo(this Rect rect, Vector2 point)
            => MinMaxRect(Vector2.Min(rect.min, point), Vector2.Max(rect.max, point));

        /// <returns>The smallest rect that holds both rects.</returns>
        public static Rect Expand(this Rect rect, Rect other)
            => MinMaxRect(Vector2.Min(rect.min, other.min), Vector2.Max(rect.max, other.max));

        private static Rect MinMaxRect(Vector2 min, Vector2 max)
            => new Rect(min, max - min);
        #endregion
    }
}
