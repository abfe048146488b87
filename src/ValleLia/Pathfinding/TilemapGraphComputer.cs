/*
 * Builds and queries grid graphs whose nodes sit on integer tile coordinates, with y+ as north and
 * z as a layer. AsyncComputeGraph runs an optional node-producing routine and then links every
 * node to its four orthogonal neighbours a few nodes per frame before building a DijkstraGraph.
 * ComputeGraphImmediate drives the same routine by hand. Neighbour lookups go through the static
 * coordinate tables on Node, filtered by a hash set of the graph's members. Frontier helpers find
 * node pairs at Distance 1 between two graphs so they can be linked or merged. Direction and
 * alignment helpers turn coordinate differences into EDirection values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools;
using UnityEngine;
using UnityEngine.Tilemaps;
namespace Rentetor.ValleLia.Pathfinding
{
    public static class TilemapGraphComputer
    {
        /// <summary>
        /// Clockwise from north.
        /// </summary>
        public readonly static EDirection[] AllDirections = new EDirection[4]
    {
        EDirection.North, EDirection.East, EDirection.South, EDirection.West
    };
        static Vector3Int NorthOffset { get => new Vector3Int(0, 1, 0); }
        static Vector3Int EastOffset { get => new Vector3Int(1, 0, 0); }
        static Vector3Int SouthOffset { get => new Vector3Int(0, -1, 0); }
        static Vector3Int WestOffset { get => new Vector3Int(-1, 0, 0); }
        /// <summary>
        /// Any value other than the four cardinals, such as None, gives a zero offset.
        /// </summary>
        public static Vector3Int GetCoordinatesOffset(EDirection direction) => direction switch
        {
            EDirection.North => NorthOffset,
            EDirection.East => EastOffset,
            EDirection.South => SouthOffset,
            EDirection.West => WestOffset,
            _ => Vector3Int.zero,
        };
        /// <summary>
        /// For example West with distance 3 gives (-3, 0, 0).
        /// </summary>
        public static Vector3Int GetCoordinatesOffset(EDirection direction, int distance) => distance * GetCoordinatesOffset(direction);
        /// <summary>
        /// Scales the unit step by the size along each axis, so size (2, 3, 1) with South gives (0,
        /// -3).
        /// </summary>
        public static Vector2Int GetOffset(Vector3Int size, EDirection direction)
        {
            Vector3Int coordinatesOffset = GetCoordinatesOffset(direction);
            return new Vector2Int(coordinatesOffset.x * size.x, coordinatesOffset.y * size.y);
        }
        /// <summary>
        /// North and East steps are scaled by prev's size, all other directions by neighbour's
        /// size; with prev (2, 2, 1) and neighbour (3, 1, 1), East gives (2, 0) and West gives (-3,
        /// 0).
        /// </summary>
        public static Vector2Int GetOffset(Vector3Int prev, Vector3Int neighbour, EDirection direction)
        {
            Vector3Int sizeReference = direction switch
            {
                EDirection.North => prev,
                EDirection.East => prev,
                _ => neighbour,
            };
            Vector3Int coordinatesOffset = GetCoordinatesOffset(direction);
            return new Vector2Int(coordinatesOffset.x * sizeReference.x, coordinatesOffset.y * sizeReference.y);
        }
        /// <summary>
        /// The axis with the larger magnitude wins and ties go vertical: (3, -1) is East, (2, 2) is
        /// North, (-2, -2) is South.
        /// </summary>
        public static EDirection GetDirection(Vector2Int coordinate)
        {
            if (coordinate == Vector2Int.zero)
                return EDirection.None;
            if (Mathf.Abs(coordinate.x) > Mathf.Abs(coordinate.y))
            {
                if (coordinate.x < 0)
                    return EDirection.West;
                return EDirection.East;
            }
            if (coordinate.y < 0)
                return EDirection.South;
            return EDirection.North;
        }
        /// <param name="size">There are width, height, and depth; for a top-down tilemap, you would pass z as 1.</param>
        public static AsyncComputeGraph ComputeGraph(IEnumerator computeNodesRoutine, Vector3Int size, List<Node> nodes) => new AsyncComputeGraph(computeNodesRoutine, size, nodes);
        /// <summary>No coroutine used.</summary>
        /// <inheritdoc cref="ComputeGraph(IEnumerator, Vector3Int, List{Node})"/>
        public static DijkstraGraph ComputeGraphImmediate(Vector3Int size, List<Node> nodes)
        {
            // A null routine makes Run skip straight to edge building.
            AsyncComputeGraph compute = ComputeGraph(null, size, nodes);
            // Steps the routine by hand until it finishes, capped at 10000 steps; computedGraph is
            // only set at the end of Run, so it is still null if the cap is reached first.
            for (int i = 0; compute.keepWaiting && i < 10000; i++)
                compute.MoveNextManual();
            return compute.computedGraph;
        }
        /// <summary>
        /// Links every pair of nodes at Distance 1 across the two graphs with a weight-1 edge in
        /// each direction, adds those edges to graph1, then merges graph2 into graph1.
        /// </summary>
        public static void ConnectGraphs(DijkstraGraph graph1, DijkstraGraph graph2)
        {
            ComputeFrontiers(graph1, graph2, out NodeList f1, out NodeList f2);
            using (f1)
                using (f2)
                    for (int i = 0, count = f1.List.Count; i < count; i++)
                    {
                        Node n1 = f1[i];
                        Node n2 = f2[i];
                        if (!n1.CanConnect(n2))
                            throw new Exception($"Trying to connect {n1} and {n2}");
                        graph1.Edges.Add(n1.Connect(n2, 1f));
                        graph1.Edges.Add(n2.Connect(n1, 1f));
                    }
            graph1.Add(graph2);
        }
        /// <summary>
        /// Copies the matched pairs into the caller's lists in the same order, so frontier1[k] and
        /// frontier2[k] stay paired; repeated nodes are kept.
        /// </summary>
        public static void FillFrontier(DijkstraGraph graph1, DijkstraGraph graph2, List<Node> frontier1, List<Node> frontier2)
        {
            ComputeFrontiers(graph1, graph2, out NodeList f1, out NodeList f2);
            using (f1)
                using (f2)
                {
                    frontier1.AddRange(f1.List);
                    frontier2.AddRange(f2.List);
                }
        }
        /// <param name="graph1">The graph regrouping all nodes to add the frontier to.</param>
        /// <param name="direction">Computing the frontier from this direction.</param>
        /// <param name="frontier">The frontier to fill when providing later on another graph.</param>
        public static void FillFrontier(List<Node> graph1, EDirection direction, List<Node> frontier)
        {
            GetBounds(graph1, out int x1Min, out int x1Max, out int y1Min, out int y1Max);
            using (NodeList f1 = NodeList.Get())
            {
                // No anchors are passed, so the frontier is the row or column on the graph's outer
                // edge: with x from 0 to 4, East selects the nodes at x == 4. Only p1 is used
                // here.
                GetFrontiersPredicate(direction, x1Min, x1Max, y1Min, y1Max, null, null, out Predicate<Node> p1, out Predicate<Node> p2);
                FillFrontier(graph1, f1, p1);
                // Nulls and nodes already present in frontier are skipped, so calling this for
                // several graphs builds up one list.
                frontier.AddRangeNotNullNoDuplicate(f1);
            }
        }
        /// <returns>Returns a Vector3Int instead of a Vector2Int, because we need to check two grid layout above and below if the given tilemap is using isometry grid layout.</returns>
        public static Vector3Int GetNodeTilePosition(Tilemap tilemap, Node node) => tilemap.WorldToCell(node.Position + Vector3.up * tilemap.transform.localPosition.y);
        public static Vector3Int GetNodeTilePosition(Grid grid, Node node) => grid.WorldToCell(node.Position);
        public static Node GetNeighbour(DijkstraGraph graph, Node node, EDirection direction) => GetNeighbour(graph.Hashset, node, direction);
        public static Node GetNeighbour(HashSet<Node> graph, Node node, EDirection direction) => GetNeighbour(graph, node, direction, 1);
        public static Node GetNeighbour(List<Node> graph, Node node, EDirection direction, int distance)
        {
            // The pooled hash set only lives for this one lookup, so a list is rebuilt into a set
            // on every call.
            using (graph.PoolHash(out HashSet<Node> hashGraph))
                return GetNeighbour(hashGraph, node, direction, distance);
        }
        public static Node GetNeighbour(HashSet<Node> graph, Node node, EDirection direction, int distance)
        {
            return GetNeighbour(graph, node, GetCoordinatesOffset(direction) * distance);
        }
        /// <summary>
        /// Provide the coordinates of the node grid to get in the hashset.
        /// </summary>
        /// <returns>The prioritized node returned, following the offset.</returns>
        internal static Node GetNeighbour(HashSet<Node> graph, Node node, Vector3Int offset)
        {
            if (node == null)
                return null;
            Vector3Int coordinatesToCheck = node.Coordinates + offset;
            // First pass: the first node registered at the exact 3D coordinate that also belongs
            // to graph wins.
            if (Node.NodesAtCoordinate.TryGetValue(coordinatesToCheck, out List<Node> nodes) && !nodes.IsNullOrEmpty())
                foreach (Node candidate in nodes)
                    if (graph.Contains(candidate))
                        return candidate;
            // If for some reason we did not find the exact node, we then prioritize the node with the closest z posiion !
            if (!Node.NodesAt2DCoordinate.TryGetValue((Vector2Int)coordinatesToCheck, out nodes))
                return null;
            Node best = null;
            foreach (Node candidate in nodes)
                if (graph.Contains(candidate))
                    if (best == null)
                        best = candidate;
                    else if (Mathf.Abs(candidate.Coordinates.z - coordinatesToCheck.z) < Mathf.Abs(best.Coordinates.z - coordinatesToCheck.z))
                        best = candidate;
            return best;
        }
        /// <summary>
        /// Only x and y count. The same cell gives None, and any diagonal or longer gap such as (1,
        /// 1) or (2, 0) throws.
        /// </summary>
        public static EDirection DirectionTo(Node from, Node to)
        {
            Vector3Int direction = to.Coordinates - from.Coordinates;
            direction.Set(direction.x, direction.y, 0);
            if (direction == NorthOffset)
                return EDirection.North;
            else if (direction == EastOffset)
                return EDirection.East;
            else if (direction == SouthOffset)
                return EDirection.South;
            else if (direction == WestOffset)
                return EDirection.West;
            else if (direction == Vector3Int.zero)
                return EDirection.None;
            throw new ArgumentException($"{from} and {to} are not neighbours");
        }
        /// <summary>
        /// True when the nodes share a row or a column at any distance; the same cell gives zero
        /// for both differences and fails the xDif != yDif check.
        /// </summary>
        public static bool AreAligned(Node from, Node to)
        {
            if (from == null || to == null)
                return false;
            int xDif = to.Coordinates.x - from.Coordinates.x;
            int yDif = to.Coordinates.y - from.Coordinates.y;
            return (xDif == 0 || yDif == 0) && xDif != yDif;
        }
        public static bool AreAligned(Node a, Node b, Node c)
        {
            // All three nodes must be non-null and distinct.
            if (a == null || b == null || c == null || a == b || a == c || b == c)
                return false;
            return AreAligned(a.x, a.y, b.x, b.y, c.x, c.y);
        }
        /// <summary>https://www.geeksforgeeks.org/program-check-three-points-collinear/</summary>
        public static bool AreAlignedNoDirection(int aX, int aY, int bX, int bY, int cX, int cY) => (aY - bY) * (aX - cX) == (aY - cY) * (aX - bX);
        /// <summary>
        /// True only when a to b and b to c are both non-zero axis-aligned steps heading the same
        /// way. For a (0, 0) and b (0, 2), c (0, 5) passes; c (0, 1) reverses and c (3, 2) turns,
        /// and both fail.
        /// </summary>
        public static bool AreAligned(int aX, int aY, int bX, int bY, int cX, int cY)
        {
            int iDiffX = bX - aX;
            int iDiffY = bY - aY;
            if (!((iDiffX == 0 || iDiffY == 0) && iDiffX != iDiffY))
                return false;
            int fDiffX = cX - bX;
            int fDiffY = cY - bY;
            if (!((fDiffX == 0 || fDiffY == 0) && fDiffX != fDiffY))
                return false;
            // A positive or negative step from a to b must be followed by a step of the same sign
            // on that axis; a zero or opposite step there means a turn or a reversal.
            if ((iDiffX > 0 && fDiffX <= 0) || (iDiffY > 0 && fDiffY <= 0)
     || (iDiffX < 0 && fDiffX >= 0) || (iDiffY < 0 && fDiffY >= 0))
                return false;
            return true;
        }
        /// <summary>Used for prioritization.</summary>
        public static EDirection DirectionToNotAligned(Node from, Node to)
        {
            int xDif = to.Coordinates.x - from.Coordinates.x;
            int yDif = to.Coordinates.y - from.Coordinates.y;
            if (Mathf.Abs(xDif) > Mathf.Abs(yDif))
            {
                if (xDif <= 0)
                    return EDirection.West;
                else
                    return EDirection.East;
            }
            else
            {
                if (yDif <= 0)
                    return EDirection.South;
                else
                    return EDirection.North;
            }
        }
        /// <summary>
        /// Tries the four cardinal neighbours of origin among nodes and links each one found in
        /// both directions. Only new edges are appended to createdEdges.
        /// </summary>
        public static void ConnectEdges(Node origin, List<Node> nodes, List<Edge> createdEdges)
        {
            using (nodes.PoolHash(out HashSet<Node> hashNodes))
            {
                TryConnect(origin, EDirection.North, hashNodes, createdEdges);
                TryConnect(origin, EDirection.East, hashNodes, createdEdges);
                TryConnect(origin, EDirection.South, hashNodes, createdEdges);
                TryConnect(origin, EDirection.West, hashNodes, createdEdges);
            }
        }
        private static void TryConnect(Node origin, EDirection direction, HashSet<Node> nodes, List<Edge> createdEdges)
        {
            Node neighbour = GetNeighbour(nodes, origin, direction);
            TryConnect(origin, neighbour, createdEdges);
            TryConnect(neighbour, origin, createdEdges);
        }
        private static void TryConnect(Node origin, Node neighbour, List<Edge> createdEdges)
        {
            if (neighbour == null || origin == null)
                return;
            // An existing edge from origin to neighbour stops the step, so when the neighbour is
            // visited later the link is not duplicated.
            foreach (Edge previousEdge in origin.Edges)
                if (previousEdge.To == neighbour)
                    return;
            if (neighbour != null)
                createdEdges.Add(origin.Connect(neighbour, 1f));
        }
        /// <summary>
        /// Compares every node of graph1 with every node of graph2. The pooled lists are returned
        /// to the caller, who must dispose of both.
        /// </summary>
        private static void ComputeFrontiers(DijkstraGraph graph1, DijkstraGraph graph2, out NodeList frontier1, out NodeList frontier2)
        {
            frontier1 = NodeList.Get();
            frontier2 = NodeList.Get();
            foreach (Node n1 in graph1.Nodes)
            {
                foreach (Node n2 in graph2.Nodes)
                {
                    if (n1.Distance(n2) != 1)
                        continue;
                    frontier1.List.Add(n1);
                    frontier2.List.Add(n2);
                }
            }
        }
        /// <summary>
        /// With an empty list the min and max values stay at int.MaxValue and int.MinValue.
        /// </summary>
        private static void GetBounds(List<Node> graph, out int x1Min, out int x1Max, out int y1Min, out int y1Max)
        {
            x1Min = int.MaxValue;
            x1Max = int.MinValue;
            y1Min = int.MaxValue;
            y1Max = int.MinValue;
            foreach (Node node in graph)
            {
                x1Min = Mathf.Min(x1Min, node.Coordinates.x);
                x1Max = Mathf.Max(x1Max, node.Coordinates.x);
                y1Min = Mathf.Min(y1Min, node.Coordinates.y);
                y1Max = Mathf.Max(y1Max, node.Coordinates.y);
            }
        }
        [SuppressMessage("Style", "IDE0060:Supprimer le paramètre inutilisé", Justification = "<En attente>")]
        private static void GetFrontiersPredicate(
            EDirection direction,
            int x1Min, int x1Max, int y1Min, int y1Max,
            List<Node> g1Anchors, List<Node> g2Anchors,
            out Predicate<Node> p1, out Predicate<Node> p2)
        {
            p1 = null;
            p2 = null;
            // A non-null first anchor of graph1 replaces the matching bound before the lambdas
            // capture it.
            Node anchor1 = g1Anchors.SafeGet(0);
            Node anchor2 = g2Anchors.SafeGet(0);
            switch (direction)
            {
                // p1 matches graph1's edge column or row, and p2 matches the one just outside it
                // in that direction: for East with x1Max 4, p1 is x == 4 and p2 is x == 5.
                case EDirection.East:
                    if (anchor1 != null) x1Max = anchor1.Coordinates.x;
                    p1 = n => n.Coordinates.x == x1Max;
                    p2 = n => n.Coordinates.x == x1Max + 1;
                    break;
                case EDirection.North:
                    if (anchor1 != null) y1Max = anchor1.Coordinates.y;
                    p1 = n => n.Coordinates.y == y1Max;
                    p2 = n => n.Coordinates.y == y1Max + 1;
                    break;
                case EDirection.West:
                    if (anchor1 != null) x1Min = anchor1.Coordinates.x;
                    p1 = n => n.Coordinates.x == x1Min;
                    p2 = n => n.Coordinates.x == x1Min - 1;
                    break;
                case EDirection.South:
                    if (anchor1 != null) y1Min = anchor1.Coordinates.y;
                    p1 = n => n.Coordinates.y == y1Min;
                    p2 = n => n.Coordinates.y == y1Min - 1;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Appends matches in the list's order and does not clear frontier first.
        /// </summary>
        private static void FillFrontier(List<Node> graph, NodeList frontier, Predicate<Node> predicate)
        {
            foreach (Node node in graph)
                if (predicate(node))
                    frontier.List.Add(node);
        }
        /// <summary>
        /// Both nodes must be non-null and at Distance 1, the same test ComputeFrontiers uses to
        /// pair them.
        /// </summary>
        private static bool CanConnect(this Node n1, Node n2) => n1 != null && n2 != null && n1.Distance(n2) == 1;
        /// <summary>
        /// A yield instruction that waits for the graph to be built; the coroutine is started in
        /// the constructor, and computedGraph is set once Run completes.
        /// </summary>
        public class AsyncComputeGraph : CustomYieldInstruction
        {
            private WaitForRentetorCoroutine _routine = null;
            public DijkstraGraph computedGraph;
            public AsyncComputeGraph(IEnumerator computeNodesRoutine, Vector3Int size, List<Node> nodes) =>
                this._routine = CoroutineHelper.StartCoroutine(Run(computeNodesRoutine, size, nodes));
            /// <summary>
            /// Becomes false once MoveNextManual clears the routine, or when no routine was
            /// created.
            /// </summary>
            public override bool keepWaiting => this._routine?.keepWaiting ?? false;
            /// <summary>
            /// Advances one step; when the routine reports it is finished, it is disposed and
            /// cleared so keepWaiting turns false.
            /// </summary>
            public void MoveNextManual()
            {
                if (this._routine?.Routine?.MoveNext() ?? false)
                    return;
                this._routine?.Dispose();
                this._routine = null;
            }
            private IEnumerator Run(IEnumerator computeNodesRoutine, Vector3Int size, List<Node> nodes)
            {
                // The node-producing routine, if any, is waited on in full before any edges are
                // made.
                yield return computeNodesRoutine;
                int i = 0, step = 20;
                List<Edge> edges = new List<Edge>(1000);
                foreach (Node node in nodes)
                {
                    ConnectEdges(node, nodes, edges);
                    // Yields a frame after every 20 connected nodes so large graphs spread the
                    // work across frames.
                    if (++i >= step)
                    {
                        i = 0;
                        yield return null;
                    }
                }
                // Every node's own edge list is appended as well, after the newly created edges.
                foreach (Node node in nodes)
                    edges.AddRange(node.Edges);
                // Only the x and y of size are passed to the graph.
                computedGraph = new DijkstraGraph(nodes, edges, new Vector2Int(size.x, size.y));
            }
        }
    }
}
