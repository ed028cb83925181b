namespace Match3Framework.Components
{
    /// <summary>
    /// Marks the highlight element that HighlightableSystem spreads.
    /// </summary>
    public class Highlightable : ElementComponent<Core.IElement>
    {
    }
}
