using Match3Framework.Core;

namespace Match3Framework.Components
{
    /// <summary>
    /// Marks a border element that links with another one of opposite bConnectAbove. Its connected
    /// active cell is the one on its side of the link: above it when bConnectAbove, else below.
    /// </summary>
    public class Connectable : ElementComponent<IBorderElement>
    {
        public bool bConnectAbove;

        protected override void Awake()
        {
            base.Awake();

            pElement.OnSetHorizontal.AddListener(OnSetHorizontalListener);
        }

        private void OnSetHorizontalListener(bool bHorizontal)
        {
            pElement.ConnectedActiveCell = pElement.pCell.pField.GetActiveCellInDirectionFromBorderCell(pElement.pCell as BorderCell, bConnectAbove ? CellDirection.Top : CellDirection.Bottom);
        }
    }
}
