/*
 * Defines two direction enums: a bit-flag set that can combine directions, and a plain
 * single-direction list.
 */
using System;
namespace Rentetor.ValleLia.Pathfinding
{
    [Flags]
    public enum EFlagDirection
    {
        None = 0,
        /// <summary>
        /// Each direction owns one bit, so North | East gives 3.
        /// </summary>
        North = 1 << 0,
        East = 1 << 1,
        South = 1 << 2,
        West = 1 << 3,
    }
    public enum EDirection
    {
        North,
        East,
        South,
        West,
        /// <summary>
        /// None is 4 here, not 0 as in the flag enum.
        /// </summary>
        None,
    }
}
