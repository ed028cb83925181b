/*
 * Clears a full row or column through the origin cell. GetAffectedCells returns every other cell
 * of that row or column, depending on bHorizontal. StartWithProcess schedules removal of the
 * origin token, then tweens and damages each affected cell and each border cell the base class
 * compiles from them. Delays grow with distance from the origin, so the damage sweeps outward. A
 * line-shaped FX is spawned at the origin, tinted from the origin's top element when that element
 * has a color type.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Match3Framework.Core;
using Match3Framework.Processess;

[CreateAssetMenuAttribute(menuName = "Game/Data/Activations/Activation_Line")]
public class Activation_Line : Match3Framework.Activation
{
    /// <summary>
    /// True clears the origin's row and false its column; it also sets the FX rotation, 0 degrees
    /// for a row and 90 for a column.
    /// </summary>
    public bool bHorizontal;
    public float time;
    public float delayPerCell;
    public float tweenTime;
    public float tweenDistanceMultiplier;
    public GameObject activationFX;
       
    Vector3 blastDir;
    float delay;

    protected override List<ActiveCell> GetAffectedCells(ICell cell)
    {
        List<ActiveCell> setOfCells = new List<ActiveCell>();

        var field = cell.pField;

        if (bHorizontal)
        {
            for (int c = 0; c < field.ActiveColumns; c++)
            {
                // On an 8-column field with the origin at row 2, column 5, this yields columns 0
                // to 4 and 6 to 7 of row 2, seven cells.
                var found = field.GetActiveCell(cell.Row, c);
                if (found != cell)
                    setOfCells.Add(found);
            }
        }
        else
        {
            for (int r = 0; r < field.ActiveRows; r++)
            {
                var found = field.GetActiveCell(r, cell.Column);
                if (found != cell)
                    setOfCells.Add(found);
            }
        }

        return setOfCells;
    }

    public override void StartWithProcess(ActivationProcess process)
    {
        // The sound is placed at the origin's world position, converted from its field-local
        // position.
        soundType.PlayAt(process.originCell.pField.ParentTransform.TransformPoint(process.originCell.LocalWorldPosition));
        process.timer = time;
        process.originCell.IsBusy = true;
        // After a quarter of time the origin token is removed and the cell freed; until then the
        // origin stays busy.
        Sequence mySequence = DOTween.Sequence()
              .AppendInterval(time*0.25f)
              .OnComplete(() => {
                  process.RemoveOriginToken();
                  process.originCell.IsBusy = false;
              });

        // affectedCells must be filled before this point.
        foreach (var aCell in process.affectedCells)
        {
            // Each target's delay comes from its own distance, so damage sweeps outward from the
            // origin in both directions.
            TweenToken(process.originCell, aCell);
        }
        
        // Fills the inherited affectedBorderCells from the affected cells; the loop below reads
        // that list, so this call must come first.
        CompileAffectedBorderCells(process.affectedCells);
        foreach (BorderCell borderCell in affectedBorderCells)
        {
            TweenBorder(process.originCell, borderCell);
        }

        if (activationFX != null)
        {
            var fx = LandeLor.GameObjectFactory.Instantiate(activationFX);
            fx.transform.SetParent(process.originCell.pField.ParentTransform, false);
            fx.transform.localPosition = process.originCell.LocalWorldPosition;
            fx.transform.rotation = Quaternion.AngleAxis(bHorizontal ? 0 : 90, new Vector3(0, 0, 1));
            // Color is sent only when the origin has a top element with a color type; otherwise no
            // color is sent.
            if (process.originCell.pTopElement != null && process.originCell.pTopElement.ColorType != null)
            {
                fx.SendMessage("SetColorType", process.originCell.pTopElement.ColorType, SendMessageOptions.DontRequireReceiver);
            }
            fx.SendMessage("SpawnObjects", SendMessageOptions.DontRequireReceiver);
        }
    }

    public override void UpdateWithProcess(ActivationProcess process)
    {
        // Counts down the timer set in StartWithProcess through the base TimerUpdate.
        TimerUpdate(process);
    }

    void TweenToken(IActiveCell originCell, ActiveCell targetCell)
    {
        // Busy cells are not animated; they are only reported as damaged once their delay has
        // passed.
        if (targetCell.IsBusy)
        {
            blastDir = targetCell.LocalWorldPosition - originCell.LocalWorldPosition;
            delay = blastDir.magnitude / targetCell.pField.WorldCellSize * delayPerCell;
            Sequence mySequence = DOTween.Sequence()
                .AppendInterval(delay)
                .OnComplete(() => {
                    targetCell.pField.onActiveCellDamaged.Invoke(targetCell); });
            return;
        }

        blastDir = targetCell.LocalWorldPosition - originCell.LocalWorldPosition;
        delay = blastDir.magnitude / targetCell.pField.WorldCellSize * delayPerCell;

        if (targetCell.pTopElement != null)
        {
            if (targetCell.pToken == targetCell.pTopElement)
            {
                // The push distance is tweenDistanceMultiplier over the distance: a target one
                // world unit away moves the full multiplier, and one four units away moves a
                // quarter of it.
                blastDir = blastDir.normalized* (1f / blastDir.magnitude) * tweenDistanceMultiplier;
                // Moving to the current position over delay acts as a timed wait before OnDamage.
                Sequence mySequence = DOTween.Sequence()
                    .Append(targetCell.pToken.Transform.DOLocalMove(targetCell.pToken.Transform.localPosition, delay)
                    .OnComplete(() => targetCell.pToken.OnDamage.Invoke(1)));
                mySequence.Append( targetCell.pToken.Transform.DOLocalMove(
                        targetCell.pToken.Transform.localPosition + blastDir,
                        tweenTime*0.25f).SetEase(Ease.InSine));
                mySequence.Append( targetCell.pToken.Transform.DOLocalMove(
                    targetCell.pToken.Transform.localPosition,
                        tweenTime*0.75f).SetEase(Ease.InOutElastic));

            }
            else
            {
                targetCell.pTopElement.Transform.DOLocalMove(targetCell.pTopElement.Transform.localPosition, delay)
                    .OnComplete(() => targetCell.pTopElement.OnDamage.Invoke(1));

            }
            // Busy for delay plus tweenTime, which matches the end of the 25% push followed by the
            // 75% return.
            targetCell.IsBusy = true;
            Sequence myClearSequence = DOTween.Sequence()
                    .AppendInterval(delay + tweenTime)
                            .AppendCallback(() => { targetCell.IsBusy = false;  targetCell.pField.onActiveCellCleared.Invoke(targetCell); });

        }
    }

    void TweenBorder(IActiveCell originCell, BorderCell borderCell)
    {
        if (borderCell.IsBusy)
        {
            return;
        }

        if (borderCell.pBorderElement != null)
        {
            // Uses the same distance-based delay as tokens, so a border is hit when the sweep
            // reaches it.
            blastDir = borderCell.LocalWorldPosition - originCell.LocalWorldPosition;
            delay = blastDir.magnitude / borderCell.pField.WorldCellSize * delayPerCell;

            borderCell.pBorderElement.Transform.DOLocalMove(borderCell.pBorderElement.Transform.localPosition, delay)
                .OnComplete(() => borderCell.pBorderElement.OnDamage.Invoke(1));

            // Held busy for delay plus tweenTime, so a second line inside that window skips this
            // border.
            borderCell.IsBusy = true;
            Sequence myClearSequence = DOTween.Sequence()
                .AppendInterval(delay + tweenTime)
                    .AppendCallback(() => { borderCell.IsBusy = false; });

        }
    }
}
