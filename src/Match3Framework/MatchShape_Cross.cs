/*
 * Detects a plus-shaped match: the start cell with at least one matching neighbour on each of its
 * four sides. On success it stores five cells in lastCheckShapeCells for the merge process and
 * delegates merge start and update to the base class helpers.
 */
using System.Collections.Generic;
using Match3Framework.Core;
using Match3Framework.Processess;
using Match3Framework.Systems;
using UnityEngine;

namespace Match3Framework
{
    [CreateAssetMenu(menuName = "Match3Framework/Data/MatchShapes/MatchShape_Cross")]
    public class MatchShape_Cross : MatchShape
    {
        public override bool Check(ActiveCell startCell, List<ActiveCell> matchesLeft, List<ActiveCell> matchesRight,
            List<ActiveCell> matchesTop, List<ActiveCell> matchesBottom)
        {
            // No-colour tokens cannot anchor a cross.
            if (startCell.pToken.ColorType == Config.Instance.match3Data.noColor)
                return false;

            lastCheckShapeCells = new List<ActiveCell>();
            
            // All four runs must be non-empty, and only index 0 of each is used. Longer arms still
            // give a five-cell result: runs of 2, 1, 3, 1 yield the start plus one cell per side.
            if (matchesRight.Count >= 1 && matchesLeft.Count >= 1 && matchesTop.Count >= 1 &&
                matchesBottom.Count >= 1)
            {
                // The start and its four neighbours.
                lastCheckShapeCells.Add(startCell);
                lastCheckShapeCells.Add(matchesLeft[0]);
                lastCheckShapeCells.Add(matchesRight[0]);
                lastCheckShapeCells.Add(matchesTop[0]);
                lastCheckShapeCells.Add(matchesBottom[0]);
                return true;
            }

            return false;
        }

        public override void StartWithProcess(MatchShapeProcess process)
        {
            base.StartWithProcess(process);
            MergeStart(process);
        }

        public override void UpdateWithProcess(MatchShapeProcess process)
        {
            MergeUpdate(process);
        }
    }
}
