/*
 * Defines a bomb activation asset that damages a square of cells around the origin.
 * GetAffectedCells clips the square to the field, cuts its four corners once radius exceeds 1, and
 * leaves out the origin. StartWithProcess plays the sound and sets the process timer. It then
 * moves the origin token home before removing it, and hits every affected cell and border cell
 * after a delay that grows with its distance from the origin. TweenToken and TweenBorder share the
 * blastDir and delay fields, which each call overwrites before use; UpdateWithProcess only runs
 * TimerUpdate.
 */
using System.Collections.Generic;
using DG.Tweening;
using Match3Framework;
using Match3Framework.Processess;
using LandeLor;
using UnityEngine;

namespace Match3Framework.Core
{
    [CreateAssetMenu(menuName = "Game/Data/Activations/Activation_Bomb")]
    public class Activation_Bomb : Activation
    {
        public int radius;
        public float time;
        public float delayPerCell;
        public float tweenTime;
        public float tweenDistanceMultiplier;
        public GameObject activationFX;
        
        Vector3 blastDir;
        float delay;

        protected override List<ActiveCell> GetAffectedCells(ICell cell)
        {
            List<ActiveCell> affectedCells = new List<ActiveCell>();

            M3Field field = cell.pField;

            // The bounds are clamped to the field, with the ends exclusive: for radius 2 at row 1
            // with 8 active rows, rowStart is 0 and rowEnd is min(4, 8) = 4, so rows 0 to 3 are
            // scanned.
            int rowStart = Mathf.Max(cell.Row - radius, 0);
            int columnStart = Mathf.Max(cell.Column - radius, 0);
            int rowEnd = Mathf.Min(cell.Row + radius + 1, field.ActiveRows);
            int columnEnd = Mathf.Min(cell.Column + radius + 1, field.ActiveColumns);

            for (int i = rowStart; i < rowEnd; i++)
            {
                for (int j = columnStart; j < columnEnd; j++)
                {
                    // These four checks drop the corners of the clipped rectangle, not of the full
                    // square, so near an edge the cut lands on the rectangle's own corners. With
                    // radius 1 no corner is cut and the full 3x3 block is kept.
                    if (i == rowStart && j == columnStart && radius > 1)
                    {
                        continue;
                    }
                    
                    if (i == rowStart && j == columnEnd - 1 && radius > 1)
                    {
                        continue;
                    }
                    
                    if (i == rowEnd - 1 && j == columnStart && radius > 1)
                    {
                        continue;
                    }
                    
                    if (i == rowEnd - 1 && j == columnEnd - 1 && radius > 1)
                    {
                        continue;
                    }
                    
                    ActiveCell activeCell = field.GetActiveCell(i, j);

                    // The origin lies inside its own square and is excluded here, so it is never
                    // tweened or damaged as a target.
                    if (activeCell != cell)
                    {
                        affectedCells.Add(activeCell);
                    }
                }
            }

            return affectedCells;
        }

        public override void StartWithProcess(ActivationProcess process)
        {
            soundType.PlayAt(process.originCell.pToken.Transform.position);
            process.timer = time;
            process.originCell.IsBusy = true;
            // The origin stays busy while its token moves to the cell's position over a quarter of
            // time. Only after that is the token removed and the cell freed.
            process.originCell.pToken.Transform.DOLocalMove(process.originCell.LocalWorldPosition, time * 0.25f).OnComplete(() => {
                process.RemoveOriginToken(true);
                process.originCell.IsBusy = false;
            });
            for (int i = 0; i < process.affectedCells.Count; i++)
            {
                TweenToken(process.originCell, process.affectedCells[i]);
            }

            // This fills the inherited affectedBorderCells from the affected cells, so it must run
            // before the loop below reads that list.
            CompileAffectedBorderCells(process.affectedCells);
            
            for (int i = 0; i < affectedBorderCells.Count; i++)
            {
                TweenBorder(process.originCell, affectedBorderCells[i]);
            }

            if (activationFX != null)
            {
                GameObject goFx = GameObjectFactory.Instantiate(activationFX);
                 goFx.transform.SetParent(process.originCell.pField.ParentTransform, false);
                goFx.transform.localPosition = process.originCell.LocalWorldPosition;
                // The effect scales with the radius: radius 1 gives scale 1 and radius 2 gives
                // 1.5.
                goFx.transform.localScale = Vector3.one * ((radius+1)/2f);
            }
        }

