/*
 * Holds extra nodes for extending a graph and exposes them only by copying them into a caller's
 * list. The extension methods borrow pooled lists, fill them through FillNodes, and then merge,
 * return or filter that copy by 2D match.
 */
using System.Collections.Generic;
using Rentetor.Tools;
using UnityEngine;

namespace Rentetor.ValleLia.Pathfinding
{
    /// <summary>A set of extra nodes to extend a graph with.</summary>
    public class ExtendGraphContext
    {
        private List<Node> _nodes;
        /// <summary>
        /// Created on first use, so an unused context allocates no list; reading IsEmpty also
        /// triggers the allocation.
        /// </summary>
        private List<Node> Nodes => _nodes ??= new List<Node>(10);

        public bool IsEmpty => Nodes.Count == 0;

        public void AddNode(Node node)
            => Nodes.AddNotNullNoDuplicate(node);

        public void FillNodes(List<Node> nodes)
            => nodes.AddRange(Nodes);
    }

    public static class ExtendGraphContextExtensions
    {
        public static bool IsNullOrEmpty(this ExtendGraphContext extend)
            => extend == null || extend.IsEmpty;

        public static void Merge(this ExtendGraphContext to, ExtendGraphContext from)
        {
            using (PoolableList<Node>.Pool(out var nodes))
            {
                from.FillNodes(nodes);
                foreach (Node node in nodes)
                    to.AddNode(node);
            }
        }

        /// <summary>
        /// Returns the pool handle together with the filled list; the caller disposes it, as
        /// PoolNodesMatching2DCoordinates does with using.
        /// </summary>
        public static PoolableList<Node> PoolNodes(this ExtendGraphContext extend, out List<Node> nodes)
        {
            var cache = PoolableList<Node>.Pool(out nodes);
            extend.FillNodes(nodes);
            return cache;
        }

        public static PoolableList<Node> PoolNodesMatching2DCoordinates(this ExtendGraphContext extend, Node nodeToMatch, out List<Node> matches)
        {
            // matches must outlive the inner using block, so its handle is returned rather than
            // disposed here.
            var listCache = PoolableList<Node>.Pool(out matches);
            using (extend.PoolNodes(out var nodes))
            {
                foreach (var node in nodes)
                    if (node.Match2D(nodeToMatch))
                        matches.AddNotNullNoDuplicate(node);
            }
            return listCache;
        }
    }
}
