/*
 * Cell contract exposing its border element, a linked border cell, and settable occupied and
 * horizontal flags.
 */
namespace Match3Framework.Core
{
    public interface IBorderCell : ICell
    {
        IBorderElement pBorderElement { get;}
        IBorderCell pConnectedBorderCell { get;}
        bool IsOccupied { get; set; }
        bool IsHorizontal { get; set; }
    }
}
