/*
 * Eight directions from a cell: the four sides first, then the four diagonals.
 */
using UnityEngine;

namespace Match3Framework.Core
{
    [System.Serializable]
    public enum CellDirection
    {
        Top,
        Bottom,
        Left,
        Right,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

}
