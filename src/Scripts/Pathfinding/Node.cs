/*
 * Represents one pathfinding graph node with a base grid coordinate and a world position. From
 * those and a vertical offset it derives offset coordinates and an elevated position, and it holds
 * permanent and temporary outgoing edges. Every node registers itself in three shared static
 * lookups, keyed by offset coordinate, base coordinate and 2D coordinate. Any change to offset or
 * elevation must unregister the node under its old keys before the coordinates change, then
 * register it again afterwards. Distance, UnmodifiedDistance and Predecessor are working values
 * that code inside the assembly sets during a search.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools;
using UnityEngine;

namespace Rentetor.ValleLia.Pathfinding
{
    [System.Serializable]
    public class Node
    {
        #region Constants
        public static readonly Vector2 Size = new(1f, 0.5f);
        #endregion

        #region Fields
        private Vector3Int _coordinates;
        private Vector3 _position;
        private Vector3 _elevatedPosition;
        private Vector3Int _offsettedCoordinates;
        #endregion

        #region Properties
        public Vector3 Position => _position;
        public Vector3 ElevatedPosition => _elevatedPosition;
        /// <summary>
        /// Coordinates returns the offset coordinates, while BaseCoordinates returns the unshifted
        /// grid coordinates.
        /// </summary>
        public Vector3Int Coordinates => _offsettedCoordinates;
        public Vector3Int BaseCoordinates => _coordinates;
        public List<Edge> Edges => _edges;
        public List<Edge> TempEdges => _tempEdges;
        public int VerticalOffset { get; private set; }
        public int x { get; private set; }
        public int y { get; private set; }
        public int z { get; private set; }
        internal float Distance { get; set; }
        internal float UnmodifiedDistance { get; set; }
        internal Node Predecessor { get; set; }
        public bool Blocked { get; private set; }
        public bool Deactivated { get; private set; }
        public bool Unreachable { get; private set; }

        /// <summary>
        /// These lazily created lookups are shared by all nodes. Each key maps to a list because
        /// several nodes can sit at one key, for example nodes at different heights sharing a 2D
        /// key.
        /// </summary>
        public static Dictionary<Vector3Int, List<Node>> NodesAtCoordinate => _nodesAtCoordinate ??= new Dictionary<Vector3Int, List<Node>>(1000);
        public static Dictionary<Vector3Int, List<Node>> NodesAtBaseCoordinate => _nodesAtBaseCoordinate ??= new Dictionary<Vector3Int, List<Node>>(1000);
        public static Dictionary<Vector2Int, List<Node>> NodesAt2DCoordinate => _nodesAt2DCoordinate ??= new Dictionary<Vector2Int, List<Node>>(1000);
        #endregion

        /// <summary>
        /// SetPositionAndCoordinates runs before the edge lists exist, and it already adds the node
        /// to the static lookups.
        /// </summary>
        public Node(Vector3 position, Vector3Int coordinates)
        {
            _position = position;
            _coordinates = coordinates;
            SetPositionAndCoordinates();
            _edges = new(12);
            _tempEdges = new(4);
        }

        #region Methods
        public Edge Connect(Node node, float weight = 1f)
        {
            // Permanent edges come from Edge.Pool. Temporary edges come from StaticPooler and are
            // returned to it when removed.
            var edge = Edge.Pool(this, node, weight);
            _edges.Add(edge);
            return edge;
        }

        public Edge TempConnect(Node node, float weight = 1f)
        {
            var edge = StaticPooler<Edge>.Get();
            edge.SetUp(this, node, weight);
            _tempEdges.Add(edge);
            return edge;
        }

        /// <summary>
        /// Permanent edges are searched first. If no permanent edge matches, the out value is taken
        /// from the temporary search.
        /// </summary>
        public bool TryGetConnexion(Node node, bool ignoreBlocked, out Edge edge)
            => TryFindConnection(_edges, node, ignoreBlocked, out edge) || TryFindConnection(_tempEdges, node, ignoreBlocked, out edge);

        public void ClearTempConnexion()
            => _tempEdges.FreeAndClear();

        public void RemoveTempConnexion(Edge edge)
        {
            var index = _tempEdges.IndexOf(edge);

            // An edge that is not in the list is neither removed nor freed.
            if (index < 0)
                return;

            _tempEdges.RemoveAt(index);
            StaticPooler.Free(edge);
        }

        public void RemoveTempConnexion(Node to)
        {
            if (TryFindConnection(_tempEdges, to, true, out var edge))
                RemoveTempConnexion(edge);
        }

        public void BlockNode(bool toggle)
        {
            // Block requests are ignored while the node is deactivated, so Blocked keeps its
            // earlier value. Reactivate then restores Unreachable from Blocked.
            if (Deactivated)
                return;

            Blocked = toggle;
            Unreachable = toggle;
        }

        public void SetBlocked(bool toggle)
            => BlockNode(toggle);

        public void Deactivate(bool clearCache = true)
        {
            Deactivated = true;
            Unreachable = true;

            // Passing false keeps the node listed in the lookups while it is deactivated.
            if (clearCache)
                ClearCache();
        }

        public void Reactivate()
        {
            Deactivated = false;
            Unreachable = Blocked;
            SetCache();
        }

        /// <summary>
        /// Only the base x and y are compared, so height and vertical offset are ignored.
        /// </summary>
        public bool Check2DCoordinates(Vector3Int coordinates)
            => _coordinates.x == coordinates.x && _coordinates.y == coordinates.y;

        public void SetVerticalOffset(int offset)
        {
            // An unchanged offset returns early and skips re-registering the node.
            if (VerticalOffset == offset)
                return;

            // ClearCache must run before VerticalOffset changes, because it removes the node under
            // the current offset coordinates. Example: base (3,4,1) with offset 2 gives
            // coordinates (3,4,3) and an elevated y of position.y + 0.75.
            ClearCache();
            VerticalOffset = offset;
            SetPositionAndCoordinates();
        }
        public void ChangeElevationPermanently(int offset)
        {
            // Unregisters the node under the old base z before that z is moved by offset.
            ClearCache();
            _coordinates = _coordinates.AddZ(offset);
            SetPositionAndCoordinates();
        }

        public void RemoveEdgesToAndFill(Node neighbour, List<Edge> toFill)
        {
            // Iterating backwards lets RemoveAt run without skipping entries. Removed edges are
            // not freed but handed to the caller through toFill.
            for (int i = _edges.Count - 1; i >= 0; i--)
            {
                var e = _edges[i];

                if (e.To == neighbour)
                {
                    _edges.RemoveAt(i);
                    toFill.AddNotNullNoDuplicate(e);
                }
            }

            for (int i = _tempEdges.Count - 1; i >= 0; i--)
            {
                var e = _tempEdges[i];

                if (e.To == neighbour)
                {
                    _tempEdges.RemoveAt(i);
                    toFill.AddNotNullNoDuplicate(e);
                }
            }
        }

        public void ModifyWeight(WeightModifier multiplier, bool toggle)
        {
            // Only permanent edges receive the modifier, so temporary edges are left unchanged.
            foreach (var e in Edges)
                e.AddWeightModifier(multiplier, toggle);
        }

        public override string ToString() => Coordinates.ToString() + " at " + ElevatedPosition.ToString();

        private bool TryFindConnection(List<Edge> edges, Node node, bool ignoreBlocked, out Edge edge)
        {
            foreach (var e in edges)
            {
                // When ignoreBlocked is false, blocked edges are skipped. The node compared is
                // whatever GetTo returns for that flag.
                if (ignoreBlocked || e.Blocked == false)
                {
                    var to = e.GetTo(ignoreBlocked);

                    if (node == to)
                    {
                        edge = e;
                        return true;
                    }
                }
            }

            edge = null;
            return false;
        }

        private void SetPositionAndCoordinates()
        {
            _offsettedCoordinates = new Vector3Int(_coordinates.x, _coordinates.y, _coordinates.z + VerticalOffset);
            // Each unit of offset z raises the world y by 0.25, so z = 4 lifts the node by one
            // unit.
            _elevatedPosition = new Vector3(_position.x, _position.y + (_offsettedCoordinates.z * 0.25f), _position.z);
            SetCache();
        }

        private void ClearCache()
        {
            // The Vector2Int cast drops z, so the 2D list gathers nodes stacked at the same x and
            // y across heights.
            var _2DKey = (Vector2Int)_offsettedCoordinates;

            if (NodesAt2DCoordinate.TryGetValue(_2DKey, out var list))
                list.Remove(this);

            if (NodesAtCoordinate.TryGetValue(_offsettedCoordinates, out var list2))
                list2.Remove(this);

            if (NodesAtBaseCoordinate.TryGetValue(BaseCoordinates, out var list3))
                list3.Remove(this);
        }

        private void SetCache()
        {
            var _2DKey = (Vector2Int)_offsettedCoordinates;

            if (NodesAt2DCoordinate.TryGetValue(_2DKey, out var list) == false)
            {
                list = new List<Node>(10);
                NodesAt2DCoordinate[_2DKey] = list;
            }

            if (NodesAtCoordinate.TryGetValue(_offsettedCoordinates, out var list2) == false)
            {
                list2 = new List<Node>(10);
                NodesAtCoordinate[_offsettedCoordinates] = list2;
            }

            if (NodesAtBaseCoordinate.TryGetValue(BaseCoordinates, out var list3) == false)
            {
                list3 = new List<Node>(10);
                NodesAtBaseCoordinate[BaseCoordinates] = list3;
            }

            list.AddNotNullNoDuplicate(this);
            list2.AddNotNullNoDuplicate(this);
            list3.AddNotNullNoDuplicate(this);
            // The x, y and z properties mirror the offset coordinates and are refreshed each time
            // the node registers.
            x = Coordinates.x;
            y = Coordinates.y;
            z = Coordinates.z;
        }
        #endregion

        #region Static
        /// <summary>
        /// Sorts nodes by ascending offset z. The descending comparison swaps the arguments to
        /// reverse the order.
        /// </summary>
        public static readonly Comparison<Node> ElevationComparison = (a, b) => a._offsettedCoordinates.z.CompareTo(b._offsettedCoordinates.z);
        public static readonly Comparison<Node> DescendingElevationComparison = (a, b) => ElevationComparison(b, a);
        private static Dictionary<Vector3Int, List<Node>> _nodesAtCoordinate = null;
        private static Dictionary<Vector3Int, List<Node>> _nodesAtBaseCoordinate = null;
        private static Dictionary<Vector2Int, List<Node>> _nodesAt2DCoordinate = null;

        private List<Edge> _edges;
        private List<Edge> _tempEdges;
        #endregion

    }
}
