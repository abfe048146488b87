/*
 * Keeps reusable objects in one stack per type: StaticPooler<T>.Get pops a freed element or builds
 * a new one, then calls Prepare, and Free calls ResetElement before pushing it back. PoolableList
 * and PoolableHashSet wrap a collection, so disposing them, as at the end of a using block,
 * empties it and returns the wrapper to its pool.
 */
using System;
using System.Collections.Generic;

namespace Rentetor.Tools
{
    public interface IPoolable
    {
        /// <summary>Called when the element is taken from its pool.</summary>
        void Prepare();
        /// <summary>Called when the element is given back to its pool.</summary>
        void ResetElement();
    }

    public static class StaticPooler<T> where T : class, IPoolable, new()
    {
        private static Stack<T> _pool;
        private static Stack<T> Pool => _pool ??= new Stack<T>(10);

        public static T Get()
        {
            // Elements come back last in, first out; an empty pool builds a new element, so Get
            // never runs short.
            var element = Pool.Count > 0 ? Pool.Pop() : new T();
            element.Prepare();
            return element;
        }

        public static void Free(T element)
        {
            // The element is reset before it is stored, so elements waiting in the pool hold no
            // data; the list and hash set wrappers empty their collection here.
            element.ResetElement();
            Pool.Push(element);
        }
    }

    public static class StaticPooler
    {
        public static void Free<T>(T element) where T : class, IPoolable, new()
            => StaticPooler<T>.Free(element);
    }

    public class PoolableList<T> : IPoolable, IDisposable
    {
        private List<T> _list;
        public List<T> List => _list ??= new List<T>(10);

        public static PoolableList<T> Pool()
            => StaticPooler<PoolableList<T>>.Get();

        public static PoolableList<T> Pool(out List<T> list)
        {
            var pooled = Pool();
            list = pooled.List;
            return pooled;
        }

        /// <summary>Pools a copy of the source.</summary>
        public static PoolableList<T> Pool(List<T> source)
        {
            // The copy is shallow: it holds the same element references as the source, and later
            // changes to the source do not reach it.
            var pooled = Pool(out var list);
            list.AddRange(source);
            return pooled;
        }

        public void Prepare() { }

        public void ResetElement()
            => List.Clear();

        public void Dispose()
            => StaticPooler<PoolableList<T>>.Free(this);
    }

    public class PoolableHashSet<T> : IPoolable, IDisposable
    {
        private HashSet<T> _hashSet;
        public HashSet<T> HashSet => _hashSet ??= new HashSet<T>();

        public void Prepare() { }

        public void ResetElement()
            => HashSet.Clear();

        public void Dispose()
            => StaticPooler<PoolableHashSet<T>>.Free(this);
    }

    /// <summary>Nothing to dispose: for the methods that must be used in a using statement.</summary>
    public struct SDisposableDummy : IDisposable
    {
        public void Dispose() { }
    }
}
