/*
 * Detects the basic match of three in a row through the start cell and records exactly three
 * cells, trying the horizontal line before the vertical one. Neighbours are taken alternately from
 * the two sides of the start cell, lower indices first, so longer runs are trimmed to three. Merge
 * start and update are delegated to base class helpers.
 */
using System.Collections.Generic;
using Match3Framework.Core;
using Match3Framework.Processess;
using Match3Framework.Systems;
using UnityEngine;

namespace Match3Framework
{
    [CreateAssetMenu(menuName = "Match3Framework/Data/MatchShapes/MatchShape_Three")]
    public class MatchShape_Three : MatchShape
    {
        public override bool Check(ActiveCell startCell, List<ActiveCell> matchesLeft, List<ActiveCell> matchesRight,
            List<ActiveCell> matchesTop, List<ActiveCell> matchesBottom)
        {
            if (startCell.pToken.ColorType == Config.Instance.match3Data.noColor)
                return false;
            
            lastCheckShapeCells = new List<ActiveCell>();
            
            // Left plus right plus the start must reach three. If they do, the vertical runs are
            // never looked at, even when they are longer.
            if (matchesLeft.Count + matchesRight.Count + 1 >= 3)
            {
                lastCheckShapeCells.Add(startCell);

                // The loop stops after two neighbours. For left 0, right 2 it skips the empty left
                // side, adds R0 at i = 0 and R1 at i = 1, then breaks.
                var cnt = 0;
                var maxCount = Mathf.Max(matchesLeft.Count, matchesRight.Count);

                for (var i = 0; i < maxCount; i++)
                {
                    if (matchesLeft.Count > i)
                    {
                        lastCheckShapeCells.Add(matchesLeft[i]);
                        cnt++;
                    }

                    if (cnt > 1)
                        break;
                    
                    if (matchesRight.Count > i)
                    {
                        lastCheckShapeCells.Add(matchesRight[i]);
                        cnt++;
                    }

                    if (cnt > 1)
                        break;
                }

                return true;
            }
            else if (matchesTop.Count + matchesBottom.Count + 1 >= 3)
            {
                lastCheckShapeCells.Add(startCell);

                // The same alternation applies vertically, top before bottom, so top 1, bottom 1
                // gives T0 then B0.
                var cnt = 0;
                var maxCount = Mathf.Max(matchesTop.Count, matchesBottom.Count);

                for (var i = 0; i < maxCount; i++)
                {
                    if (matchesTop.Count > i)
                    {
                        lastCheckShapeCells.Add(matchesTop[i]);
                        cnt++;
                    }

                    if (cnt > 1)
                        break;
                    
                    if (matchesBottom.Count > i)
                    {
                        lastCheckShapeCells.Add(matchesBottom[i]);
                        cnt++;
                    }

                    if (cnt > 1)
                        break;
                }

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
