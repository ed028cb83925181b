/*
 * Character whose skill rewinds the board to its state before the last counted turn. After each
 * counted turn it moves its previous snapshot into lastState and records the field, moves, score,
 * four target amounts and bonus item counts. Activation goes ahead only when an older snapshot
 * exists, and it refunds part of the spent segment based on skill tier. On the next field update
 * it slides the field out, restores that snapshot, slides the field back and deactivates.
 */
using UnityEngine;
using Match3Framework;
using LandeLor;
using DG.Tweening;
using System.Collections.Generic;
using Match3Framework.Core;

public class DoggoGameState {
	public FieldData fieldData;

	public int score;
	      
	public int turns;

	public int target1_amount;
	public int target2_amount;
	public int target3_amount;
	public int target4_amount;

	public List<int> bonusItemAmounts;
}

[CreateAssetMenu(menuName = "Game/Inventory/GameCharacters/GameCharacter_Doggo")]
public class GameCharacter_Doggo : GameCharacter {
	public GameObject blackCanvasPrefab;

	DoggoGameState curState;
	DoggoGameState lastState;

	/// <summary>
	/// Gives the percent of BarScore refunded for each skill tier, indexed by SkillLevel, so it
	/// needs an entry for every tier that can be reached, up to 3.
	/// </summary>
	public int[] skillUsageReturnPercent;

	#region implemented abstract members of GameCharacter

	public override string SkillDescriptionAmount {
		get {
			return skillUsageReturnPercent[this.SkillLevel] + "%";
		}
	}

	public override string SkillDescriptionUpgrade {
		get {
			int upgradedLevel = GetSkillLevel(curLevelNum + 1);

			// The gain shows only when the next level crosses into a new tier: with [10, 20, 30]
			// at level 9, the next tier is 1 and the text is +10%.
			return upgradedLevel == this.SkillLevel ? string.Empty : "+" + (skillUsageReturnPercent[upgradedLevel] - skillUsageReturnPercent[this.SkillLevel]) + "%";
		}
	}

	public override void InvalidateStartValues() {
		base.InvalidateStartValues();

		curState = null;
		lastState = null;

		if(FieldController.Instance) {
			FieldController.Instance.GetField().onTurnFinished.AddListener(OnTurnFinishedListener);
		}
	}

	void OnTurnFinishedListener() {
		if(FieldController.Instance.GetField().bTurnCounts) {
			// lastState becomes the board after the previous counted turn, which is the board
			// before the latest one.
			lastState = curState;
			curState = new DoggoGameState();

			curState.fieldData = FieldController.Instance.GetField().Serialize();

			curState.turns = MissionType.Instance.guiVM.moves.Value;

			curState.score = MissionType.Instance.guiVM.score.Value;

			curState.target1_amount = MissionType.Instance.guiVM.GetTargetAmount(0);
			curState.target2_amount = MissionType.Instance.guiVM.GetTargetAmount(1);
			curState.target3_amount = MissionType.Instance.guiVM.GetTargetAmount(2);
			curState.target4_amount = MissionType.Instance.guiVM.GetTargetAmount(3);

			curState.bonusItemAmounts = new List<int>();
			for(int i = 0; i < MyGameSettings.Instance.bonusItems.Length; i++) {
				curState.bonusItemAmounts.Add(MyGameSettings.Instance.bonusItems[i].amount.Value);
			}
		}
	}

	public override void Activate (Vector3 spawnPosition) {
		if(lastState != null) {
			base.Activate(spawnPosition);

			// The refund comes after base has spent the segment: a BarScore of 266 at 20% adds
			// floor(53.2) = 53.
			curScore.Value += Mathf.FloorToInt(BarScore * skillUsageReturnPercent[SkillLevel] / 100f);
		} else {
			Debug.Log(this + " no data");
		}
	}

	protected override void WaitForInput () {
		// Unhooks itself at once, so the rewind runs only once per activation.
		FieldController.Instance.onUpdate -= WaitForInput;

		this.bSelected.Value = false;

		Sequence sequence = DOTween.Sequence();

		sequence
			.Append(
				FieldController.Instance.GetField().ParentTransform.DOLocalMove(FieldController.Instance.GetField().ParentTransform.localPosition + Vector3.right * FieldController.Instance.GetField().WorldCellSize * 10f * 2f, 0.5f).SetEase(Ease.InSine)
				.OnComplete(() => {
					FieldController.Instance.GetField().ClearSoft();

					Debug.Log("Deserialize " + lastState);

					FieldController.Instance.GetField().ForEveryBorderInnerCell(cell => {
						// Before Deserialize runs, border cells alternate their orientation by row
						// parity.
						cell.IsHorizontal = cell.Row % 2 == 0;
					});

					FieldController.Instance.GetField().Deserialize(lastState.fieldData);

					FieldController.Instance.GetField().ForEveryActiveCell(cell => {
						// Cells left with no top element after the restore become spawners.
						cell.IsSpawner = cell.pTopElement == null;
					});

					// init vm
					MissionType.Instance.guiVM.moves.Value = lastState.turns;

					MissionType.Instance.guiVM.score.Value = lastState.score;

					MissionType.Instance.guiVM.SetTargetAmount(0, lastState.target1_amount);
					MissionType.Instance.guiVM.SetTargetAmount(1, lastState.target2_amount);
					MissionType.Instance.guiVM.SetTargetAmount(2, lastState.target3_amount);
					MissionType.Instance.guiVM.SetTargetAmount(3, lastState.target4_amount);

					for(int i = 0; i < MyGameSettings.Instance.bonusItems.Length; i++) {
						MyGameSettings.Instance.bonusItems[i].amount.Value = lastState.bonusItemAmounts[i];
					}

					// The restored snapshot becomes current and lastState is cleared, so another
					// rewind needs a new counted turn first.
					curState = lastState;
					lastState = null;
				})
			);


		sequence
			.Append(
				FieldController.Instance.GetField().ParentTransform.DOLocalMove(FieldController.Instance.GetField().ParentTransform.localPosition, 0.5f).SetEase(Ease.OutSine)
				.OnComplete(() =>
				{
					EventManager.TriggerEvent("OnCharacterFinishSelection");

					Deactivate();
				})
			);



		// The overlay fades in over 0.5 s and out over 0.5 s, alongside the two 0.5 s slides, and
		// is then destroyed.
		var blackCanvas = blackCanvasPrefab.Instantiate();

		var blackCanvasGroup = blackCanvas.GetComponent<CanvasGroup>();
		blackCanvasGroup.alpha = 0;

		Sequence fadeSequence = DOTween.Sequence();

		fadeSequence.Append(blackCanvasGroup.DOFade(1.0f, 0.5f).SetEase(Ease.InSine));
		fadeSequence.Append(blackCanvasGroup.DOFade(0, 0.5f).SetEase(Ease.OutSine)).OnComplete(()=>{
			blackCanvas.Destroy();
		});
	}

	#endregion
}
