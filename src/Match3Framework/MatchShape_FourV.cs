/*
 * Detects a vertical line of at least four same-coloured cells and records exactly four of them.
 * The neighbours alternate between the top and bottom runs, lower indices first. When both
 * direction prefabs are assigned, the bonus prefab follows the direction of the token's last
 * movement. Merge start and update are delegated to base class helpers.
 */
using System.Collections.Generic;
using Match3Framework.Core;
using Match3Framework.Processess;
using Match3Framework.Systems;
using UnityEngine;

namespace Match3Framework
{
    [CreateAssetMenu(menuName = "Match3Framework/Data/MatchShapes/MatchShape_FourV")]
    public class MatchShape_FourV : MatchShape
    {
        public GameObject verticalBonusPrefab;
        public GameObject horizontalBonusPrefab;

        /// <summary>
        /// Falls back to bonusPrefab unless both the vertical and the horizontal prefab are
        /// assigned.
        /// </summary>
        public override GameObject GetBonusPrefab(IElement pToken)
        {
            if (verticalBonusPrefab != null && horizontalBonusPrefab != null)
            {
                return pToken.IsLastMovementVertical ? verticalBonusPrefab : horizontalBonusPrefab;
            }

            return bonusPrefab;
        }

        public override bool Check(ActiveCell startCell, List<ActiveCell> matchesLeft, List<ActiveCell> matchesRight,
            List<ActiveCell> matchesTop, List<ActiveCell> matchesBottom)
        {
            if (startCell.pToken.ColorType == Config.Instance.match3Data.noColor)
                return false;
            
            lastCheckShapeCells = new List<ActiveCell>();
            
            if (matchesTop.Count + matchesBottom.Count + 1 >= 4)
            {
                lastCheckShapeCells.Add(startCell);

                // Top is taken before bottom at each index, and the loop breaks at three
                // neighbours. For top 2, bottom 2 it adds T0, B0 and T1, then stops, leaving B1
                // out of the four-cell result.
                var cnt = 0;
                var maxCount = Mathf.Max(matchesTop.Count, matchesBottom.Count);

                for (var i = 0; i < maxCount; i++)
                {
                    if (matchesTop.Count > i)
                    {
                        lastCheckShapeCells.Add(matchesTop[i]);
                        cnt++;
                    }

                    if (cnt > 2)
                        break;
                    
                    if (matchesBottom.Count > i)
                    {
                        lastCheckShapeCells.Add(matchesBottom[i]);
                        cnt++;
                    }

                    if (cnt > 2)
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
