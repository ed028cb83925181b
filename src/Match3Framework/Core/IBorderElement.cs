/*
 * Border element linked to one active cell, with events for orientation being set and elements
 * passing through.
 */
namespace Match3Framework.Core
{
    public interface IBorderElement : IElement
    {
        IActiveCell ConnectedActiveCell { get; set; }

        BoolEvent OnSetHorizontal { get; }
        IActiveElementEvent OnPassElementThrough { get; }
    }
}
