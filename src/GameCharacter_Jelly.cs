/*
 * Lets the player click tokensBySkill cells that hold a token and have a damageable top element,
 * then damages them one after another. Each click on a new qualifying cell adds a bracket, while
 * clicks on cells already picked are ignored. When the count is reached, input stops and
 * RemoveSelected marks the cells busy, starts a turn and an ActivationProcess, and hits each cell
 * removalDelay apart with FX. After the last hit plus removalTime, it frees the cells, finishes
 * the process, reports each cleared cell and waits for the turn's end to deactivate.
 */
using System.Collections.Generic;
using DG.Tweening;
using Match3Framework;
using Match3Framework.Core;
using Match3Framework.Processess;
using LandeLor;
using UniRx;
using UnityEngine;

[CreateAssetMenu(menuName = "Game/Inventory/GameCharacters/GameCharacter_Jelly")]
public class GameCharacter_Jelly : GameCharacter
{
    public GameObject cellSelectionBracketsPrefab;
    public GameObject removalFX;
    public float removalTime;
    public float removalDelay;
    /// <summary>
    /// Cells to pick per skill level; the description properties show this value and its gain at
    /// the next level.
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
            // e.g. 3 at the current skill level and 5 at the next gives "+2".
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
        if (Input.GetMouseButtonDown(0))
        {
            ActiveCell activeCell = FieldController.Instance.GetField().GetActiveCell(FieldController.Instance.GetField().ParentTransform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)));
            // The top element need not be the token itself; it only has to be damageable.
            if (activeCell != null && !selection.Contains(activeCell) && activeCell.pToken != null && activeCell.pTopElement.IsDamageable)
            {
                selection.Add(activeCell);

                GameObject selectionBracket = GameObjectFactory.Instantiate(cellSelectionBracketsPrefab, false);
                selectionBracket.transform.SetParent(activeCell.pField.ParentTransform, false);
                selectionBracket.transform.localPosition = activeCell.LocalWorldPosition;
                selectionBrackets.Add(selectionBracket);

                // The click that reaches the count ends input and starts removal in the same
                // frame.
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

        // The busy marks stay on the picked cells for the whole removal, until the final interval
        // clears them.
        for (int i = 0; i < selection.Count; i++)
        {
            selection[i].IsBusy = true;
        }

        FieldController.Instance.EnableSystems();
        FieldController.Instance.GetField().bTurnCounts = false;
        FieldController.Instance.GetField().onTurnStarted.Invoke();
        ActivationProcess fakeProcess = new ActivationProcess();
        fakeProcess.Start();

        float totalTime = 0;
        float delay = 0;

        for (int i = 0; i < selection.Count; i++)
        {
            ActiveCell cell = selection[i];
            GameObject bracket = selectionBrackets[i];

            Sequence seq = DOTween.Sequence();

            // Each hit is scheduled on its own sequence; with 4 cells and removalDelay 0.15 they
            // land at 0, 0.15, 0.3 and 0.45, and the final interval is 0.6 plus removalTime.
            seq.AppendInterval(delay).OnComplete(() => 
            {
                GameObjectFactory.Destroy(bracket);

                GameObject fx = GameObjectFactory.Instantiate(removalFX, false);
                fx.transform.SetParent(cell.pField.ParentTransform, false);
                fx.transform.localPosition = cell.LocalWorldPosition;

                // Deals one point of damage through the element's OnDamage event, reading the top
                // element when the hit happens rather than when it was scheduled.
                cell.pTopElement.OnDamage.Invoke(1);
            });

            delay += removalDelay;
        }

        totalTime = delay + removalTime;

        Sequence seq2 = DOTween.Sequence();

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

            // Deactivate fires at the end of the turn started above and unhooks itself.
            FieldController.Instance.GetField().onTurnFinished.AddListener(Deactivate);
        });
    }
}
