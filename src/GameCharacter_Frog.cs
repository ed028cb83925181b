/*
 * Lets the player drag over cells whose token is the top element and can be damaged, and once
 * tokensBySkill cells are picked, damages each of them in turn. Releasing the mouse clears the
 * picks, so all the cells have to be gathered in a single drag. RemoveSelected marks the cells
 * busy, starts a turn and an ActivationProcess, and staggers the hits by removalDelay. After the
 * last hit plus removalTime, it frees the cells, finishes the process, reports each cell as
 * cleared and hooks Deactivate to the end of the turn.
 */
using System.Collections.Generic;
using DG.Tweening;
using Match3Framework;
using Match3Framework.Core;
using Match3Framework.Processess;
using LandeLor;
using UniRx;
using UnityEngine;

[CreateAssetMenu(menuName = "Game/Inventory/GameCharacters/GameCharacter_Frog")]
public class GameCharacter_Frog : GameCharacter
{
	public GameObject cellSelectionBracketsPrefab;
	public GameObject removalFX;
	public float removalTime;
	public float removalDelay;
	/// <summary>
	/// Number of cells to pick, indexed by skill level.
	/// </summary>
	public int[] tokensBySkill;

	private List<ActiveCell> selection;
	private List<GameObject> selectionBrackets;

	public override string SkillDescriptionAmount
	{
		get
		{
			return tokensBySkill[SkillLevel].ToString();
		}
	}

	public override string SkillDescriptionUpgrade
	{
		get
		{
			int newLevel = GetSkillLevel(curLevelNum + 1);
			if (newLevel != SkillLevel) return "+" + (tokensBySkill[newLevel] - tokensBySkill[SkillLevel]);
			return string.Empty;
		}
	}

	public override void Activate(Vector3 spawnPosition)
	{
		selection = new List<ActiveCell>();
		selectionBrackets = new List<GameObject>();
		EventManager.TriggerEvent("OnMaskGUI");

		base.Activate(spawnPosition);
	}

	public override void Deactivate()
	{
		FieldController.Instance.GetField().onTurnFinished.RemoveListener(Deactivate);
		base.Deactivate();
	}

	protected override void WaitForInput()
	{
		if (Input.GetMouseButtonUp(0))
		{
			selection = new List<ActiveCell>();

			for (int i = 0; i < selectionBrackets.Count; i++)
			{
				GameObjectFactory.Destroy(selectionBrackets[i]);
			}
			selectionBrackets = new List<GameObject>();
		}

		if (Input.GetMouseButton(0))
		{
			ActiveCell activeCell = FieldController.Instance.GetField().GetActiveCell(FieldController.Instance.GetField().ParentTransform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)));
			// A cell qualifies only once per drag, and only when its token is the top element and
			// that element is damageable.
			if (activeCell != null && !selection.Contains(activeCell) && activeCell.pToken != null && activeCell.pTopElement == activeCell.pToken && activeCell.pTopElement.IsDamageable)
			{
				selection.Add(activeCell);

				GameObject selectionBracket = GameObjectFactory.Instantiate(cellSelectionBracketsPrefab, false);
				selectionBracket.transform.SetParent(activeCell.pField.ParentTransform, false);
				selectionBracket.transform.localPosition = activeCell.LocalWorldPosition;
				selectionBrackets.Add(selectionBracket);

				// Reaching the count ends input in the same frame, so later drag frames add
				// nothing.
				if (selection.Count >= tokensBySkill[SkillLevel])
				{
					FieldController.Instance.onUpdate -= WaitForInput;
					bSelected.Value = false;
					RemoveSelected();
				}
			}
		}
	}

	void RemoveSelected()
	{
		EventManager.TriggerEvent("OnCharacterFinishSelection");
		EventManager.TriggerEvent("OnUnmaskGUI");

		for (int i = 0; i < selection.Count; i++)
		{
			selection[i].IsBusy = true;
		}

		FieldController.Instance.EnableSystems();
		FieldController.Instance.GetField().bTurnCounts = false;
		FieldController.Instance.GetField().onTurnStarted.Invoke();
		ActivationProcess fakeProcess = new ActivationProcess();
		fakeProcess.Start();

		// Cell i is hit i*removalDelay after the start; e.g. 3 cells with removalDelay 0.1 and
		// removalTime 0.5 are hit at 0, 0.1 and 0.2 and released at 0.8.
		float totalTime = 0;
		float delay = 0;

		for (int i = 0; i < selection.Count; i++)
		{
			ActiveCell cell = selection[i];
			// Brackets were added together with their cells, so index i pairs each cell with its
			// own bracket.
			GameObject bracket = selectionBrackets[i];

			Sequence seq = DOTween.Sequence();

			seq.AppendInterval(delay).OnComplete(() => 
			{
				GameObjectFactory.Destroy(bracket);

				GameObject fx = GameObjectFactory.Instantiate(removalFX, false);
				fx.transform.SetParent(cell.pField.ParentTransform, false);
				fx.transform.localPosition = cell.LocalWorldPosition;

				cell.pTopElement.OnDamage.Invoke(1);
			});

			delay += removalDelay;
		}

		totalTime = delay + removalTime;

		Sequence seq2 = DOTween.Sequence();

		// The cells stay busy until every hit has had removalTime to play out, and
		// onActiveCellCleared is raised only after the process finishes.
		seq2.AppendInterval(totalTime).OnComplete(() => 
		{
			for (int i = 0; i < selection.Count; i++)
			{
				selection[i].IsBusy = false;
			}

			fakeProcess.Finish();

			for (int i = 0; i < selection.Count; i++)
			{
				FieldController.Instance.GetField().onActiveCellCleared.Invoke(selection[i]);
			}

			// Deactivate runs when this turn ends and removes the listener itself.
			FieldController.Instance.GetField().onTurnFinished.AddListener(Deactivate);
		});
	}
}
