/*
 * Element contract adding events for cell changes, landing, swipes and double clicks on top of
 * IElement.
 */
namespace Match3Framework.Core
{
    public interface IActiveElement : IElement
    {
        ActiveCellTupleEvent OnCellChange { get;}
        EmptyEvent OnTokenLanded { get; }
        ActiveCellTupleEvent OnSwipe { get; }
        EmptyEvent OnDoubleClick { get; }
    }
}
