/*
 * Pooled wrapper around a node list, taken from StaticPooler through Get. Dispose returns it to
 * the pool, so a using block frees it, and ResetElement empties the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools;

namespace Rentetor.ValleLia.Pathfinding
{
    public class NodeList : IPoolable, IDisposable
    {
        private List<Node> _list;
        public List<Node> List => _list ??= new(100);

        public static NodeList Get()
            => StaticPooler<NodeList>.Get();

        /// <summary>
        /// Returns the inner list itself rather than a copy, so callers edit the pooled list
        /// directly.
        /// </summary>
        public static implicit operator List<Node>(NodeList nl)
            => nl.List;

        public IEnumerator<Node> GetEnumerator()
            => List.GetEnumerator();

        public Node this[int index] => List[index];

        public void Free()
            => StaticPooler<NodeList>.Free(this);

        public void Prepare() { }

        public void ResetElement()
            => List.Clear();

        public void Dispose()
            => Free();
    }
}
