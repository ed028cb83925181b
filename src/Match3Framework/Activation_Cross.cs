/*
 * Runs a cross activation. A horizontal band of rows and a vertical band of columns through the
 * origin, each reaching radius cells to either side, are hit. GetAffectedCells gathers their union
 * without the origin. StartWithProcess blocks, damages and pushes those cells, and
 * UpdateWithProcess unblocks them once the process timer has run out.
 */
namespace Match3Framework
{
    using DG.Tweening;
    using Match3Framework.Core;
    using Match3Framework.Processess;
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(menuName = "Match3Framework/Data/Activations/Activation_Cross")]
    public class Activation_Cross : Activation
    {
        /// <summary>
        /// Half-width of each band; 0 gives only the origin's row and column.
        /// </summary>
        public int radius;
        public float time;
        public float tweenTime;
        public float tweenDistanceMultiplier;

        protected override List<ActiveCell> GetAffectedCells(ICell cell)
        {
            List<ActiveCell> list = new List<ActiveCell>();
            M3Field field = cell.pField;
            // Here the end bound is inclusive and clamped to the last index. Example: radius 1 at
            // (4,4) on a 9 by 9 field gives rows 3 to 5 across all 9 columns, which is 27 cells,
            // or 26 without the origin.
            int start = Mathf.Max(0, cell.Row - this.radius);
            int end = Mathf.Min(cell.Row + this.radius, field.ActiveRows - 1);
            for (int i = 0; i < field.ActiveColumns; i++)
            {
                for (int j = start; j <= end; j++)
                {
                    // GetActiveCell takes row then column, so j is the row here.
                    ActiveCell activeCell = field.GetActiveCell(j, i);
                    if (activeCell != cell)
                    {
                        list.Add(activeCell);
                    }
                }
            }
            // Cells where the two bands cross are already listed, so they are taken once.
            start = Mathf.Max(0, cell.Column - this.radius);
            end = Mathf.Min(cell.Column + this.radius, field.ActiveColumns - 1);
            for (int k = 0; k < field.ActiveRows; k++)
            {
                for (int l = start; l <= end; l++)
                {
                    ActiveCell activeCell = field.GetActiveCell(k, l);
                    // Continuing the example, columns 3 to 5 add 27 cells, of which 9 are already
                    // listed or are the origin. The result holds 44 cells.
                    if (activeCell != cell && !list.Contains(activeCell))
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
                    // The push length is tweenDistanceMultiplier divided by the distance to the
                    // origin.
                    vector = (vector.normalized * (1f / vector.magnitude)) * this.tweenDistanceMultiplier;
                    Sequence s = DOTween.Sequence();
                    // Both targets are read from localPosition before either tween plays, so the
                    // token ends where it began.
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
