/*
 * Lets the editor create Node reference assets through its Create menu, reusing Reference
 * behavior.
 */
using Rentetor.Tools.References;
using UnityEngine;

namespace Rentetor.ValleLia.Pathfinding
{
	[CreateAssetMenu(fileName = "NodeReference", menuName = "ValleLia/Pathfinding/NodeReference")]
	public class NodeReference : Reference<Node>
	{
	}
}
