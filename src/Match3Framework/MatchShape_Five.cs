/*
 * Detects a straight line of five or more same-coloured cells through the start cell, trying
 * horizontal first and then vertical. Unlike the shorter line shapes it keeps every cell of the
 * run, so the recorded list may hold more than five cells. Merge start and update are delegated to
 * base class helpers.
 */
using System.Collections.Generic;
using Match3Framework.Core;
using Match3Framework.Processess;
using Match3Framework.Systems;
using UnityEngine;

namespace Match3Framework
{
    [CreateAssetMenu(menuName = "Match3Framework/Data/MatchShapes/MatchShape_Five")]
    public class MatchShape_Five : MatchShape
    {
        public override bool Check(ActiveCell startCell, List<ActiveCell> matchesLeft, List<ActiveCell> matchesRight,
            List<ActiveCell> matchesTop, List<ActiveCell> matchesBottom)
        {
            if (startCell.pToken.ColorType == Config.Instance.match3Data.noColor)
                return false;

            lastCheckShapeCells = new List<ActiveCell>();
            
            // The start cell counts as one, so two left and two right give 2+2+1 = 5. Three and
            // three give seven recorded cells.
            if ((matchesLeft.Count + matchesRight.Count + 1) >= 5)
            {
                // Cells are ordered left run, start, right run; the vertical branch uses bottom,
                // start, top.
                lastCheckShapeCells.AddRange(matchesLeft);
                lastCheckShapeCells.Add(startCell);
                lastCheckShapeCells.AddRange(matchesRight);
                return true;
            }
            else if ((matchesTop.Count + matchesBottom.Count + 1) >= 5)
            {
                lastCheckShapeCells.AddRange(matchesBottom);
                lastCheckShapeCells.Add(startCell);
                lastCheckShapeCells.AddRange(matchesTop);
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
