/*
 * Builds and runs a bomb activation. GetAffectedCells picks the square of cells around the origin.
 * StartWithProcess blocks those cells, damages each one and knocks visible tokens outward.
 * UpdateWithProcess releases the block once the process timer runs out. The radius, durations and
 * push strength are asset settings, while per-run state such as the timer is kept on the
 * ActivationProcess passed in.
 */
namespace Match3Framework
{
    using DG.Tweening;
    using Match3Framework.Core;
    using Match3Framework.Processess;
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(menuName = "Match3Framework/Data/Activations/Activation_Bomb")]
    public class Activation_Bomb : Activation
    {
        /// <summary>
        /// Cells within this many rows and columns of the origin are hit. When it is above 1, the
        /// four corner cells of the area are left out.
        /// </summary>
        public int radius;
        public float time;
        public float tweenTime;
        public float tweenDistanceMultiplier;

        protected override List<ActiveCell> GetAffectedCells(ICell cell)
        {
            List<ActiveCell> list = new List<ActiveCell>();
            M3Field field = cell.pField;
            // Bounds are clamped to the field, and the max values are exclusive. Example: radius 2
            // at (5,5) on a 10 by 10 field gives rows and columns 3 to 7, which is 25 cells.
            // Removing four corners and the origin leaves 20.
            int minRow = Mathf.Max(cell.Row - this.radius, 0);
            int minColumn = Mathf.Max(cell.Column - this.radius, 0);
            int maxRow = Mathf.Min(cell.Row + this.radius + 1, field.ActiveRows);
            int maxColumn = Mathf.Min(cell.Column + this.radius + 1, field.ActiveColumns);
            for (int i = minRow; i < maxRow; i++)
            {
                for (int j = minColumn; j < maxColumn; j++)
                {
                    // The corners skipped are those of the clamped area, so near an edge the cut
                    // moves inward with the clamp.
                    if (((i == minRow) && (j == minColumn)) && (this.radius > 1))
                    {
                        continue;
                    }
                    if (((i == minRow) && (j == (maxColumn - 1))) && (this.radius > 1))
                    {
                        continue;
                    }
                    if (((i == (maxRow - 1)) && (j == minColumn)) && (this.radius > 1))
                    {
                        continue;
                    }
                    if (((i == (maxRow - 1)) && (j == (maxColumn - 1))) && (this.radius > 1))
                    {
                        continue;
                    }
                    ActiveCell activeCell = field.GetActiveCell(i, j);
                    // The origin is compared by reference and is never added.
                    if (activeCell != cell)
                    {
                        list.Add(activeCell);
                    }
                }
            }
            return list;
        }

        public override void StartWithProcess(ActivationProcess process)
        {
            process.BlockCells();
            soundType.PlayAt(process.originCell.pToken.Transform.position, -1f);
            process.timer = time;
            // The origin token slides to its cell's position over a quarter of time and is then
            // removed through the process.
            process.originCell.pToken.Transform.DOLocalMove(process.originCell.LocalWorldPosition, time * 0.25f, false).OnComplete(delegate {
                process.RemoveOriginToken(true);
            });
            for(int i=0; i<process.affectedCells.Count; i++)
            {
                ActiveCell currCell = process.affectedCells[i];
                if (currCell.pTopElement != null)
                {
                    currCell.pTopElement.OnDamage.Invoke(1);
                }
                if ((currCell.pToken != null) && (currCell.pTopElement == currCell.pToken))
                {
                    Vector3 vector = currCell.LocalWorldPosition - process.originCell.LocalWorldPosition;
                    // The normalized vector times 1/magnitude has length 1/distance, so nearer
                    // tokens are pushed farther. At distance 2 with multiplier 1, the push is 0.5.
                    vector = (vector.normalized * (1f / vector.magnitude)) * this.tweenDistanceMultiplier;
                    Sequence s = DOTween.Sequence();
                    // Both targets are computed here, before either tween runs, so the second move
                    // returns the token to where it started.
                    s.Append(currCell.pToken.Transform.DOLocalMove(currCell.pToken.Transform.localPosition + vector, this.tweenTime * 0.25f, false).SetEase(Ease.OutCubic));
                    s.Append(currCell.pToken.Transform.DOLocalMove(currCell.pToken.Transform.localPosition, this.tweenTime * 0.75f, false).SetEase(Ease.InOutBounce));
                }
            }
        }

        public override void UpdateWithProcess(ActivationProcess process)
        {
            base.TimerUpdate(process);
            if (process.timer <= 0f)
            {
                process.UnblockCells();
            }
        }
    }
}
