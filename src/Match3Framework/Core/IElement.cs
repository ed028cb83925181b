/*
 * Element contract: an element knows its cell and Transform, reports its insertion kind and
 * element type, carries a settable color, sort order and capability flags (interactible,
 * damageable, matchable, movable, rotatable, shuffelable, last movement vertical), can snap to a
 * cell or be killed, and exposes events for removal, color and sort-order changes, damage,
 * neighbour damage, reward removal, token destruction and exposure.
 */
using UnityEngine;

namespace Match3Framework.Core
{
    public interface IElement
    {
        ICell pCell { get; set; }
        Transform Transform { get; }

        void SnapToCell(ICell targetCell = null);

        CellInsertion InsertionType { get; }

        ColorType ColorType { get; set; }

        ElementType ElementType { get; }

        int SortOrder { get; set; }

        bool IsInteractible { get; set; }

        bool IsDamageable { get; set; }

        bool IsMatchable { get; set; }

        bool IsMovable { get; set; }

        bool IsRotatable { get; set; }

        bool IsShuffelable { get; set; }

        bool IsLastMovementVertical { get; set; }

        /// <summary>
        /// Removes the element for good.
        /// </summary>
        void Kill();

        IElementEvent OnRemoval { get; }

        ColorTypeEvent OnColorType { get; }

        IntEvent OnSortOrder { get; }

        IntEvent OnDamage { get; }

        IntEvent OnNeighbourDamage { get; }

        EmptyEvent OnRewardRemoved { get; }

        IntEvent OnTokenDestroyed { get; }

        EmptyEvent OnExposure { get; }
    }
}
