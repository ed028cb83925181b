/*
 * Runs a colour bomb, which hits every token on the field that has the origin token's colour.
 * GetAffectedCells scans the inner active cells for matches. StartWithProcess blocks, damages and
 * pushes them the same way the area activations do. UpdateWithProcess unblocks the cells once the
 * process timer has run out.
 */
namespace Match3Framework
{
    using DG.Tweening;
    using Match3Framework.Core;
    using Match3Framework.Processess;
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(menuName = "Match3Framework/Data/Activations/Activation_ColorBomb")]
    public class Activation_ColorBomb : Activation
    {
        public float time;
        public float tweenTime;
        public float tweenDistanceMultiplier;

        protected override List<ActiveCell> GetAffectedCells(ICell cell)
        {
            List<ActiveCell> affectedCells = new List<ActiveCell>();
            // If the origin's top element has no colour, it first gets a random valid colour, so
            // the scan has a colour to look for.
            if (cell.pTopElement.ColorType == Config.Instance.match3Data.noColor)
            {
                cell.pTopElement.ColorType = Config.Instance.match3Data.GetRandomValidColorType();
            }
            M3Field field = cell.pField;
            field.ForEveryActiveInnerCell(delegate (ActiveCell x) {
                // Matches are read from the origin's pToken colour. Cells that are busy, blocked,
                // without a token, or the origin itself are skipped.
                if (((x != cell) && !x.IsBusy) && ((x.pToken != null) && (x.pToken.ColorType == cell.pToken.ColorType)) && !x.IsBlocked)
                {
                    affectedCells.Add(x);
                }
            });
            return affectedCells;
        }

        public override void StartWithProcess(ActivationProcess process)
        {
            process.BlockCells();
            soundType.PlayAt(process.originCell.pToken.Transform.position, -1f);
            process.timer = time;
            // The origin token is only removed after this tween ends, a quarter of time in, while
            // the cells stay blocked for the full time.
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
                    // origin, so nearer tokens move farther.
                    vector = (vector.normalized * (1f / vector.magnitude)) * this.tweenDistanceMultiplier;
                    Sequence s = DOTween.Sequence();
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
