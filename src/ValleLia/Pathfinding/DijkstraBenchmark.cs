/*
 * Times pathfinding on a generated 10 by 10 grid with unit-cost edges to its four orthogonal
 * neighbours. Benchmark, run from the inspector context menu, calls TestDuration once per batch.
 * Each run builds a new graph and times only the path queries from the first node to every other
 * node. The summed milliseconds are kept in the serialized history.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
namespace Rentetor.ValleLia.Pathfinding.Benchmark
{
    public class DijkstraBenchmark : RentetorScriptableObject
    {
        [SerializeField] int _batchCount = 10;
        [SerializeField] List<long> _tests = new List<long>();
        [ContextMenu("Benchmark")]
        private void Benchmark()
        {
            long total = 0;
            for (int i = 0; i < this._batchCount; i++)
                total += this.TestDuration();
            // Inserting at index 0 keeps the newest total first, so the inspector list reads from
            // latest to oldest.
            this._tests.Insert(0, total);
        }
        private long TestDuration()
        {
            DijkstraGraph graph = CreateGraph();
            Node referenceNode = graph.NodesList.SafeGet(0);
            NodePath path = new NodePath();
            Stopwatch sw = new Stopwatch();
            // The stopwatch starts after CreateGraph, so graph construction is left out of the
            // measured time.
            sw.Start();
            // Starts at 1 so the reference node is never asked for a path to itself; a 10 by 10
            // grid gives 99 queries per run.
            for (int i = 1; i < graph.Nodes.Count; i++)
                graph.FindPath(path, referenceNode, graph.Nodes[i]);
            sw.Stop();
            return sw.ElapsedMilliseconds;
        }
        private DijkstraGraph CreateGraph()
        {
            int size = 10;
            List<Node> nodes = new List<Node>(size * size);
            List<Edge> edges = new List<Edge>(size * size * 8);
            for (int x = 0; x < size; x++)
                for (int y = 0; y < size; y++)
                    nodes.Add(new Node(new Vector3(x, y), new Vector3Int(x, y)));
            // Each node only adds its own outgoing edge per direction, so both directions of a
            // link exist once both nodes have been visited.
            foreach (Node node in nodes)
            {
                TryAddEdge(node, nodes, Vector2Int.up, edges);
                TryAddEdge(node, nodes, Vector2Int.down, edges);
                TryAddEdge(node, nodes, Vector2Int.right, edges);
                TryAddEdge(node, nodes, Vector2Int.left, edges);
            }
            return new DijkstraGraph(nodes, edges);
        }
        private void TryAddEdge(Node node, List<Node> nodes, Vector2Int offset, List<Edge> edges)
        {
            if (nodes.TryFind(n => n.Coordinates == node.Coordinates + offset.Convert3D(), out Node neighbour))
                edges.Add(node.Connect(neighbour, 1f));
        }
    }
}
