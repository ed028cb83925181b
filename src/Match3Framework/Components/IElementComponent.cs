/*
 * Contract for element components with a boolean update step and an untyped object view.
 */
namespace Match3Framework.Components
{
    public interface IElementComponent
    {
        bool UpdateMethod();

        object GetAsObject();
    }
}
