/*
 * An abstract base for every cell. It holds the field, the grid coordinates and a local position
 * that the field computes once, plus the token, top element and element count that subclasses keep
 * up to date. It also holds a counted busy flag. InsertElement parents the element under the
 * field's transform, links the element back to the cell and snaps it into place. Subclasses add
 * layer handling, removal, clearing and iteration.
 */
using System;

namespace Match3Framework.Core
{
    public abstract class Cell : ICell
    {
        // -------------------------------------------------
        // PROPERTIES
        // -------------------------------------------------
        public M3Field pField { get; protected set; }
        public int Column { get; set; }
        public int Row { get; set; }
        public UnityEngine.Vector3 LocalWorldPosition { get; set; }
        /// <summary>
        /// Busy is a counter, not a flag: each true adds one, and each false subtracts one without
        /// going below zero. Two holders setting true and one setting false leaves the cell busy.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return businessCount != 0;
            }
            set
            {
                if (value)
                {
                    businessCount++;
                }
                else
                {
                    // The floor at zero means surplus releases are ignored and cannot cancel a
                    // later lock.
                    businessCount = Math.Max(0, businessCount - 1);
                }
            }
        }
        public int numElements { get; set; }
        public IElement pToken { get; set; }
        public IElement pTopElement { get; set; }

        // -------------------------------------------------

        private int businessCount;

        // -------------------------------------------------

        public Cell(M3Field field, int row, int column)
        {
            this.pField = field;

            this.Row = row;
            this.Column = column;
            // The position is computed once here; changing Row or Column later does not move it.
            this.LocalWorldPosition = pField.GetCellPosition(this, row, column);

            businessCount = 0;
            IsBusy = false;
        }

        public override string ToString()
        {
            return "[" + Row + ":" + Column + "]";
        }

        public virtual IElement InsertElementFromGameObject(UnityEngine.GameObject gameObject)
        {
            // An object without an IElement component returns null and changes nothing.
            IElement element = gameObject.GetComponent<IElement>();
            if(element == null)
            {
                return null;
            }
            InsertElement(element);
            return element;
        }

        public virtual void InsertElement(IElement element)
        {
            if (element != null)
            {
                // Parenting uses worldPositionStays false, so the element keeps its local values
                // relative to the field.
                if (element.Transform.parent != pField.ParentTransform)
                {
                    element.Transform.SetParent(pField.ParentTransform, false);
                }
                // Add connection to element and cell
                element.pCell = this;
                // pCell is set first because SnapToCell with no argument reads pCell's position.
                element.SnapToCell();
            }
        }

        public abstract void Clear();
   
        public abstract void RemoveElement(IElement element, bool bDestroyed = false, Action<bool> callback = null);

        public abstract void ForEveryElement(Action<IElement> action);
    }
}
