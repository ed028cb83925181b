/*
 * Lets the player pick two cells whose top elements are interactable, swaps those elements with a
 * tween, and then starts a turn in which the pair is registered for matching. Activate masks the
 * GUI, resets the selection lists and adds a share of BarScore to curScore. WaitForInput reads
 * clicks until the second pick, then unsubscribes from onUpdate and runs the animation. The cells'
 * data is swapped only after the tween time has passed, and Deactivate is then hooked to the end
 * of that turn.
 */
using DG.Tweening;
using Match3Framework;
using Match3Framework.Core;
using Match3Framework.Systems;
using LandeLor;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

[CreateAssetMenu(menuName = "Game/Inventory/GameCharacters/GameCharacter_Female")]
public class GameCharacter_Female : GameCharacter
{
    public GameObject cellSelectionBracketsPrefab;
    public GameObject removalFX;
    public GameObject resizableConnectorPrefab;
    public float swapTimePerCell;
    /// <summary>
    /// Percent of BarScore returned on activation, indexed by skill level, so it needs an entry for
    /// every level SkillLevel can reach.
    /// </summary>
    public int[] skillUsageReturnPercent;

    private List<ActiveCell> selection;
    private List<GameObject> selectionBrackets;

    public override string SkillDescriptionAmount
    {
        get
        {
            return skillUsageReturnPercent[SkillLevel] + "%";
        }
    }

    public override string SkillDescriptionUpgrade
    {
        get
        {
            int newLevel = GetSkillLevel(curLevelNum + 1);
            // Shows the gain in percent points when the next character level raises the skill
            // level, e.g. 10 now and 15 next gives "+5%"; if the skill level stays the same,
            // nothing is shown.
            if (newLevel != SkillLevel) return "+" + (skillUsageReturnPercent[newLevel] - skillUsageReturnPercent[SkillLevel]) + "%";
            return string.Empty;
        }
    }

    public override void Activate(Vector3 spawnPosition)
    {
        selection = new List<ActiveCell>();
        selectionBrackets = new List<GameObject>();
        EventManager.TriggerEvent("OnMaskGUI");

        base.Activate(spawnPosition);

        // The share is added after the base activation and rounded down, e.g. BarScore 250 at 30
        // percent gives 75.
        curScore.Value += (int)Mathf.Floor(BarScore * skillUsageReturnPercent[SkillLevel] / 100f);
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
            // Converts the mouse position into the field's local space to find the clicked cell; a
            // click outside any cell gives null and is ignored.
            ActiveCell activeCell = FieldController.Instance.GetField().GetActiveCell(FieldController.Instance.GetField().ParentTransform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)));
            if (activeCell != null)
            {
                if (selection.Contains(activeCell) == false)
                {
                    if (activeCell.pTopElement != null && activeCell.pTopElement.IsInteractible)
                    {
                        bool isAdjacent = true;

                        if (isAdjacent)
                        {
                            selection.Add(activeCell);

                            GameObject selectionBracket = GameObjectFactory.Instantiate(cellSelectionBracketsPrefab, false);
                            selectionBracket.transform.SetParent(activeCell.pField.ParentTransform, false);
                            selectionBracket.transform.localPosition = activeCell.LocalWorldPosition;
                            selectionBrackets.Add(selectionBracket);
                        }

                        // The second pick completes the selection, so input handling stops before
                        // any animation starts.
                        if (selection.Count >= 2)
                        {
                            RemoveBrackets();
                            FieldController.Instance.onUpdate -= WaitForInput;
                            bSelected.Value = false;
                            EventManager.TriggerEvent("OnCharacterFinishSelection");
                            EventManager.TriggerEvent("OnUnmaskGUI");

                            for (int i = 0; i < selection.Count; i++)
                            {
                                GameObject fx = GameObjectFactory.Instantiate(removalFX, false);
                                fx.transform.SetParent(selection[i].pField.ParentTransform, false);
                                fx.transform.localPosition = selection[i].LocalWorldPosition;
                            }

                            // Tween length is the distance between the two elements in cells times
                            // swapTimePerCell, e.g. neighbours take swapTimePerCell, and cells 3
                            // across and 4 down take five times that.
                            float time = swapTimePerCell * ((selection[1].pTopElement.Transform.localPosition - selection[0].pTopElement.Transform.localPosition).magnitude/FieldController.Instance.GetField().WorldCellSize);
                            // Each element moves to the other's spot, while the cells' data still
                            // holds the old elements until the interval below ends.
                            selection[0].pTopElement.Transform.DOLocalMove(selection[1].pTopElement.Transform.localPosition, time);
                            selection[1].pTopElement.Transform.DOLocalMove(selection[0].pTopElement.Transform.localPosition, time);

                            // One connector per picked cell runs from the character's spawn point
                            // at the field's depth; its target end follows one of the swapping
                            // elements over the same time, and the connector is destroyed on
                            // arrival.
                            for (int i = 0; i < selection.Count; i++)
                            {
                                GameObject connector = GameObjectFactory.Instantiate(resizableConnectorPrefab, false);

                                // The prefab needs children named exactly originPivot and
                                // targetPivot for these lookups to find anything.
                                Transform originPivot = connector.transform.Find("originPivot");
                                Transform targetPivot = connector.transform.Find("targetPivot");

                                originPivot.position = new Vector3(spawnPosition.x, spawnPosition.y, FieldController.Instance.GetField().ParentTransform.position.z);
                                targetPivot.position = i == 0 ? selection[1].pTopElement.Transform.position : selection[0].pTopElement.Transform.position;
                                targetPivot.DOMove(i == 0 ? selection[0].pTopElement.Transform.position : selection[1].pTopElement.Transform.position, time).OnComplete(() => {
                                        GameObjectFactory.Destroy(connector);
                                    });
                            }
                            

                            Sequence swapSequence = DOTween.Sequence();
                            // The board swap waits for the distance based time, so it happens
                            // once the tweens end.
                            swapSequence.AppendInterval(time).OnComplete(() => 
                            {
                                // Both elements are read first, removed from both cells and then
                                // inserted crosswise, so the cells' data matches where the tweens
                                // left them.
                                IElement element0 = selection[0].pTopElement;
                                IElement element1 = selection[1].pTopElement;

                                selection[0].RemoveElement(element0);
                                selection[1].RemoveElement(element1);

                                selection[0].InsertElement(element1);
                                selection[1].InsertElement(element0);

                                FieldController.Instance.EnableSystems();
                                FieldController.Instance.GetField().bTurnCounts = false;
                                FieldController.Instance.GetField().onTurnStarted.Invoke();
                                MatchableSystem.Instance.RegisterMatchPair(selection[0], selection[1]);

                                // Deactivate runs when the turn started above ends, and it removes
                                // this listener itself.
                                FieldController.Instance.GetField().onTurnFinished.AddListener(Deactivate);
                            });
                        }
                    }
                } else
                {
                    // Clicking a cell that is already selected starts the selection over and
                    // removes all brackets.
                    selection = new List<ActiveCell>();
                    RemoveBrackets();
                }
            }
        }
    }

    /// <summary>
    /// Destroys every bracket and starts a fresh list; the selection list is left to the caller.
    /// </summary>
    void RemoveBrackets()
    {
        for (int i = 0; i < selectionBrackets.Count; i++)
        {
            GameObjectFactory.Destroy(selectionBrackets[i]);
        }
        selectionBrackets = new List<GameObject>();
    }
}
