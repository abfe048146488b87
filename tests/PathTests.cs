/*
 * Tests the NodePath an agent walks, temporary edges and their pooling, the joining of two graphs
 * along their frontier, the ExtendGraphContext collection and the pooled NodeList. Each test
 * builds a small grid and checks the state after each call, in the order an agent or caller makes
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rentetor.ValleLia.Pathfinding;
using UnityEngine;
using Xunit;

namespace Rentetor.ValleLia.Pathfinding.Tests
{
    public class PathTests
    {
        [Fact]
        public void NodePath_WalksThePathAndDrawsThePredecessorChain()
        {
            var graph = TestGrid.Graph(3, 1, out var nodes);
            var path = new NodePath();
            graph.FindPath(path, nodes[0], nodes[2]);

            // A path just found is in Preview; once the agent starts it runs, and NextNode is the
            // node after the origin.
            Assert.Equal(EPathState.Preview, path.State);
            Assert.Same(nodes[0], path.Origin);
            Assert.Same(nodes[2], path.Target);
            Assert.Equal(2, path.Distance);
            path.OnAgentStart();
            Assert.True(path.IsRunning);
            Assert.Same(nodes[1], path.NextNode);
            // Each reached node moves NextNode one on; past the target it is null, and arriving
            // leaves the path Cleared.
            path.OnReachedNode();
            Assert.Same(nodes[2], path.NextNode);
            path.OnReachedNode();
            Assert.Null(path.NextNode);
            path.OnAgentArrived();
            Assert.Equal(EPathState.Cleared, path.State);

            // Gizmos lines go to the console here, so the output is captured, and Console.Out is
            // put back in finally even if drawing throws.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { path.DrawGizmos(); }
            finally { Console.SetOut(console); }
            // The predecessor chain is drawn backwards, from the target at x 2 to the origin, in
            // green.
            Assert.Equal(new[]
            {
                "Gizmos.DrawLine (2.00, 0.00, 0.00) (1.00, 0.00, 0.00) RGBA(0.000, 1.000, 0.000, 1.000)",
                "Gizmos.DrawLine (1.00, 0.00, 0.00) (0.00, 0.00, 0.00) RGBA(0.000, 1.000, 0.000, 1.000)",
            }, output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));

            // ComputeCost replaces a cost set by hand: 7 becomes 2, the steps of the path.
            path.SetCost(7);
            path.ComputeCost();
            Assert.Equal(2, path.Cost);
            // Clear returns the path to Preview with no target, distance 0 and cost 0; it can
            // still be started and then cancelled.
            path.Clear();
            Assert.Equal(EPathState.Preview, path.State);
            Assert.Null(path.Target);
            Assert.Equal(0, path.Distance);
            Assert.Equal(0, path.Cost);
            path.OnAgentStart();
            path.Cancel();
            Assert.False(path.IsRunning);
        }

        [Fact]
        public void TempEdge_IsTakenByFindPathThenFreedToThePool()
        {
            var graph = TestGrid.Graph(3, 1, out var nodes);
            Node from = nodes[0], to = nodes[2];
            var path = new NodePath();
            // The temporary edge joins nodes 0 and 2 directly, skipping node 1.
            var temp = from.TempConnect(to);

            // FindPath takes the temporary edge, so the path is two nodes, and TryGetConnexion
            // finds that same edge object.
            graph.FindPath(path, from, to);
            Assert.Equal(new[] { from, to }, path.Nodes);
            Assert.True(from.TryGetConnexion(to, false, out var found));
            Assert.Same(temp, found);

            // Once cleared the route goes through node 1 again; the edge went back to its pool, so
            // the next TempConnect hands out the same object.
            from.ClearTempConnexion();
            graph.FindPath(path, from, to);
            Assert.Equal(3, path.Nodes.Count);
            Assert.Same(temp, to.TempConnect(from));
            // A temporary edge can be removed by naming the other node or the edge itself, and
            // naming the node still works when that node is blocked.
            to.RemoveTempConnexion(from);
            Assert.Empty(to.TempEdges);
            Assert.Same(temp, to.TempConnect(from));
            to.RemoveTempConnexion(temp);
            Assert.Empty(to.TempEdges);
            to.TempConnect(from);
            from.BlockNode(true);
            to.RemoveTempConnexion(from);
            Assert.Empty(to.TempEdges);
        }

        [Fact]
        public void ConnectGraphs_LinksTheFrontiersAndMergesTheSecondGraph()
        {
            var graph1 = TestGrid.Graph(2, 2, out var left);
            // The right grid starts at x 2, so its first column touches the left grid's last.
            var graph2 = TestGrid.Graph(2, 2, out var right, 2);
            Node leftEdge = left.At(1, 0), rightEdge = right.At(2, 0);
            var frontier1 = new List<Node>();
            var frontier2 = new List<Node>();
            var south = new List<Node>();

            // With two graphs each frontier holds the nodes facing the other, column 1 on the left
            // and column 2 on the right; with a direction it holds that side of the set, here the
            // row at y 0.
            TilemapGraphComputer.FillFrontier(graph1, graph2, frontier1, frontier2);
            TilemapGraphComputer.FillFrontier(left, EDirection.South, south);
            Assert.Equal(new[] { leftEdge, left.At(1, 1) }, frontier1);
            Assert.Equal(new[] { rightEdge, right.At(2, 1) }, frontier2);
            Assert.Equal(new[] { left.At(0, 0), leftEdge }, south);

            // Facing frontier nodes are joined both ways, and the second graph's nodes and edges
            // are taken into the first, which ends with 8 nodes.
            TilemapGraphComputer.ConnectGraphs(graph1, graph2);
            Assert.Equal(8, graph1.Nodes.Count);
            Assert.True(graph1.Hashset.IsSupersetOf(right));
            Assert.True(leftEdge.TryGetEdgeTo(rightEdge, out var there));
            Assert.True(rightEdge.TryGetEdgeTo(leftEdge, out var back));
            Assert.Contains(there, graph1.Edges);
            Assert.Contains(back, graph1.Edges);
            Assert.All(graph2.Edges, edge => Assert.Contains(edge, graph1.Edges));
        }

        [Fact]
        public void ExtendGraphContext_MergesAndQueriesItsNodes()
        {
            // IsNullOrEmpty is called on a null reference and must give true, which an extension
            // method allows.
            ExtendGraphContext none = null;
            var context = new ExtendGraphContext();
            var other = new ExtendGraphContext();
            var nodes = TestGrid.Nodes(2, 1, 50);
            var high = new Node(new Vector3(50, 0), new Vector3Int(50, 0, 2));
            // The null and the second nodes[0] are not kept: the context later yields three nodes.
            foreach (var node in new[] { nodes[0], nodes[1], high, null, nodes[0] })
                other.AddNode(node);

            Assert.True(none.IsNullOrEmpty());
            Assert.True(context.IsNullOrEmpty());
            context.Merge(other);
            Assert.False(context.IsNullOrEmpty());
            using (context.PoolNodes(out var all))
                Assert.Equal(new[] { nodes[0], nodes[1], high }, all);
            // high shares the x and y of nodes[0] at z 2, so both match; nodes[1] does not.
            using (context.PoolNodesMatching2DCoordinates(nodes[0], out var matches))
                Assert.Equal(new[] { nodes[0], high }, matches);
        }

        [Fact]
        public void NodeList_IsGivenBackClearedToThePool()
        {
            var nodes = TestGrid.Nodes(2, 1);
            var list = NodeList.Get();
            list.List.AddRange(nodes);
            // NodeList converts to List<Node>; asList shows what Dispose does to that list.
            List<Node> asList = list;
            var walked = new List<Node>();
            foreach (var node in list)
                walked.Add(node);

            Assert.Same(nodes[1], list[1]);
            Assert.Equal(nodes, walked);
            // Dispose empties the list and returns the NodeList to its pool, so the next Get hands
            // back the same object.
            list.Dispose();
            Assert.Empty(asList);
            Assert.Same(list, NodeList.Get());
            list.Free();
        }
    }
}
