/*
 * Insertion kinds an element reports for placement in a cell, with Default as zero.
 */
using UnityEngine;

namespace Match3Framework.Core
{
    public enum CellInsertion
    {
        Default,
        Foreground,
        Background,
        Background_Solo
    }
}
