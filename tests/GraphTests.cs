/*
 * Tests building and searching the graph: both the immediate and the frame-by-frame build must
 * link each node to its grid neighbours, FindPath must go round blocked and weighted nodes, and
 * the MinHeap must keep its least distance on top after distances drop. Frames are driven by
 * calling CoroutineHelper.Update by hand.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using UnityEngine;
using Xunit;

namespace Rentetor.ValleLia.Pathfinding.Tests
{
    public class GraphTests
    {
        [Fact]
        public void ComputeGraphImmediate_LinksEachNodeToItsNeighbours()
        {
            var nodes = TestGrid.Nodes(3, 2);

            var graph = TilemapGraphComputer.ComputeGraphImmediate(new Vector3Int(3, 2, 1), nodes);

            TestGrid.AssertGridLinks(graph, nodes);
        }

        [Fact]
        public void ComputeGraph_RunsTheNodeRoutineFirstThenConnects20NodesAFrame()
        {
            var nodes = new List<Node>();
            bool routineEnded = false;
            // Adds one column of five nodes per frame for x 0 to 4, and only marks itself ended on
            // the step after its fifth yield.
            IEnumerator MakeNodes()
            {
                for (int x = 0; x < 5; x++)
                {
                    nodes.AddRange(TestGrid.Nodes(1, 5, x));
                    yield return null;
                }
                routineEnded = true;
            }

            var compute = TilemapGraphComputer.ComputeGraph(MakeNodes(), new Vector3Int(5, 5, 1), nodes);
            int frames = 0;
            // The cap of 100 frames ends the loop if the build never finishes, so the test fails
            // on the frame count instead of hanging.
            for (; compute.keepWaiting && frames < 100; frames++)
            {
                // Until the routine has ended no node may have an edge: connecting must wait until
                // every node exists.
                Assert.True(routineEnded || nodes.TrueForAll(node => node.Edges.Count == 0));
                CoroutineHelper.Update();
                // The frame the routine ends, the first 20 nodes, x 0 to 3, are connected: x 4 is linked only to x 3.
                if (routineEnded && compute.keepWaiting)
                    Assert.Single(nodes.At(4, 0).Edges);
            }

            // Seven frames: five that each yield a column, a sixth where the routine ends and the
            // first 20 nodes are connected, and a seventh for the last 5.
            Assert.Equal(7, frames);
            TestGrid.AssertGridLinks(compute.computedGraph, nodes);
        }

        [Fact]
        public void FindPath_GoesRoundBlockedAndDearerNodes()
        {
            var graph = TestGrid.Graph(3, 3, out var nodes);
            Node from = nodes.At(0, 1), middle = nodes.At(1, 1), to = nodes.At(2, 1);
            var path = new NodePath();

            graph.FindPath(path, from, to);
            Assert.Equal(new[] { from, middle, to }, path.Nodes);
            Assert.Equal(2, path.Cost);

            // With the middle blocked the route bends through the row above or below: five nodes
            // and four steps, so a cost of 4.
            middle.BlockNode(true);
            graph.FindPath(path, from, to);
            Assert.Equal(5, path.Nodes.Count);
            Assert.DoesNotContain(middle, path.Nodes);
            Assert.Equal(4, path.Cost);
            middle.BlockNode(false);

            // Through the middle: 2 + 5 = 7 against 2 + 1 + 1 + 1 = 5 round it; the cost stays unmodified.
            middle.ModifyWeight(new WeightModifier(5f), true);
            from.ModifyWeight(new WeightModifier(2f), true);
            graph.FindPath(path, from, to);
            Assert.Equal(5, path.Nodes.Count);
            Assert.DoesNotContain(middle, path.Nodes);
            Assert.Equal(4, path.Cost);

            // With the target blocked there is no route: the path comes back empty with cost 0
            // rather than failing.
            to.BlockNode(true);
            graph.FindPath(path, from, to);
            Assert.Empty(path.Nodes);
            Assert.Equal(0, path.Cost);
        }

        [Fact]
        public void MinHeap_RemovesTheLeastDistanceAlsoAfterSetDistance()
        {
            var heap = new MinHeap(2);
            var nodes = TestGrid.Nodes(4, 1);
            for (int i = 0; i < 3; i++)
            {
                nodes[i].Distance = 5 + i;
                heap.Add(nodes[i]);
            }

            // Lowering nodes[2] to 1 must move it to the top; nodes[3] was never added, so
            // SetDistance on it must neither add it nor change the top, and the count stays 3.
            nodes[2].Distance = 1;
            heap.SetDistance(nodes[2]);
            nodes[3].Distance = 0;
            heap.SetDistance(nodes[3]);

            Assert.Equal(3, heap.Count);
            Assert.Same(nodes[2], heap.Peek());
            Assert.Equal(new[] { nodes[2], nodes[0], nodes[1] }, new[] { heap.Remove(), heap.Remove(), heap.Remove() });
            // Removing from an empty heap throws InvalidOperationException rather than giving
            // null.
            Assert.Throws<System.InvalidOperationException>(() => heap.Remove());
        }
    }
}
