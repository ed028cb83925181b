/*
 * Runs a line activation that hits the origin's whole row or whole column. GetAffectedCells picks
 * the line from bHorizontal. StartWithProcess blocks the cells, damages them and pushes their
 * tokens away from the origin. UpdateWithProcess unblocks them once the process timer has run out.
 * Here the origin token is removed by the cell and killed directly, rather than through the
 * process.
 */
namespace Match3Framework
{
    using DG.Tweening;
    using Match3Framework.Core;
    using Match3Framework.Processess;
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(menuName="Match3Framework/Data/Activations/Activation_Line")]
    public class Activation_Line : Activation
    {
        /// <summary>
        /// True hits the row across all active columns; false hits the column across all active
        /// rows.
        /// </summary>
        public bool bHorizontal;
        public float time;
        public float tweenTime;
        public float tweenDistanceMultiplier;

        protected override List<ActiveCell> GetAffectedCells(ICell cell)
        {
            List<ActiveCell> list = new List<ActiveCell>();
            M3Field field = cell.pField;
            if (this.bHorizontal)
            {
                for (int i = 0; i < field.ActiveColumns; i++)
                {
                    ActiveCell activeCell = field.GetActiveCell(cell.Row, i);
                    if (activeCell != cell)
                    {
                        list.Add(activeCell);
                    }
                }
                return list;
            }
            
            for (int j = 0; j < field.ActiveRows; j++)
            {
                ActiveCell activeCell = field.GetActiveCell(j, cell.Column);
                if (activeCell != cell)
                {
                    list.Add(activeCell);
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
                // The token is held before RemoveElement so that the same instance is killed
                // afterward.
                IElement token = process.originCell.pToken;
                // This runs when the tween ends, a quarter of time in, while the cells stay
                // blocked until the timer finishes.
                process.originCell.RemoveElement(process.originCell.pToken, true, null);
                token.Kill();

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
                    // The length becomes tweenDistanceMultiplier divided by distance. A token one
                    // unit away moves the full multiplier; one four units away moves a quarter of
                    // it.
                    vector = (vector.normalized * (1f / vector.magnitude)) * this.tweenDistanceMultiplier;
                    Sequence s = DOTween.Sequence();
                    // The token moves out over the first quarter of tweenTime, then back to its
                    // captured start over the remaining three quarters.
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
