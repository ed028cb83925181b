/*
 * Moves an element between cells. OnCellChange moves the element into the new cell logically at
 * once, marks that cell busy and registers with MovableSystem. UpdateMethod then steps the
 * transform toward the cell, returning false while travelling and true once there or when there is
 * no target. On arrival it snaps, frees the cell and raises the field's onElementMovementOver.
 * Speed resets on enable and on landing, so each fall starts slow.
 */
using UnityEngine;
using Match3Framework.Core;
using Match3Framework.Systems;

namespace Match3Framework.Components
{
    /// <summary>
    /// Moves its element from cell to cell when told through OnCellChange, speeding up from
    /// tokenStartSpeed by tokenAcceleration up to tokenMaxSpeed, and reports the arrival.
    /// </summary>
    public class Movable : ElementComponent<IActiveElement>
    {
        /// <summary>
        /// Non-null while a move is in progress. The cell it names stays IsBusy until arrival or
        /// disable.
        /// </summary>
        private ActiveCell targetCell;
        private float speed;

        protected override void Awake()
        {
            base.Awake();

            pElement.IsMovable = true;
            pElement.OnCellChange.AddListener(OnCellChangeListener);
            pElement.OnTokenLanded.AddListener(OnTokenLandedListener);
        }

        void OnEnable()
        {
            speed = Config.Instance.match3Data.tokenStartSpeed;
        }

        void OnDisable()
        {
            // Gives back the lock on the target cell when the element goes mid-move.
            if (targetCell != null)
            {
                targetCell.IsBusy = false;
                targetCell = null;
            }

            if (MovableSystem.Instance != null)
            {
                MovableSystem.Instance.UnregisterActiveComponent(this);
            }
        }

        private void OnCellChangeListener(ActiveCell from, ActiveCell to)
        {
            // The element keeps its place on screen while the cells change, and travels there.
            Vector3 position = pElement.Transform.localPosition;
            from.RemoveElement(pElement);
            to.InsertElement(pElement);
            pElement.Transform.localPosition = position;

            pElement.IsLastMovementVertical = from.Column == to.Column;

            // A new cell change during a move frees the previous target before locking the new
            // one, so at most one cell is held.
            if (targetCell != null)
            {
                targetCell.IsBusy = false;
            }
            targetCell = to;
            targetCell.IsBusy = true;

            MovableSystem.Instance.RegisterActiveComponent(this);
        }

        private void OnTokenLandedListener()
        {
            // Resets speed so the next fall accelerates from the start value again.
            speed = Config.Instance.match3Data.tokenStartSpeed;

            if (pElement.ElementType != null && pElement.ElementType.OnTokenLanded != null)
            {
                pElement.ElementType.OnTokenLanded.PlayAt(pElement.Transform.position);
            }
        }

        public override bool UpdateMethod()
        {
            if (targetCell == null)
            {
                return true;
            }

            Match3Data data = Config.Instance.match3Data;
            // With start 5, acceleration 20 and a 0.05 s frame, speed becomes 6, then grows until
            // capped at tokenMaxSpeed.
            speed = Mathf.Min(speed + data.tokenAcceleration * Time.deltaTime, data.tokenMaxSpeed);

            Vector3 position = pElement.Transform.localPosition;
            Vector3 toTarget = targetCell.LocalWorldPosition - position;
            float step = speed * Time.deltaTime;
            // When the remaining distance fits inside this frame's step, the element snaps instead
            // of overshooting the cell.
            if (toTarget.magnitude > step)
            {
                pElement.Transform.localPosition = position + toTarget.normalized * step;
                return false;
            }

            ActiveCell cell = targetCell;
            // Cleared before the snap and the event, so a listener that starts another move sets a
            // fresh target that is not wiped afterwards.
            targetCell = null;
            pElement.SnapToCell(cell);
            cell.IsBusy = false;
            cell.pField.onElementMovementOver.Invoke(pElement);
            return true;
        }
    }
}
