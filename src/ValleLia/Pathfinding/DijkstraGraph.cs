/*
 * Finds least-weight routes with Dijkstra's algorithm over a MinHeap. FindPath keeps its working
 * state on the nodes themselves (Distance, UnmodifiedDistance, Predecessor), so each call resets
 * every node in Nodes first; Add merges graphs while Hashset keeps Nodes free of duplicates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.ValleLia.Pathfinding
{
    public class DijkstraGraph
    {
        #region Fields
        private MinHeap _heap;
        #endregion

        #region Properties
        public List<Node> Nodes { get; }
        public List<Node> NodesList => Nodes;
        public List<Edge> Edges { get; }
        public HashSet<Node> Hashset { get; }
        public Vector2Int Size { get; }
        private MinHeap Heap => _heap ??= new MinHeap();
        #endregion

        public DijkstraGraph(List<Node> nodes, List<Edge> edges, Vector2Int size = default)
        {
            Nodes = nodes;
            Edges = edges;
            Hashset = new HashSet<Node>(nodes);
            Size = size;
        }

        #region Methods
        /// <summary>Merges the nodes and edges of the other graph into this one.</summary>
        public void Add(DijkstraGraph graph)
        {
            foreach (var node in graph.Nodes)
                if (Hashset.Add(node))
                    Nodes.Add(node);

            // Edges are not checked for duplicates, so adding the same graph twice lists its edges
            // twice.
            Edges.AddRange(graph.Edges);
        }

        /// <summary>Fills the path with the least-weight route, along unblocked edges and temp edges; with no route, it is left cleared.</summary>
        public void FindPath(NodePath path, Node from, Node to)
        {
            path.Clear();

            foreach (var node in Nodes)
            {
                node.Distance = float.MaxValue;
                node.UnmodifiedDistance = float.MaxValue;
                node.Predecessor = null;
            }

            from.Distance = 0f;
            from.UnmodifiedDistance = 0f;
            Heap.Clear();
            Heap.Add(from);

            while (Heap.Count > 0)
            {
                var current = Heap.Remove();

                // The search stops as soon as the target leaves the heap, since its distance is
                // then final.
                if (current == to)
                    break;

                foreach (var edge in current.AllEdges())
                {
                    var next = edge.GetTo();
                    float distance = current.Distance + edge.ModifiedWeight;

                    // A blocked edge gives a null target and is skipped; a route no shorter than
                    // the known one is skipped too, so ties keep the first predecessor found.
                    if (next == null || distance >= next.Distance)
                        continue;

                    // A distance still at float.MaxValue means the node was never reached and must
                    // be added to the heap; otherwise its place in the heap is updated.
                    bool queued = next.Distance < float.MaxValue;
                    next.Distance = distance;
                    // Raw weights are summed along the route chosen by modified weights: a factor
                    // 2 on a weight-3 edge adds 6 to Distance and 3 to UnmodifiedDistance.
                    next.UnmodifiedDistance = current.UnmodifiedDistance + edge.Weight;
                    next.Predecessor = current;

                    if (queued)
                        Heap.SetDistance(next);
                    else
                        Heap.Add(next);
                }
            }

            // On a found route only the start has no predecessor, so a target without one was
            // never reached and the path stays empty.
            if (to != from && to.Predecessor == null)
                return;

            for (var node = to; node != null; node = node.Predecessor)
                path.Nodes.Add(node);

            path.Nodes.Reverse();
            path.ComputeCost();
        }
        #endregion
    }
}
