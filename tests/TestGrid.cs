using System.Collections.Generic;
using Rentetor.ValleLia.Pathfinding;
using UnityEngine;
using Xunit;

// The tests share Node's static coordinate lookups and the pools, as the game does: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rentetor.ValleLia.Pathfinding.Tests
{
    /// <summary>
    /// Small grids of nodes for the tests, where tile coordinates equal world positions.
    /// </summary>
    static class TestGrid
    {
        /// <summary>A node a tile, x the column and y the row, at z 0.</summary>
        public static List<Node> Nodes(int width, int height, int xStart = 0)
        {
            var nodes = new List<Node>();
            // Built column by column, so the index is (x - xStart) * height + y: a 2×2 grid orders
            // (0,0), (0,1), (1,0), (1,1).
            for (int x = xStart; x < xStart + width; x++)
                for (int y = 0; y < height; y++)
                    nodes.Add(new Node(new Vector3(x, y), new Vector3Int(x, y)));
            return nodes;
        }

        /// <summary>The graph of the nodes of a width × height grid, computed at once.</summary>
        public static DijkstraGraph Graph(int width, int height, out List<Node> nodes, int xStart = 0)
            => TilemapGraphComputer.ComputeGraphImmediate(new Vector3Int(width, height, 1), nodes = Nodes(width, height, xStart));

        /// <summary>
        /// Looks a node up by x and y only, ignoring z.
        /// </summary>
        public static Node At(this List<Node> nodes, int x, int y)
            => nodes.FindNodeAt2dCoordinates(new Vector2Int(x, y));

        /// <summary>Each node has an edge to each node 1 apart, and to no other.</summary>
        public static void AssertGridLinks(DijkstraGraph graph, List<Node> nodes)
        {
            // The graph holds the very list passed in, not a copy.
            Assert.Same(nodes, graph.Nodes);
            Assert.True(graph.Hashset.SetEquals(nodes));
            foreach (var node in nodes)
            {
                Assert.All(node.Edges, edge => Assert.Contains(edge, graph.Edges));
                foreach (var other in nodes)
                    Assert.Equal(node.Distance(other) == 1, node.TryGetEdgeTo(other, out _));
            }
        }
    }
}
