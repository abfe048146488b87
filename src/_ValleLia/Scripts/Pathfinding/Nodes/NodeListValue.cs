/*
 * Lets the editor create assets holding a list of Node through its Create menu, reusing ListValue
 * behavior.
 */
using Rentetor.ValleLia.Values;
using UnityEngine;

namespace Rentetor.ValleLia.Pathfinding
{
	[CreateAssetMenu(fileName = "NodeListValue", menuName = "ValleLia/Pathfinding/NodeListValue")]
	public class NodeListValue : ListValue<Node>
	{
	}
}
