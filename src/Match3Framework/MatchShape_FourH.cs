/*
 * Detects a horizontal line of at least four same-coloured cells and records exactly four of them.
 * The neighbours alternate between the left and right runs, lower indices first. The bonus prefab
 * can depend on the direction of the token's last movement, and merge start and update are
 * delegated to base class helpers.
 */
using System.Collections.Generic;
using Match3Framework.Core;
using Match3Framework.Processess;
using Match3Framework.Systems;
using UnityEngine;

namespace Match3Framework
{
    [CreateAssetMenu(menuName = "Match3Framework/Data/MatchShapes/MatchShape_FourH")]
    public class MatchShape_FourH : MatchShape
    {
        public GameObject verticalBonusPrefab;
        public GameObject horizontalBonusPrefab;

        /// <summary>
        /// Both direction-specific prefabs must be set for the direction choice to apply; with
        /// either one missing, the shape's single bonusPrefab is returned.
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
            
            if (matchesLeft.Count + matchesRight.Count + 1 >= 4)
            {
                lastCheckShapeCells.Add(startCell);

                // cnt counts the neighbours added, and the loop stops once three are in, giving
                // four cells with the start. For left 1, right 3 it adds L0 and R0, then R1, and
                // breaks, since L1 does not exist.
                var cnt = 0;
                var maxCount = Mathf.Max(matchesLeft.Count, matchesRight.Count);

                for (var i = 0; i < maxCount; i++)
                {
                    if (matchesLeft.Count > i)
                    {
                        lastCheckShapeCells.Add(matchesLeft[i]);
                        cnt++;
                    }

                    if (cnt > 2)
                        break;
                    
                    if (matchesRight.Count > i)
                    {
                        lastCheckShapeCells.Add(matchesRight[i]);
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
