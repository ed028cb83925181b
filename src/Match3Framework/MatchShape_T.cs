/*
 * Detects a T-shaped match of five cells: a bar of three centred on the start cell plus a two-cell
 * stem running from it at right angles. Horizontal bars are tried first, then vertical ones. The
 * chosen cells go into lastCheckShapeCells for the merge process, and merge start and update are
 * delegated to base class helpers.
 */
using System.Collections.Generic;
using Match3Framework.Core;
using Match3Framework.Processess;
using Match3Framework.Systems;
using UnityEngine;

namespace Match3Framework
{
    [CreateAssetMenu(menuName = "Match3Framework/Data/MatchShapes/MatchShape_T")]
    public class MatchShape_T : MatchShape
    {
        public override bool Check(ActiveCell startCell, List<ActiveCell> matchesLeft, List<ActiveCell> matchesRight,
            List<ActiveCell> matchesTop, List<ActiveCell> matchesBottom)
        {
            // A no-colour start token rules the shape out.
            if (startCell.pToken.ColorType == Config.Instance.match3Data.noColor)
                return false;

            lastCheckShapeCells = new List<ActiveCell>();
            
            // A horizontal bar needs one matching cell on each side. The stem then prefers top
            // over bottom and needs two cells in that direction.
            if (matchesLeft.Count >= 1 && matchesRight.Count >= 1)
            {
                if (matchesTop.Count >= 2)
                {
                    lastCheckShapeCells.Add(startCell);
                    lastCheckShapeCells.Add(matchesLeft[0]);
                    lastCheckShapeCells.Add(matchesRight[0]);
                    lastCheckShapeCells.Add(matchesTop[0]);
                    lastCheckShapeCells.Add(matchesTop[1]);
                    return true;
                }
                else if (matchesBottom.Count >= 2)
                {
                    lastCheckShapeCells.Add(startCell);
                    lastCheckShapeCells.Add(matchesLeft[0]);
                    lastCheckShapeCells.Add(matchesRight[0]);
                    lastCheckShapeCells.Add(matchesBottom[0]);
                    lastCheckShapeCells.Add(matchesBottom[1]);
                    return true;
                }
            }
            
            // Reached when no horizontal bar with a stem exists; here a left stem is preferred
            // over a right one. For top 1, bottom 1, left 0, right 3 it records start, T0, B0, R0
            // and R1.
            if (matchesTop.Count >= 1 && matchesBottom.Count >= 1)
            {
                if (matchesLeft.Count >= 2)
                {
                    lastCheckShapeCells.Add(startCell);
                    lastCheckShapeCells.Add(matchesTop[0]);
                    lastCheckShapeCells.Add(matchesBottom[0]);
                    lastCheckShapeCells.Add(matchesLeft[0]);
                    lastCheckShapeCells.Add(matchesLeft[1]);
                    return true;
                }
                else if (matchesRight.Count >= 2)
                {
                    lastCheckShapeCells.Add(startCell);
                    lastCheckShapeCells.Add(matchesTop[0]);
                    lastCheckShapeCells.Add(matchesBottom[0]);
                    lastCheckShapeCells.Add(matchesRight[0]);
                    lastCheckShapeCells.Add(matchesRight[1]);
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
