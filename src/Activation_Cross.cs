/*
 * Builds a cross-shaped blast out of two line activations. On start, the origin token is slid into
 * place and removed, and neighbouring systems are told through a placeholder process to wait.
 * Horizontal and vertical line processes are then started on the origin and, when radius is above
 * zero, on its four direct neighbours. GetAffectedCells reports a plus-shaped band of rows and
 * columns around the origin. The process's own affectedCells list is left empty, so cells take
 * damage only through the child line processes. The tween helpers stagger damage by distance from
 * the origin and use the blastDir and delay fields as scratch space.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Match3Framework;
using Match3Framework.Core;
using Match3Framework.Processess;

[CreateAssetMenu(menuName = "Game/Data/Activations/Activation_Cross")]
public class Activation_Cross : Match3Framework.Activation
{
    /// <summary>
    /// How many rows above and below the origin, and columns left and right of it, GetAffectedCells
    /// takes in; zero gives a single row and column, and any value above zero also starts the four
    /// neighbour lines in StartWithProcess.
    /// </summary>
    public int radius;
    /// <summary>
    /// Total duration given to the process timer; the origin token is removed after a quarter of
    /// it.
    /// </summary>
    public float time;
    /// <summary>
    /// Seconds of wait per cell of distance from the origin before a target takes damage.
    /// </summary>
    public float delayPerCell;
    public float tweenTime;
    public float tweenDistanceMultiplier;
    public GameObject activationFX;
    public Activation activationLineH;
    public Activation activationLineV;

    /// <summary>
    /// Scratch values overwritten by each TweenToken or TweenBorder call; they are read at once
    /// while the tweens are built, so one call's values never reach another call's tweens.
    /// </summary>
    Vector3 blastDir;
    float delay;

    protected override List<ActiveCell> GetAffectedCells(ICell cell)
    {
        List<ActiveCell> setOfCells = new List<ActiveCell>();

        var field = cell.pField;
        int curmin, curmax;

        // The row band is clamped to the field, so radius 1 with the origin in row 0 gives rows 0
        // to 1.
        curmin = Mathf.Max(0, cell.Row - radius);
        curmax = Mathf.Min(cell.Row + radius, field.ActiveRows - 1);

        // Every column of each band row is collected; the column band below skips the cells
        // already taken at the crossings.
        for (int c = 0; c < field.ActiveColumns; c++)
            for (int r = curmin; r <= curmax; r++)
            {
                var found = field.GetActiveCell(r, c);
                if (found != cell)
                    setOfCells.Add(found);
            }

        curmin = Mathf.Max(0, cell.Column - radius);
        curmax = Mathf.Min(cell.Column + radius, field.ActiveColumns - 1);

        for (int r = 0; r < field.ActiveRows; r++)
            for (int c = curmin; c <= curmax; c++)
            {
                var found = field.GetActiveCell(r, c);
                // The Contains check keeps the crossing cells, already taken by the row band, from
                // being added twice.
                if (found != cell && !setOfCells.Contains(found))
                    setOfCells.Add(found);
            }

        // With radius 1 and the origin at row 4, column 3 of an 8 by 8 field, rows 3 to 5 give 23
        // cells and columns 2 to 4 add 15 more outside those rows, so 38 cells are returned.
        return setOfCells;
    }

    void StartActivation(Activation activation, ActiveCell cell)
    {
        // A null cell, such as a missing neighbour, starts no line.
        if (cell == null)
            return;

        var newProcess = activation.GetProcess(cell);
        // The child line runs with bRemoveToken off; the origin token is removed by this cross's
        // own process in StartWithProcess instead.
        newProcess.bRemoveToken = false;
        newProcess.Start();
    }

    public override void StartWithProcess(ActivationProcess process)
    {
        soundType.PlayAt(process.originCell.pToken.Transform.position);
        process.timer = time;
        process.originCell.IsBusy = true;
        // The origin token moves to its cell's position over a quarter of time and is then
        // removed; the cell stays busy until that finishes.
        process.originCell.pToken.Transform.DOLocalMove(process.originCell.LocalWorldPosition, time * 0.25f).
            OnComplete(() => { process.RemoveOriginToken(); process.originCell.IsBusy = false; });
        // Replaced with an empty list, so this process itself damages nothing and the line
        // processes started below do all the damage.
        process.affectedCells = new List<ActiveCell>();

        var originActiveCell = process.originCell as ActiveCell;

        //Inform systems that they should wait for process end
        var fakeProcess = new ActivationProcess();
        // The placeholder lists the four direct neighbours and is only raised through
        // onActivationProcess; it is never started.
        fakeProcess.originCell = originActiveCell;
        fakeProcess.affectedCells = new List<ActiveCell>();
        fakeProcess.affectedCells.Add(originActiveCell.pField.GetActiveCellInDirection(originActiveCell,CellDirection.Bottom));
        fakeProcess.affectedCells.Add(originActiveCell.pField.GetActiveCellInDirection(originActiveCell,CellDirection.Top));
        fakeProcess.affectedCells.Add(originActiveCell.pField.GetActiveCellInDirection(originActiveCell,CellDirection.Left));
        fakeProcess.affectedCells.Add(originActiveCell.pField.GetActiveCellInDirection(originActiveCell,CellDirection.Right));
        originActiveCell.pField.onActivationProcess.Invoke(fakeProcess);
        fakeProcess = null;

        //Horizontal Line on Origin Cell
        StartActivation(activationLineH, originActiveCell);

        //Vertical Line on Origin Cell
        StartActivation(activationLineV, originActiveCell);

        //Horizontal Lines on Vertical Neigbhours
        if (radius > 0)
        {
            // Horizontal lines on the cells above and below, plus vertical lines on the cells left
            // and right, make each arm three cells wide.
            StartActivation(activationLineH, 
                originActiveCell.pField.GetActiveCellInDirection(originActiveCell, CellDirection.Top));
            StartActivation(activationLineH,
               originActiveCell.pField.GetActiveCellInDirection(originActiveCell, CellDirection.Bottom));

            StartActivation(activationLineV,
                originActiveCell.pField.GetActiveCellInDirection(originActiveCell, CellDirection.Left));
            StartActivation(activationLineV,
               originActiveCell.pField.GetActiveCellInDirection(originActiveCell, CellDirection.Right));
        }
    }

    /// <summary>
    /// Spawns activationFX under the field at the cell's position, turned 90 degrees about z when
    /// vertical. DontRequireReceiver lets FX prefabs that lack SetColorType or SpawnObjects still
    /// spawn. A null cell gives null and spawns nothing.
    /// </summary>
    GameObject PlaceFXAt(IActiveCell cell, bool bVertical, ColorType colorType)
    {
        if (cell == null)
            return null;
        var fx = LandeLor.GameObjectFactory.Instantiate(activationFX);
        fx.transform.SetParent(cell.pField.ParentTransform, false);
        fx.transform.localPosition = cell.LocalWorldPosition;
        fx.transform.rotation = Quaternion.AngleAxis(bVertical ? 90 : 0, new Vector3(0, 0, 1));
        fx.SendMessage("SetColorType", colorType, SendMessageOptions.DontRequireReceiver);
        fx.SendMessage("SpawnObjects", SendMessageOptions.DontRequireReceiver);
        return fx;
    }

    public override void UpdateWithProcess(ActivationProcess process)
    {
        // Advances the process through the base TimerUpdate, starting from the timer set to time
        // in StartWithProcess.
        TimerUpdate(process);
    }

    void TweenToken(IActiveCell originCell, ActiveCell targetCell)
    {
        // A busy cell gets no tween; only onActiveCellDamaged is raised, after the same
        // distance-based delay.
        if (targetCell.IsBusy)
        {
            blastDir = targetCell.LocalWorldPosition - originCell.LocalWorldPosition;
            // The delay grows with distance in cells: a target 3 cells away with delayPerCell 0.1
            // waits 0.3 seconds.
            delay = blastDir.magnitude / targetCell.pField.WorldCellSize * delayPerCell;
            Sequence mySequence = DOTween.Sequence()
                .AppendInterval(delay)
                .OnComplete(() => { targetCell.pField.onActiveCellDamaged.Invoke(targetCell); });
            return;
        }

        blastDir = targetCell.LocalWorldPosition - originCell.LocalWorldPosition;
        delay = blastDir.magnitude / targetCell.pField.WorldCellSize * delayPerCell;

        if (targetCell.pTopElement != null)
        {
            if (targetCell.pToken == targetCell.pTopElement)
            {
                // The knock-back length is tweenDistanceMultiplier divided by the distance, so
                // nearer tokens move further: multiplier 0.5 at 2 world units gives 0.25.
                // GetAffectedCells leaves out the origin, so for its cells the distance is above
                // zero.
                blastDir = blastDir.normalized * (1f / blastDir.magnitude) * tweenDistanceMultiplier;
                // The first move goes to the token's current position and only serves as a wait of
                // delay before OnDamage. The push and the elastic return follow, and the return
                // targets the position read now, before any movement.
                Sequence mySequence = DOTween.Sequence()
                    .Append(targetCell.pToken.Transform.DOLocalMove(targetCell.pToken.Transform.localPosition, delay)
                    .OnComplete(() => targetCell.pToken.OnDamage.Invoke(1)));
                mySequence.Append(targetCell.pToken.Transform.DOLocalMove(
                        targetCell.pToken.Transform.localPosition + blastDir,
                        tweenTime * 0.25f).SetEase(Ease.InSine));
                mySequence.Append(targetCell.pToken.Transform.DOLocalMove(
                    targetCell.pToken.Transform.localPosition,
                        tweenTime * 0.75f).SetEase(Ease.InOutElastic));

            }
            else
            {
                // When something sits above the token, only that top element is damaged after the
                // delay, with no knock-back.
                targetCell.pTopElement.Transform.DOLocalMove(targetCell.pTopElement.Transform.localPosition, delay)
                    .OnComplete(() => targetCell.pTopElement.OnDamage.Invoke(1));

            }
            // The cell stays busy for delay plus tweenTime, and then onActiveCellCleared fires; a
            // cell with no top element is neither marked busy nor reported.
            targetCell.IsBusy = true;
            Sequence myClearSequence = DOTween.Sequence()
                    .AppendInterval(delay + tweenTime)
                            .AppendCallback(() => { targetCell.IsBusy = false; targetCell.pField.onActiveCellCleared.Invoke(targetCell); });

        }
    }

    void TweenBorder(IActiveCell originCell, BorderCell borderCell)
    {
        // A busy border is left alone, with no damage queued.
        if (borderCell.IsBusy)
        {
            return;
        }

        if (borderCell.pBorderElement != null)
        {
            Debug.Log("damaging " + borderCell.ToString());
            blastDir = borderCell.LocalWorldPosition - originCell.LocalWorldPosition;
            delay = blastDir.magnitude / borderCell.pField.WorldCellSize * delayPerCell;

            borderCell.pBorderElement.Transform.DOLocalMove(borderCell.pBorderElement.Transform.localPosition, delay)
                .OnComplete(() => borderCell.pBorderElement.OnDamage.Invoke(1));

            borderCell.IsBusy = true;
            Sequence myClearSequence = DOTween.Sequence()
                .AppendInterval(delay + tweenTime)
                    .AppendCallback(() => { borderCell.IsBusy = false; });

        }
    }
}
