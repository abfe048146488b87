using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor
{
    public static class Extensions
    {
        #region List
        public static T SafeGet<T>(this List<T> list, int index)
            => list.SafeGetWithDefault(index);

        /// <returns>The default value when the list is null or the index out of range.</returns>
        public static T SafeGetWithDefault<T>(this List<T> list, int index)
            => list != null && index >= 0 && index < list.Count ? list[index] : default;

        /// <returns>The default value when the list is empty.</returns>
        public static T Last<T>(this List<T> list)
            => list.SafeGetWithDefault(list.Count - 1);

        public static bool TryFind<T>(this List<T> list, Predicate<T> predicate, out T item)
        {
            int index = list.FindIndex(predicate);
            item = list.SafeGetWithDefault(index);
            return index >= 0;
        }
        #endregion

        #region Array
        public static int IndexOf<T>(this T[] array, T item)
            => Array.IndexOf(array, item);

        /// <summary>Sets every slot to the value.</summary>
        public static void Clear<T>(this T[] array, T value)
            => Array.Fill(array, value);
        #endregion

        #region Vector
        public static Vector3Int Convert3D(this Vector2Int vector)
            => new Vector3Int(vector.x, vector.y, 0);
        #endregion
    }
}
