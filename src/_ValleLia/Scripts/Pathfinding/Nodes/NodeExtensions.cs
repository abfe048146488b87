/*
 * Extension helpers for Node tile-graph nodes. Direction, neighbour and alignment queries forward
 * to TilemapGraphComputer. Distances are worked out here from integer Coordinates. Other helpers
 * manage edges, pick nodes from ranges, build bounds and screen rects, and group nodes into
 * connected zones. Methods returning PoolableList hand back a pooled handle whose list comes out
 * through an out parameter; the caller is expected to dispose the handle, typically with using.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools;
using UnityEngine;

namespace Rentetor.ValleLia.Pathfinding
{
	public static class NodeExtensions
	{
		// Direction
		public static EDirection DirectionTo(this Node from, Node to)
		{
			return TilemapGraphComputer.DirectionTo(from, to);
		}
		
		/// <summary>
		/// Only swaps the argument roles, so a.DirectionFrom(b) is b.DirectionTo(a).
		/// </summary>
		public static EDirection DirectionFrom(this Node to, Node from)
		{
			return from.DirectionTo(to);
		}
		
		public static EDirection DirectionToNotAligned(this Node from, Node to)
		{
			return TilemapGraphComputer.DirectionToNotAligned(from, to);
		}
		
		public static EDirection DirectionFromNotAligned(this Node to, Node from)
		{
			return from.DirectionToNotAligned(to);
		}
		
		public static Node Neighbour(this Node node, DijkstraGraph graph, EDirection direction)
		{
			return TilemapGraphComputer.GetNeighbour(graph, node, direction);
		}
		public static bool IsNeighbour(this Node node, Node other)
		{
			// Distance here counts only x and y, so beyond whatever AreAligned checks, an
			// elevation difference does not stop two nodes from counting as neighbours.
			return TilemapGraphComputer.AreAligned(node, other) && node.Distance(other) == 1;
		}


		public static Vector3Int DistantNeighbourCoordinate(this Vector3Int coordinate, EDirection direction, int distance)
		{
			// The per-direction offset is scaled, e.g. an offset of (1,0,0) with distance 3 adds
			// (3,0,0) to the coordinate.
			return coordinate + TilemapGraphComputer.GetCoordinatesOffset(direction) * distance;
		}
		
		public static Node DistantNeighbour(this Node node, DijkstraGraph graph, EDirection direction, int distance)
		{
			// Unlike Neighbour, this passes graph.Hashset rather than the graph itself.
			return TilemapGraphComputer.GetNeighbour(graph.Hashset, node, direction, distance);
		}
		
		public static Node DistantNeighbour(this Node node, DijkstraGraph graph, Vector3Int orientedOffset)
		{
			return TilemapGraphComputer.GetNeighbour(graph.Hashset, node, orientedOffset);
		}
		
		public static Node DistantNeighbour(this Node node, HashSet<Node> graph, Vector3Int orientedOffset)
		{
			return TilemapGraphComputer.GetNeighbour(graph, node, orientedOffset);
		}
		
		public static Node DistantNeighbour(this Node node, HashSet<Node> graph, EDirection direction, int distance)
		{
			return TilemapGraphComputer.GetNeighbour(graph, node, direction, distance);
		}

		// Computation
		public static int Distance(this Node from, Node to)
		{
			// Manhattan distance on x and y only; z is ignored, e.g. (0,0,5) to (2,-1,0) gives 2 +
			// 1 = 3.
			var deltaX = Mathf.Abs(to.Coordinates.x - from.Coordinates.x);
			var deltaY = Mathf.Abs(to.Coordinates.y - from.Coordinates.y);

			return deltaX + deltaY;
		}

		public static int Distance(this Node from, Node to, EDirection axis)
		{
			// North and South measure along y; West, East and any other value fall through default
			// to x.
			switch (axis)
			{
				case EDirection.North:
				case EDirection.South:
					return Mathf.Abs(to.Coordinates.y - from.Coordinates.y);
				
				default:
				case EDirection.West:
				case EDirection.East:
					return Mathf.Abs(to.Coordinates.x - from.Coordinates.x);
			}
		}

		public static Vector3Int Vector(this Node from, Node to)
		{
			// Every component is an absolute value, so the result carries no sign and a.Vector(b)
			// equals b.Vector(a).
			var deltaX = Mathf.Abs(to.Coordinates.x - from.Coordinates.x);
			var deltaY = Mathf.Abs(to.Coordinates.y - from.Coordinates.y);
			var deltaZ = Mathf.Abs(to.Coordinates.z - from.Coordinates.z);

			return new Vector3Int(deltaX, deltaY, deltaZ);
		}

		public static bool IsAligned(this Node from, Node to)
		{
			return TilemapGraphComputer.AreAligned(from, to);
		}
		public static bool AreAligned(this Node a, Node b, Node c)
		{
			return TilemapGraphComputer.AreAligned(a, b, c);
		}

		public static int ElevationDeltaTo(this Node from, Node to)
		{
			// Signed result: positive when to sits higher than from.
			return to.Coordinates.z - from.Coordinates.z;
		}

		public static int ElevationDeltaFrom(this Node to, Node from)
		{
			return from.ElevationDeltaTo(to);
		}

		/// <summary>
		/// Arithmetic mean of ElevatedPosition, enumerating the sequence once; an empty sequence
		/// returns Vector3.zero instead of dividing by zero.
		/// </summary>
		public static Vector3 Barycentre(this IEnumerable<Node> nodes)
		{
			Vector3 sum = default;
			int count = 0;

			foreach (Node node in nodes)
			{
				sum += node.ElevatedPosition;
				count++;
			}

			if (count == 0)
			{
				return default;
			}

			sum /= count;
			return sum;
		}

		

		// Edge
		public static IEnumerable<Edge> AllEdges(this Node node)
		{
			// Lazily yields the permanent Edges first, then TempEdges.
			foreach (var edge in node.Edges)
			{
				yield return edge;
			}

			foreach (var edge in node.TempEdges)
			{
				yield return edge;
			}
		}

		public static void ClearAllEdges(this Node node)
		{
			// Edges are copied to a pooled list before clearing, because the loop below still
			// needs them to detach the far endpoints; the copy is released when the method
			// returns.
			using var copy = PoolableList<Edge>.Pool(node.Edges);
			
			node.Edges.Clear();

			foreach (var edge in copy.List)
			{
				var other = edge.GetTo();
				// Takes the To end unless it is this node or null, then falls back to From, so the
				// edge is removed from whichever endpoint is the other node. TempEdges are not
				// touched.
				if (other == node || other == null)
				{
					other = edge.GetFrom();
				}

				if (other != null && other != node)
				{
					other.Edges.Remove(edge);
				}
			}
		}

		public static bool TryGetEdgeTo(this Node node, Node to, out Edge edge)
		{
			edge = default;

			if (node == null || to == null)
			{
				return false;
			}
			
			// Only Edges are searched, not TempEdges; the first edge whose To is the target is
			// returned.
			foreach (var e in node.Edges)
			{
				if (e.To != to)
				{
					continue;
				}
				
				edge = e;
				return true;
				
			}

			return false;
		}

		// Misc
		public static Node GetClosestInRange(this Node target, List<Node> range)
		{
			// Passes a null origin, so distance ties keep the earliest node in list order.
			return GetClosestInRange(null, target, range);
		}
		
		public static Node GetClosestInRange(this List<Node> range, Node target)
		{
			return GetClosestInRange(null, target, range);
		}
		
		public static Node GetClosestInRange(this Node origin, Node target, List<Node> range)
		{
			if (target == null || range.IsNullOrEmpty())
			{
				return default;
			}

			// A target already inside the range is returned directly.
			if (range.Contains(target))
			{
				return target;
			}
			
			Node closest = default;
			int bestDist = int.MaxValue;
			int bestOriginDist = int.MaxValue;
			
			foreach (Node node in range)
			{
				int distance = target.Distance(node);
				int originDistance = origin == null ? 0 : origin.Distance(node);
				// With an origin, ties on target distance go to the node nearer the origin. E.g.
				// target (0,0), range A(1,0) and B(0,1), origin (0,2): both are 1 from target, A
				// is 3 from origin, B is 1, so B wins. Strict comparisons keep the first node on a
				// full tie.
				if (distance < bestDist || ( origin != null && distance == bestDist && originDistance < bestOriginDist))
				{
					closest = node;
					bestDist = distance;
					bestOriginDist = originDistance;
				}
			}

			return closest;
		}

		public static float GetComputedDistance(this Node node)
		{
			return node.Distance;
		}

		public static void FillNodesAtPosition(this List<Node> source, Vector3 targetPosition, List<Node> nodes, float maxDist)
		{
			// Vector2.Distance drops the z of both positions. A node exactly at maxDist is still
			// collected while nothing closer has been found; every node sharing the best distance
			// is kept.
			using var bestNodes = PoolableList<Node>.Pool();

			float bestDistance = maxDist;
			foreach (Node node in source)
			{
				float distance = Vector2.Distance(targetPosition, node.ElevatedPosition);

				if (distance < bestDistance)
				{
					bestNodes.List.Clear();
					
					bestNodes.List.Add(node);
					bestDistance = distance;
				}
				else if (distance == bestDistance)
				{
					bestNodes.List.Add(node);
				}
			}

			nodes.AddRangeNotNullNoDuplicate(bestNodes.List);
		}
		
		public static Node GetFarthestInRange(this Node target, List<Node> range)
		{
			return GetFarthestInRange(range, target);
		}
		
		public static Node GetFarthestInRange(this List<Node> range, Node target)
		{
			if (target == null || range.IsNullOrEmpty())
			{
				return default;
			}
			
			Node farthest = default;
			// Strict comparison keeps the first node on ties; unlike GetClosestInRange, a target
			// inside the range gets no special case.
			int bestDist = int.MinValue;
			foreach (Node node in range)
			{
				int distance = target.Distance(node);
				if (distance > bestDist)
				{
					farthest = node;
					bestDist = distance;
				}
			}

			return farthest;
		}
		
		public static Node GetSouthCorner(this List<Node> nodes)
		{
			if (nodes.IsNullOrEmpty())
			{
				return null;
			}

			// A node replaces the current best only if both its x and y are no greater. E.g.
			// [(2,0),(0,2)] gives (2,0) because (0,2) has a larger y, while [(0,2),(2,0)] gives
			// (0,2), so list order decides. An equal later node replaces the earlier one.
			Node bestNode = nodes.SafeGet(0);

			foreach (var node in nodes)
			{
				if (node.Coordinates.x > bestNode.Coordinates.x || node.Coordinates.y > bestNode.Coordinates.y)
				{
					continue;
				}

				bestNode = node;
			}

			return bestNode;
		}

		public static Node FindNodeAt2dCoordinates(this List<Node> nodes, Vector2Int target)
		{
			Node node = null;

			foreach (var n in nodes)
			{
				// Matches on BaseCoordinates rather than Coordinates, returning the first match or
				// null.
				if (n.BaseCoordinates.x != target.x)
				{
					continue;
				}

				if (n.BaseCoordinates.y != target.y)
				{
					continue;
				}

				node = n;
				break;
			}

			return node;
		}

		public static bool Match2D(this Node node, Node other)
		{
			if (node == null || other == null)
			{
				return false;
			}

			return node.Coordinates.Matches2D(other.Coordinates);
		}
		
		/// <summary>
		/// With ground set, z is flattened to 0 before taking extents.
		/// </summary>
		public static BoundsInt GetBounds(this List<Node> nodes, bool ground = false)
	    {
		    if (nodes.IsNullOrEmpty())
		    {
			    return new BoundsInt();
		    }
		    
		    int xMin = int.MaxValue;
		    int yMin = int.MaxValue;
		    int zMin = int.MaxValue;
		    
		    int xMax = int.MinValue;
		    int yMax = int.MinValue;
		    int zMax = int.MinValue;

		    foreach (Node n in nodes)
		    {
			    Vector3Int coord = n.Coordinates;
			    if (ground)
			    {
				    coord.z = 0;
			    }
			    xMin = Mathf.Min(xMin, coord.x);
			    yMin = Mathf.Min(yMin, coord.y);
			    zMin = Mathf.Min(zMin, coord.z);
			    xMax = Mathf.Max(xMax, coord.x);
			    yMax = Mathf.Max(yMax, coord.y);
			    zMax = Mathf.Max(zMax, coord.z);
		    }

		    // Size is max minus min, e.g. x from 2 to 5 gives width 3, and a single node gives
		    // zero size.
		    int width = xMax - xMin;
		    int height = yMax - yMin;
		    int depth = zMax - zMin;

		    return new BoundsInt(xMin, yMin, zMin, width, height, depth);
	    }
		
		/// <summary>
		/// The returned value is just default; the bounds come back through the out parameter.
		/// </summary>
		public static SDisposableDummy GetBounds(this List<Node> nodes, out BoundsInt bounds)
		{
			bounds = nodes.GetBounds();
			return default;
		}

		public static PoolableList<Node> PoolNodesAt(this IEnumerable<Node> nodes, SnapAxis axis, Vector3Int coordinates, out List<Node> nodesAt)
		{
			var pooled = PoolableList<Node>.Pool(out nodesAt);
			foreach (var node in nodes)
			{
				if (node.Match(axis, coordinates))
				{
					nodesAt.Add(node);
				}
			}
			return pooled;
		}

		public static bool Match(this Node node, SnapAxis axis, Vector3Int coordinates)
		{
			// None matches nothing and All compares the whole vector; otherwise every flagged axis
			// must match, e.g. X|Z against (3,7,1) accepts any y with x 3 and z 1.
			if (node == null || axis == SnapAxis.None)
			{
				return false;
			}

			if (axis == SnapAxis.All)
			{
				return node.Coordinates == coordinates;
			}

			bool match = true;
			if (axis.HasFlag(SnapAxis.X))
			{
				match &= node.Coordinates.x == coordinates.x;
			}
			if (axis.HasFlag(SnapAxis.Y))
			{
				match &= node.Coordinates.y == coordinates.y;
			}
			if (axis.HasFlag(SnapAxis.Z))
			{
				match &= node.Coordinates.z == coordinates.z;
			}

			return match;
		}
		
		public static Rect GetRect(this Node node)
		{
			// Starts from a Node.Size rect centred on ElevatedPosition, then passes it through
			// ExpandTo with the same position.
			return new Rect(Vector2.zero, Node.Size)
				.SetPositionByPivot(new Vector2(0.5f, 0.5f), node.ElevatedPosition)
				.ExpandTo(node.ElevatedPosition);
		}

		public static Rect GetScreenPositionRect(this Node node, Camera camera, Rect screen)
		{
			var rect = node.GetRect();

			// Each corner is mapped to viewport space by the camera, then placed inside the screen
			// rect by treating the viewport point as a pivot.
			var min = screen.GetPositionByPivot(camera.WorldToViewportPoint(rect.min));
			var max = screen.GetPositionByPivot(camera.WorldToViewportPoint(rect.max));
			
			return new Rect(min, max - min);
		}

		public static Rect GetScreenPositionRect(this List<Node> nodes, Camera camera, Rect screen)
		{
			if (nodes.IsNullOrEmpty())
			{
				return new Rect();
			}
			
			// The first node's rect seeds the result and each further node's rect is merged into
			// it through Expand.
			Rect rect = nodes.SafeGet(0).GetScreenPositionRect(camera, screen);

			for (int i = 1; i < nodes.Count; i++)
			{
				Rect otherRect = nodes[i].GetScreenPositionRect(camera, screen);
				rect = rect.Expand(otherRect);
			}
			
			return rect;
		}
		
		static Comparison<Node> _XYZCoordinateComparison;

		/// <summary>
		/// The delegate is created on first use and cached, so repeated sorts reuse one instance.
		/// </summary>
		public static Comparison<Node> XYZCoordinateComparison => _XYZCoordinateComparison ??= CoordinateXYZCompare;
		
		/// <summary>
		/// Lexicographic order on BaseCoordinates: x, then y, then z.
		/// </summary>
		public static int CoordinateXYZCompare(Node n1, Node n2)
		{
			Vector3Int coordinates1 = n1.BaseCoordinates;
			Vector3Int coordinates2 = n2.BaseCoordinates;
			int result = coordinates1.x.CompareTo(coordinates2.x);
			if (result != 0)
			{
				return result;
			}
			result = coordinates1.y.CompareTo(coordinates2.y);
			if (result != 0)
			{
				return result;
			}
			return coordinates1.z.CompareTo(coordinates2.z);
		}

		public static PoolableList<PoolableList<Node>> PoolZones(this List<Node> allNodes, out List<PoolableList<Node>> zones)
		{
			// Only the outer list handle is returned; each zone's own pooled handle sits inside
			// zones and is not disposed here.
			var poollist = PoolableList<PoolableList<Node>>.Pool(out zones);
			allNodes.FillZones(zones);
			return poollist;
		}

		public static void FillZones(this List<Node> allNodes, List<PoolableList<Node>> zones)
		{
			if (allNodes.IsNullOrEmpty() || zones == null)
			{
				return;
			}
			
			// Works on a pooled copy so allNodes is left as it was; nodes are removed from the
			// copy as they join a zone.
			using var copy = allNodes.Pool(out var nodes);
			int iterations = 0;
			// The cap limits the loop to 1000 zones; any nodes still in the copy after that join
			// no zone.
			while (!nodes.IsNullOrEmpty() && iterations < 1000)
			{
				iterations++;
				// Each new zone is seeded from the last node still unassigned.
				var node = nodes.Last();
				var nodeGroup = PoolableList<Node>.Pool(out var zone);
				zones.Add(nodeGroup);
				RecursiveFillZones(node, nodes, zone);
			}
		}

		static void RecursiveFillZones(Node node, List<Node> allNodes, List<Node> zone)
		{
			// Returns on null, on nodes outside the remaining set and on nodes already in the
			// zone, which also stops cycles from recursing forever.
			if (node == null || allNodes == null || !allNodes.Contains(node) || zone.Contains(node))
			{
				return;
			}

			allNodes.Remove(node);
			zone.Add(node);
			foreach (var edge in node.Edges)
			{
				// Only Edges are followed, through their To end, so a zone holds what is reachable
				// along those edges; recursion depth grows with zone size.
				RecursiveFillZones(edge.GetTo(), allNodes, zone);
			}
		}
		
		public static PoolableList<Node> PoolNodesAtPosition(this List<Node> nodes, Node position, out List<Node> nodesAtPosition)
		{
			// A null node falls back to the default Vector3 position.
			return nodes.PoolNodesAtPosition(position?.ElevatedPosition ?? default, out nodesAtPosition);
		}
		
		public static PoolableList<Node> PoolNodesAtPosition(this List<Node> nodes, Vector3 position, out List<Node> nodesAtPosition)
		{
			var pooling = PoolableList<Node>.Pool(out nodesAtPosition);

			foreach (Node node in nodes)
			{
				// Uses Unity's Vector3 equality, which also accepts positions differing by tiny
				// float errors.
				if (node.ElevatedPosition == position)
				{
					nodesAtPosition.Add(node);
				}
			}

			return pooling;
		}
		
		public static PoolableList<Node> PoolNodesAtPosition(this HashSet<Node> nodes, Node position, out List<Node> nodesAtPosition)
		{
			return nodes.PoolNodesAtPosition(position?.ElevatedPosition ?? default, out nodesAtPosition);
		}
		
		public static PoolableList<Node> PoolNodesAtPosition(this HashSet<Node> nodes, Vector3 position, out List<Node> nodesAtPosition)
		{
			var pooling = PoolableList<Node>.Pool(out nodesAtPosition);

			foreach (Node node in nodes)
			{
				if (node.ElevatedPosition == position)
				{
					nodesAtPosition.Add(node);
				}
			}

			return pooling;
		}
	}
}
