/*
 * Lists the three states a path can be in.
 */
namespace Rentetor.ValleLia.Pathfinding
{
    public enum EPathState { Preview, Running, Cleared }
}
