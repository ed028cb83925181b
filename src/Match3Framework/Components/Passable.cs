/*
 * A border-element component that lets chosen element types pass through its border cell, and
 * links that cell to a neighbouring active cell after a rotation. On Awake it subscribes to the
 * element's pass-through event. When a passing element's type is in passElements, it raises that
 * element's cell-change event, moving it from its current cell to the active cell on the Bottom
 * side of the border cell. OnRotationCompleteListener picks a direction from the orientation and
 * bBottomCell. It then marks the active cell in that direction as blocked and as a receiver, and
 * records the connection.
 */
using UnityEngine;
using Match3Framework.Core;

namespace Match3Framework.Components
{
    public class Passable : ElementComponent<IBorderElement>
    {
        /// <summary>
        /// Compared against the passing element's ElementType by reference; the scan stops at the
        /// first match, so order and duplicates do not change the outcome.
        /// </summary>
        public ElementType[] passElements;

        public bool bBottomCell;

        protected override void Awake()
        {
            base.Awake();

            pElement.OnPassElementThrough.AddListener(OnPassElementThroughListener);
        }

        void Start ()
        {
        }

        private void OnEnable()
        {
        }

        void OnDisable()
        {
        }

        public CellDirection GetInitialDirectionAfterRotation(bool bHorizontal)
        {
            // Horizontal with bBottomCell true gives Bottom and false gives Top; vertical gives
            // Left when bBottomCell is true, otherwise Right.
            return bHorizontal ? (bBottomCell ? CellDirection.Bottom : CellDirection.Top) : (bBottomCell ? CellDirection.Left : CellDirection.Right);
        }

        public void OnRotationCompleteListener(bool bHorizontal)
        {
            // The element must sit in a BorderCell, since the cell is cast to one to find the
            // neighbouring active cell in the chosen direction.
            ActiveCell activeCell = pElement.pCell.pField.GetActiveCellInDirectionFromBorderCell(pElement.pCell as BorderCell, GetInitialDirectionAfterRotation(bHorizontal));
            // Blocked and receiver are set together; ActiveCell.ClearSoft is what resets both to
            // false.
            activeCell.IsBlocked = true;
            activeCell.IsReceiver = true;
            (pElement.pCell as BorderCell).pConnectedBorderCell = pElement.pCell as BorderCell;
            (pElement as BorderElement).ConnectedActiveCell = activeCell;
        }

        private void OnPassElementThroughListener(IActiveElement element)
        {
            for (int i = 0; i < passElements.Length; i++)
            {
                if (element.ElementType == passElements[i])
                {
                    // The target is always the active cell on the Bottom side of this border cell,
                    // whatever the orientation; the move itself is left to whatever listens to
                    // OnCellChange.
                    element.OnCellChange.Invoke(element.pCell as ActiveCell, pElement.pCell.pField.GetActiveCellInDirectionFromBorderCell(pElement.pCell as BorderCell, CellDirection.Bottom));
                    // Returning here raises the event at most once per passing element.
                    return;
                }
            }
        }
    }
}
