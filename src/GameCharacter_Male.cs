/*
 * Drops a number of bombs, set by skill level, onto distinct cells whose top element is damageable
 * or absent. Each bomb explodes on landing and deals one damage to its cell and to each of its
 * four neighbours. WaitForInput runs once: it unsubscribes itself, starts a turn and an
 * ActivationProcess, and schedules one bomb per dropDelay. It finishes the process after the
 * latest landing plus one more dropDelay, then hooks Deactivate to the end of the turn. DropBomb
 * handles one bomb's flight, blast and effects.
 */
using System.Collections.Generic;
using DG.Tweening;
using Match3Framework;
using Match3Framework.Core;
using Match3Framework.Processess;
using LandeLor;
using UnityEngine;

[CreateAssetMenu(menuName = "Game/Inventory/GameCharacters/GameCharacter_Male")]
public class GameCharacter_Male : GameCharacter
{
	public GameObject bombFX;
	public GameObject bombExplosionFX;
	public SoundType bombExplosionSoundType;
	public float dropTime;
	public float dropDelay;
	public Ease dropEase;
	/// <summary>
	/// Bombs per skill level; fewer drop if the board runs out of valid cells.
	/// </summary>
	public int[] bombsPerSkillLevel;

	public override string SkillDescriptionAmount
	{
		get
		{
			return bombsPerSkillLevel[SkillLevel].ToString();
		}
	}

	public override string SkillDescriptionUpgrade
	{
		get
		{
			int newLevel = GetSkillLevel(curLevelNum + 1);
			if (newLevel != SkillLevel) return "+" + (bombsPerSkillLevel[newLevel] - bombsPerSkillLevel[SkillLevel]);
			return string.Empty;
		}
	}

	protected override void WaitForInput()
	{
		FieldController.Instance.onUpdate -= WaitForInput;
		bSelected.Value = false;

		FieldController.Instance.GetField().bTurnCounts = false;
		FieldController.Instance.GetField().onTurnStarted.Invoke();
		FieldController.Instance.EnableSystems();
		ActivationProcess fakeProcess = new ActivationProcess();
		fakeProcess.Start();

		float yetToFinish = 0;
		float delay = 0;

		List<ActiveCell> dropped = new List<ActiveCell>();

		for(int i = 0; i < bombsPerSkillLevel[SkillLevel]; i++)
		{
			ActiveCell chosenActiveCell = null;
			List<ActiveCell> freeCells = FieldController.Instance.GetField().GetValidInnerActiveCells();
			// Cells already hit or with a non-damageable top element are left out; with none left
			// no more bombs drop.
			freeCells.RemoveAll(cell => dropped.Contains(cell) || (cell.pTopElement != null && cell.pTopElement.IsDamageable == false));
			if (freeCells.Count == 0) break;

			freeCells.Shuffle();
			chosenActiveCell = freeCells[0];
			// Those cells were left out above, so the first candidate always qualifies.
			while (dropped.Contains(chosenActiveCell) || (chosenActiveCell.pTopElement != null && chosenActiveCell.pTopElement.IsDamageable == false))
			{
				freeCells.Shuffle();
				chosenActiveCell = freeCells[0];
			}
			dropped.Add(chosenActiveCell);
				
			// DropBomb returns only the flight time, so the start delay is added here.
			yetToFinish = Mathf.Max(yetToFinish, delay + DropBomb(chosenActiveCell, delay));

			delay += dropDelay;
		}

		// The latest landing plus one more stagger, e.g. 3 bombs at dropDelay 0.2 whose flights
		// all take 0.5 give 1.1 seconds.
		yetToFinish += dropDelay;

		Sequence finishSequence = DOTween.Sequence();
        finishSequence.AppendInterval(yetToFinish).OnComplete(() => 
		{
			fakeProcess.Finish();
			// Deactivate runs at the end of the turn started above and unhooks itself.
			FieldController.Instance.GetField().onTurnFinished.AddListener(Deactivate);
		});
	}

	public override void Deactivate()
	{
		FieldController.Instance.GetField().onTurnFinished.RemoveListener(Deactivate);
		base.Deactivate();
	}

	float DropBomb(ActiveCell cell, float delay)
	{
		GameObject bomb = GameObjectFactory.Instantiate(bombFX, false);
		bomb.transform.SetParent(cell.pField.ParentTransform, false);
		// The bomb starts at the spawn point, converted into the field's local space.
		bomb.transform.localPosition = bomb.transform.parent.InverseTransformPoint(spawnPosition);

		Vector3 dir = cell.LocalWorldPosition - bomb.transform.localPosition;
		// Rotated about Z so that its up axis points along the flight direction in world space.
		bomb.transform.rotation = Quaternion.AngleAxis(Vector3.SignedAngle(Vector3.up, cell.pField.ParentTransform.TransformVector(dir), Vector3.forward), Vector3.forward);

		// Flight time scales so that 11 cells of distance take dropTime, e.g. 2.2 cells take a
		// fifth of it.
		float time = dir.magnitude / (FieldController.Instance.GetField().WorldCellSize * 11f) * dropTime;

		Sequence seq = DOTween.Sequence();

		seq.AppendInterval(delay).OnComplete(() => 
		{
			// The bomb stops half a cell short of the cell center along the flight line, moving
			// with dropEase.
			bomb.transform.DOLocalMove(cell.LocalWorldPosition - dir.normalized * FieldController.Instance.GetField().WorldCellSize * .5f, time, false).SetEase(dropEase)
			.OnComplete(() => 
			{
				GameObjectFactory.Destroy(bomb);

				ColorType chosenColorType = Config.Instance.match3Data.GetRandomValidColorType();
				ActivationProcess blastProcess = new ActivationProcess();
				blastProcess.originCell = cell;
				blastProcess.affectedCells = new List<ActiveCell>();
				// A neighbour lookup that yields null stays in the list, and DamageCell skips it.
				blastProcess.affectedCells.Add(cell.pField.GetActiveCellInDirection(cell, CellDirection.Bottom));
				blastProcess.affectedCells.Add(cell.pField.GetActiveCellInDirection(cell, CellDirection.Top));
				blastProcess.affectedCells.Add(cell.pField.GetActiveCellInDirection(cell, CellDirection.Left));
				blastProcess.affectedCells.Add(cell.pField.GetActiveCellInDirection(cell, CellDirection.Right));
				// The field is told about the blast before any damage is dealt.
				cell.pField.onActivationProcess.Invoke(blastProcess);
				DamageCell(blastProcess.originCell as ActiveCell);
				for(int i = 0; i < blastProcess.affectedCells.Count; i++)
				{
					DamageCell(blastProcess.affectedCells[i]);
				}
				blastProcess = null;

				// The explosion FX sits on the target cell, and the sound plays at its world
				// position.
				GameObject fx = GameObjectFactory.Instantiate(bombExplosionFX, false);
				fx.transform.SetParent(cell.pField.ParentTransform, false);
				fx.transform.localPosition = cell.LocalWorldPosition;

				bombExplosionSoundType.PlayAt(fx.transform.position);
			});
		});

		return time;
	}

    /// <summary>
    /// Deals one damage to the cell's top element, skipping null cells and cells with no top
    /// element.
    /// </summary>
    void DamageCell(ActiveCell cell)
    {
        if (cell != null && cell.pTopElement != null)
        {
            cell.pTopElement.OnDamage.Invoke(1);
        }
    }
}
