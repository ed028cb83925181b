/*
 * Recognises an L-shaped match of five same-coloured cells: the start cell, two cells along one
 * horizontal arm and two along one vertical arm. Check receives the runs of matching neighbours on
 * each side of the start cell. It records the chosen five cells in lastCheckShapeCells and reports
 * success, and the merge process later reads that list. Start and update of the merge are handed
 * to the base class Merge helpers.
 */
using System.Collections.Generic;
using Match3Framework.Core;
using Match3Framework.Processess;
using Match3Framework.Systems;
using UnityEngine;

namespace Match3Framework
{
    [CreateAssetMenu(menuName = "Match3Framework/Data/MatchShapes/MatchShape_Corner")]
    public class MatchShape_Corner : MatchShape
    {
        public override bool Check(ActiveCell startCell, List<ActiveCell> matchesLeft, List<ActiveCell> matchesRight,
            List<ActiveCell> matchesTop, List<ActiveCell> matchesBottom)
        {
            // A start token with the configured no-colour type can never form this shape.
            if (startCell.pToken.ColorType == Config.Instance.match3Data.noColor)
                return false;

            // A fresh list is made on each call, so cells from an earlier successful check are not
            // carried over.
            lastCheckShapeCells = new List<ActiveCell>();
            
            // Right arms are tried before left ones, and within each, top before bottom. If the
            // right run has two cells but neither vertical run does, control falls through to the
            // left test instead of failing.
            if (matchesRight.Count >= 2)
            {
                if (matchesTop.Count >= 2)
                {
                    lastCheckShapeCells.Add(startCell);
                    // Only the first two entries of each run are taken, so longer runs still yield
                    // exactly five cells.
                    lastCheckShapeCells.Add(matchesRight[0]);
                    lastCheckShapeCells.Add(matchesRight[1]);
                    lastCheckShapeCells.Add(matchesTop[0]);
                    lastCheckShapeCells.Add(matchesTop[1]);
                    return true;
                }
                else if (matchesBottom.Count >= 2)
                {
                    lastCheckShapeCells.Add(startCell);
                    lastCheckShapeCells.Add(matchesRight[0]);
                    lastCheckShapeCells.Add(matchesRight[1]);
                    lastCheckShapeCells.Add(matchesBottom[0]);
                    lastCheckShapeCells.Add(matchesBottom[1]);
                    return true;
                }
            }
            
            if (matchesLeft.Count >= 2)
            {
                if (matchesTop.Count >= 2)
                {
                    lastCheckShapeCells.Add(startCell);
                    lastCheckShapeCells.Add(matchesLeft[0]);
                    lastCheckShapeCells.Add(matchesLeft[1]);
                    lastCheckShapeCells.Add(matchesTop[0]);
                    lastCheckShapeCells.Add(matchesTop[1]);
                    return true;
                }
                else if (matchesBottom.Count >= 2)
                {
                    lastCheckShapeCells.Add(startCell);
                    lastCheckShapeCells.Add(matchesLeft[0]);
                    lastCheckShapeCells.Add(matchesLeft[1]);
                    lastCheckShapeCells.Add(matchesBottom[0]);
                    lastCheckShapeCells.Add(matchesBottom[1]);
                    return true;
                }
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
