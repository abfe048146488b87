/*
 * Tests the node's own rules and the grid geometry around it: blocking and connexions, elevation
 * and the three static coordinate lookups, directions and alignment, queries over sets of nodes,
 * zones, snap-axis matching, screen rects through an orthographic camera and the cell under a
 * node. Several tests place their nodes at an x offset of their own (20, 30, 40, 43, 50, 60),
 * which keeps them apart in the static lookups that all nodes share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

namespace Rentetor.ValleLia.Pathfinding.Tests
{
    public class NodeTests
    {
        /// <summary>
        /// True only when the node is found in each of the three lookups, by current, base and 2D
        /// coordinates; one missing entry makes it false.
        /// </summary>
        static bool Listed(Node node)
            => Node.NodesAtCoordinate[node.Coordinates].Contains(node)
            && Node.NodesAtBaseCoordinate[node.BaseCoordinates].Contains(node)
            && Node.NodesAt2DCoordinate[(Vector2Int)node.Coordinates].Contains(node);

        [Fact]
        public void NodeState_BlocksEdgesAndFollowsTheCoordinateLookups()
        {
            // Two linked nodes at x 20 and 21, y 0.
            TestGrid.Graph(2, 1, out var nodes, 20);
            Node node = nodes[0], other = nodes[1];

            other.BlockNode(true);
            // The bool tells whether blocked edges count: with false the edge into the blocked
            // node is not found, with true it is found and reports Blocked.
            Assert.False(node.TryGetConnexion(other, false, out _));
            Assert.True(node.TryGetConnexion(other, true, out var edge) && edge.Blocked);
            // SetBlocked(false) alone undoes the BlockNode(true) above and makes the edge usable
            // again.
            other.SetBlocked(false);
            Assert.True(node.TryGetConnexion(other, false, out _));

            // An offset of 2 moves Coordinates to z 2 while the base stays at z 0, so the node
            // leaves the lookup at (20, 0, 0); its ElevatedPosition y becomes 0.5.
            node.SetVerticalOffset(2);
            Assert.Equal(new Vector3Int(20, 0, 2), node.Coordinates);
            Assert.Equal(0.5f, node.ElevatedPosition.y);
            Assert.DoesNotContain(node, Node.NodesAtCoordinate[new Vector3Int(20, 0, 0)]);
            // Raising the base by 1 keeps the offset of 2 on top, so z reads 1 + 2 = 3, and the
            // node leaves the base lookup at z 0.
            node.ChangeElevationPermanently(1);
            Assert.Equal(new Vector3Int(20, 0, 1), node.BaseCoordinates);
            Assert.Equal(3, node.z);
            Assert.DoesNotContain(node, Node.NodesAtBaseCoordinate[new Vector3Int(20, 0, 0)]);
            Assert.True(Listed(node));
            // Only x and y are compared: z 9 still matches the node at (20, 0).
            Assert.True(node.Check2DCoordinates(new Vector3Int(20, 0, 9)));

            // Deactivate takes the node out of all three lookups and makes it unreachable;
            // Reactivate undoes both.
            node.Deactivate();
            Assert.True(node.Unreachable);
            Assert.False(Listed(node));
            node.Reactivate();
            Assert.True(Listed(node));
            Assert.False(node.Unreachable);

            var removed = new List<Edge>();
            // The temporary edge from other to node sits beside the ordinary one;
            // RemoveEdgesToAndFill removes both into the list, so it holds 2 and both edge lists
            // end empty.
            other.TempConnect(node);
            other.RemoveEdgesToAndFill(node, removed);
            Assert.Equal(2, removed.Count);
            Assert.Empty(other.Edges);
            Assert.Empty(other.TempEdges);
        }

        [Fact]
        public void GridGeometry_FollowsTheDirectionsAndOffsets()
        {
            var graph = TestGrid.Graph(3, 3, out var nodes);
            Node center = nodes.At(1, 1), north = nodes.At(1, 2), corner = nodes.At(2, 2);
            // Placed at (9, 9, 2), outside the grid, only for the elevation and vector checks.
            var high = new Node(new Vector3(9, 9), new Vector3Int(9, 9, 2));

            Assert.Same(north, TilemapGraphComputer.GetNeighbour(graph, center, EDirection.North));
            Assert.Same(nodes.At(1, 0), TilemapGraphComputer.GetNeighbour(nodes, center, EDirection.South, 1));
            Assert.Same(nodes.At(2, 1), center.Neighbour(graph, EDirection.East));
            Assert.Same(nodes.At(0, 0), center.DistantNeighbour(graph, new Vector3Int(-1, -1, 0)));
            // Two steps west of x 1 is x -1, outside the grid, so the answer is null.
            Assert.Null(center.DistantNeighbour(graph, EDirection.West, 2));

            Assert.Equal(EDirection.North, center.DirectionTo(north));
            Assert.Equal(EDirection.South, center.DirectionFrom(north));
            Assert.Equal(EDirection.None, center.DirectionTo(center));
            // For unaligned offsets the axis with the larger size wins: (2, 1) gives East and (-3,
            // 1) West; on a tie, as (-1, -1) or (1, -1), the y axis wins and gives South.
            Assert.Equal(EDirection.East, nodes.At(0, 0).DirectionToNotAligned(nodes.At(2, 1)));
            Assert.Equal(EDirection.South, corner.DirectionToNotAligned(nodes.At(1, 1)));
            Assert.Equal(EDirection.West, TilemapGraphComputer.GetDirection(new Vector2Int(-3, 1)));
            Assert.Equal(EDirection.South, TilemapGraphComputer.GetDirection(new Vector2Int(1, -1)));
            Assert.Equal(EDirection.None, TilemapGraphComputer.GetDirection(Vector2Int.zero));
            // With one size, West moves by minus its width, 4; with two sizes, North moves by the
            // first's height, 3, and South by minus the second's height, 5.
            Assert.Equal(new Vector3Int(0, 2, 0), TilemapGraphComputer.GetCoordinatesOffset(EDirection.North, 2));
            Assert.Equal(new Vector2Int(-4, 0), TilemapGraphComputer.GetOffset(new Vector3Int(4, 3, 1), EDirection.West));
            Assert.Equal(new Vector2Int(0, 3), TilemapGraphComputer.GetOffset(new Vector3Int(4, 3, 1), new Vector3Int(2, 5, 1), EDirection.North));
            Assert.Equal(new Vector2Int(0, -5), TilemapGraphComputer.GetOffset(new Vector3Int(4, 3, 1), new Vector3Int(2, 5, 1), EDirection.South));

            // A node is never aligned with itself, and a diagonal node such as the corner is not
            // aligned either.
            Assert.True(center.IsAligned(north));
            Assert.False(center.IsAligned(corner));
            Assert.False(center.IsAligned(center));
            Assert.True(nodes.At(1, 0).AreAligned(center, north));
            Assert.False(nodes.At(0, 1).AreAligned(center, north));
            Assert.False(TilemapGraphComputer.AreAligned(0, 0, 1, 0, 0, 0));
            // The six ints read as three x, y points: (0, 0), (1, 1) and (3, 3) lie on one line,
            // (3, 2) does not.
            Assert.True(TilemapGraphComputer.AreAlignedNoDirection(0, 0, 1, 1, 3, 3));
            Assert.False(TilemapGraphComputer.AreAlignedNoDirection(0, 0, 1, 1, 3, 2));
            // Only the side neighbours count: the diagonal corner is not a neighbour.
            Assert.True(center.IsNeighbour(north));
            Assert.False(center.IsNeighbour(corner));

            // Distance counts grid steps, 1 + 1 = 2 from (0, 0) to (1, 1); given a direction it
            // counts only along that axis, so East to (1, 2) is 1.
            Assert.Equal(2, nodes.At(0, 0).Distance(nodes.At(1, 1)));
            Assert.Equal(1, nodes.At(0, 0).Distance(nodes.At(1, 2), EDirection.East));
            // Each component comes out as the size of the difference: (9 - 8, |9 - 10|, 2 - 0)
            // gives (1, 1, 2).
            Assert.Equal(new Vector3Int(1, 1, 2), high.Vector(new Node(new Vector3(8, 10), new Vector3Int(8, 10, 0))));
            Assert.Equal(2, center.ElevationDeltaTo(high));
            Assert.Equal(-2, center.ElevationDeltaFrom(high));
        }

        [Fact]
        public void GridRules_NearestZNeighbourAndNoDirectionToFarNodes()
        {
            // low is at z 0; far and near both stand one step east at x 31, at z 3 and z 1.
            var low = new Node(new Vector3(30, 0), new Vector3Int(30, 0, 0));
            var far = new Node(new Vector3(31, 0), new Vector3Int(31, 0, 3));
            var near = new Node(new Vector3(31, 0), new Vector3Int(31, 0, 1));

            // Among nodes east of low the one with the nearest z wins; far alone is still taken
            // despite its z gap of 3; with no node east the answer is null.
            Assert.Same(near, TilemapGraphComputer.GetNeighbour(new HashSet<Node> { low, far, near }, low, EDirection.East));
            Assert.Same(far, TilemapGraphComputer.GetNeighbour(new HashSet<Node> { low, far }, low, EDirection.East));
            Assert.Null(TilemapGraphComputer.GetNeighbour(new HashSet<Node> { low }, low, EDirection.East));
            // (32, 1) lies on no line through (30, 0), so asking for a direction throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => low.DirectionTo(new Node(new Vector3(32, 1), new Vector3Int(32, 1))));
        }

        [Fact]
        public void NodeSetQueries_FindTheNodesAsked()
        {
            var graph = TestGrid.Graph(3, 2, out var nodes);
            Node origin = nodes.At(0, 0), far = nodes.At(2, 1);
            var path = new NodePath();
            graph.FindPath(path, origin, far);

            // The mean of x 0, 1, 2 is 1 and of y 0, 1 is 0.5.
            Assert.Equal(new Vector3(1f, 0.5f), nodes.Barycentre());
            Assert.Same(far, nodes.GetFarthestInRange(origin));
            Assert.Same(origin, nodes.GetSouthCorner());
            Assert.True(far.Match2D(new Node(new Vector3(2, 1), new Vector3Int(2, 1, 4))));
            // The size is the span of the coordinates, max minus min, so the 3 by 2 grid gives (2,
            // 1, 0), not its tile count.
            Assert.Equal(new BoundsInt(0, 0, 0, 2, 1, 0), nodes.GetBounds());
            // After FindPath, far holds the distance the search reached it with: 3 steps from (0,
            // 0) to (2, 1).
            Assert.Equal(3f, far.GetComputedDistance());

            var atPosition = new List<Node>();
            nodes.FillNodesAtPosition(new Vector3(1.2f, 0.1f), atPosition, 1f);
            Assert.Equal(new[] { nodes.At(1, 0) }, atPosition);
            // The pooled results are given back when each using block ends, so they are only read
            // inside it.
            using (nodes.PoolNodesAtPosition(far, out var onList))
                Assert.Equal(new[] { far }, onList);
            using (graph.Hashset.PoolNodesAtPosition(far.ElevatedPosition, out var onSet))
                Assert.Equal(new[] { far }, onSet);

            var sorted = new List<Node> { far, nodes.At(0, 1), origin };
            // Ordered by x, then y: (0, 0), (0, 1), (2, 1).
            sorted.Sort(NodeExtensions.XYZCoordinateComparison);
            Assert.Equal(new[] { origin, nodes.At(0, 1), far }, sorted);
            // Raised by 1, far sorts first by descending elevation; the offset is set back so the
            // checks below see it at z 0.
            far.SetVerticalOffset(1);
            sorted.Sort(Node.DescendingElevationComparison);
            Assert.Same(far, sorted[0]);
            far.SetVerticalOffset(0);

            // AllEdges gives the ordinary edges followed by the temporary one, and TryGetEdgeTo
            // does not find far, which only the temporary edge joins.
            var temp = origin.TempConnect(far);
            Assert.Equal(new List<Edge>(origin.Edges) { temp }, origin.AllEdges());
            Assert.True(origin.TryGetEdgeTo(nodes.At(1, 0), out var edge));
            Assert.Same(nodes.At(1, 0), edge.To);
            Assert.False(origin.TryGetEdgeTo(far, out _));
            origin.ClearAllEdges();
            Assert.Empty(origin.Edges);
        }

        [Fact]
        public void GetClosestInRange_TakesTheTargetElseBreaksATieByTheOrigin()
        {
            var nodes = TestGrid.Nodes(3, 2);
            var target = nodes.At(1, 1);
            var range = new List<Node> { nodes.At(0, 1), nodes.At(2, 1) };

            // Both range nodes are one step from the target; with no origin the first listed, (0,
            // 1), wins, and with (2, 0) as origin the one nearer to it, (2, 1), wins.
            Assert.Same(nodes.At(0, 1), target.GetClosestInRange(range));
            Assert.Same(nodes.At(2, 1), nodes.At(2, 0).GetClosestInRange(target, range));
            // A target that is itself in the range is taken; an empty range gives null.
            Assert.Same(target, nodes.GetClosestInRange(target));
            Assert.Null(target.GetClosestInRange(new List<Node>()));
        }

        [Fact]
        public void Zones_AreTheGroupsThatEdgesJoin()
        {
            TestGrid.Graph(2, 1, out var first, 40);
            // x 42 is left empty, so no edge joins the two graphs and each forms a zone of its
            // own.
            TestGrid.Graph(2, 1, out var second, 43);
            var all = new List<Node>(first);
            all.AddRange(second);

            using (all.PoolZones(out var zones))
            {
                Assert.Equal(2, zones.Count);
                Assert.Equal(new[] { second[1], second[0] }, zones[0].List);
                Assert.Equal(new[] { first[1], first[0] }, zones[1].List);
            }
        }

        [Fact]
        public void Match_FollowsTheSnapAxes()
        {
            var nodes = TestGrid.Nodes(2, 2, 60);
            var node = nodes[0];

            // Matching on no axis is never a match, and matching on all axes fails on a z of 1;
            // leaving z out makes it match.
            Assert.False(node.Match(SnapAxis.None, node.Coordinates));
            Assert.True(node.Match(SnapAxis.All, node.Coordinates));
            Assert.False(node.Match(SnapAxis.All, new Vector3Int(60, 0, 1)));
            Assert.True(node.Match(SnapAxis.X | SnapAxis.Y, new Vector3Int(60, 0, 1)));
            // Matching on x alone finds both nodes at x 61, whatever their y and z.
            using (nodes.PoolNodesAt(SnapAxis.X, new Vector3Int(61, 7, 5), out var column))
                Assert.Equal(new[] { nodes[2], nodes[3] }, column);
        }

        [Fact]
        public void ScreenRects_FallThroughTheCamera()
        {
            var node = new Node(new Vector3(2f, 3f), new Vector3Int(2, 3));
            var other = new Node(new Vector3(-2f, -3f), new Vector3Int(-2, -3));
            var camera = new Camera { orthographicSize = 5f, aspect = 1f };
            var screen = new Rect(Vector2.zero, new Vector2(200f, 100f));

            // The node's rect is 1 wide and 0.5 high around (2, 3).
            AssertRect(node.GetRect(), 1.5f, 2.75f, 2.5f, 3.25f);
            // Each corner goes through the camera: x 1.5 gives 1.5 / (2 × 5 × 1) + 0.5 = 0.65 of
            // the viewport, 130 of the 200-pixel width; y 2.75 gives 0.775, 77.5 of the 100-pixel
            // height.
            AssertRect(node.GetScreenPositionRect(camera, screen), 130f, 77.5f, 150f, 82.5f);
            // The rect for a set holds every node's rect: other's corner (-2.5, -3.25) gives (50,
            // 17.5).
            AssertRect(new List<Node> { node, other }.GetScreenPositionRect(camera, screen), 50f, 17.5f, 150f, 82.5f);
        }

        static void AssertRect(Rect rect, float xMin, float yMin, float xMax, float yMax)
            => Assert.Equal(new[] { xMin, yMin, xMax, yMax }, new[] { rect.min.x, rect.min.y, rect.max.x, rect.max.y }, (a, b) => MathF.Abs(a - b) < 1e-3f);

        [Fact]
        public void GetNodeTilePosition_GivesTheCellUnderTheNode()
        {
            var node = new Node(new Vector3(2.5f, 3.2f), new Vector3Int(2, 3));
            var grid = new Grid();
            grid.transform.position = new Vector3(1f, 1f);
            var tilemap = new Tilemap();
            tilemap.transform.localPosition = new Vector3(0f, 0.5f);

            // The grid stands at (1, 1), so (2.5, 3.2) is (1.5, 2.2) from it and floors to cell
            // (1, 2).
            Assert.Equal(new Vector3Int(1, 2, 0), TilemapGraphComputer.GetNodeTilePosition(grid, node));
            Assert.Equal(new Vector3Int(2, 3, 0), TilemapGraphComputer.GetNodeTilePosition(tilemap, node));
        }
    }
}