        public override void UpdateWithProcess(ActivationProcess process)
        {
            TimerUpdate(process);
        }

        void TweenToken(IActiveCell originCell, ActiveCell targetCell)
        {
            // A busy cell is not moved or marked; it only raises the damaged event once its
            // distance delay has passed.
            if (targetCell.IsBusy)
            {
                blastDir = targetCell.LocalWorldPosition - originCell.LocalWorldPosition;
                // The delay is the distance in cells times delayPerCell: a diagonal neighbour is
                // about 1.414 cells away, so with delayPerCell 0.1 it is hit after about 0.14 s.
                delay = blastDir.magnitude / targetCell.pField.WorldCellSize * delayPerCell;
                DOTween.Sequence().AppendInterval(delay).OnComplete(() =>
                {
                    targetCell.pField.onActiveCellDamaged.Invoke(targetCell);
                });
            }
            else if (targetCell.pTopElement != null)
            {
                blastDir = targetCell.LocalWorldPosition - originCell.LocalWorldPosition;
                delay = blastDir.magnitude / targetCell.pField.WorldCellSize * delayPerCell;

                if (targetCell.pToken == targetCell.pTopElement)
                {
                    // The push is the unit direction scaled by 1/distance, so nearer tokens are
                    // pushed farther. A token 2 local units away moves 0.5 ×
                    // tweenDistanceMultiplier outward.
                    blastDir = blastDir.normalized * (1f / blastDir.magnitude) * tweenDistanceMultiplier;

                    
                    Sequence seq = DOTween.Sequence();
                    // A move to the current position only waits out the delay before dealing 1
                    // damage. The positions in the next two steps are read when the sequence is
                    // built, so the token pushes out and returns to where it started.
                    seq.Append(targetCell.pToken.Transform.DOLocalMove(targetCell.pToken.Transform.localPosition, delay).OnComplete(() => {
                        targetCell.pToken.OnDamage.Invoke(1);
                    }));
                    seq.Append(targetCell.pToken.Transform.DOLocalMove(targetCell.pToken.Transform.localPosition + blastDir, tweenTime * 0.25f).SetEase(Ease.OutSine));
                    seq.Append(targetCell.pToken.Transform.DOLocalMove(targetCell.pToken.Transform.localPosition, tweenTime * 0.75f).SetEase(Ease.OutCubic));   
                }
                else
                {
                    targetCell.pTopElement.Transform.DOLocalMove(targetCell.pTopElement.Transform.localPosition, delay).OnComplete(() =>
                    {
                        targetCell.pTopElement.OnDamage.Invoke(1);
                    });
                }

                // The cell stays busy for delay plus tweenTime, then is freed and reported as
                // cleared.
                targetCell.IsBusy = true;
                DOTween.Sequence().AppendInterval(delay + tweenTime).AppendCallback(() => {
                    targetCell.IsBusy = false;
                    targetCell.pField.onActiveCellCleared.Invoke(targetCell);
                });   
            }
        }

        void TweenBorder(IActiveCell originCell, BorderCell borderCell)
        {
            // A busy border is skipped entirely; a free one is damaged after its distance delay
            // and held busy until delay plus tweenTime.
            if (borderCell.IsBusy)
            {
                return;
            }
            if (borderCell.pBorderElement != null)
            {
                blastDir = borderCell.LocalWorldPosition - originCell.LocalWorldPosition;
                delay = blastDir.magnitude / borderCell.pField.WorldCellSize * delayPerCell;
                borderCell.pBorderElement.Transform.DOLocalMove(borderCell.pBorderElement.Transform.localPosition, delay).OnComplete(() =>
                {
                    borderCell.pBorderElement.OnDamage.Invoke(1);
                });
                borderCell.IsBusy = true;
                DOTween.Sequence().AppendInterval(delay + tweenTime).AppendCallback(() => {
                    borderCell.IsBusy = false;
                });   
            }
            
        }

    }
}
