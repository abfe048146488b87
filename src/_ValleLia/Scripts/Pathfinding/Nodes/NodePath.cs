/*
 * Holds a path as a node list with a cursor and a state that an agent drives: Clear resets to
 * Preview at index -1, OnAgentStart sets index 0 and Running, OnReachedNode advances the index,
 * and OnAgentArrived or Cancel marks it Cleared.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.ValleLia.Pathfinding
{
	public class NodePath
	{
		List<Node> _nodes;

		int _currentIndex = -1;
		EPathState _state;
		
		/// <summary>
		/// Recreates the list when the list constructor was given null.
		/// </summary>
		public List<Node> Nodes => _nodes ??= new List<Node>(10);
		public Node Origin => _nodes.SafeGet(0);
		public Node Target => _nodes.Last();
		public Node NextNode => _nodes.SafeGetWithDefault(_currentIndex + 1);
		public int CurrentIndex => _currentIndex;
		/// <summary>
		/// Counts edges, not nodes: three nodes give 2, and an empty list gives 0.
		/// </summary>
		public int Distance => Mathf.Max(Nodes.Count - 1, 0);
		
		public int Cost { get; private set; }
		
		public EPathState State => _state;
		public bool IsRunning => _state == EPathState.Running;

		public NodePath()
		{
			_nodes = new List<Node>(100);
		}
		
		public NodePath(List<Node> nodes)
		{
			_nodes = nodes;
		}

		public void SetCost(int cost)
		{
			Cost = cost;
		}

		public void ComputeCost()
		{
			// Fewer than two nodes cost 0; otherwise the target's UnmodifiedDistance, cast to int.
			Cost = Nodes.Count > 1 ? (int) Nodes.Last().UnmodifiedDistance : 0;
		}

		public void OnAgentStart()
		{
			_currentIndex = 0;
			_state = EPathState.Running;
		}

		public void OnReachedNode()
		{
			_currentIndex++;
		}

		public void OnAgentArrived()
		{
			_state = EPathState.Cleared;
		}

		public void Clear()
		{
			Nodes.Clear();
			_currentIndex = -1;
			_state = EPathState.Preview;
			Cost = 0;
		}

		public void Cancel()
		{
			_state = EPathState.Cleared;
		}

		public void DrawGizmos()
		{
			if (Target == null)
			{
				return;
			}
			
			Node current = Target;
			Gizmos.color = Color.green;
			// Follows Predecessor links back from Target rather than the list order.
			for (; current != null; current = current.Predecessor)
			{
				if (current.Predecessor != null)
				{
					Gizmos.DrawLine(current.Position, current.Predecessor.Position);
				}
			}
		}
	}
}
