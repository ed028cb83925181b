/*
 * Chains lightning across a number of field cells set by the skill level, then damages those
 * cells. WaitForInput picks distinct targets through GetFreeActiveCells and starts one staggered
 * bolt per target via HitWithLightning. One DOTween callback after the last bolt damages every
 * target and restarts a turn. In that callback, Deactivate is attached to the turn-finished event,
 * so the character ends when that extra turn is over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Match3Framework;
using Match3Framework.Core;
using Config = Match3Framework.Config;
using FieldController = Match3Framework.FieldController;
using DG.Tweening;
using LandeLor;

[CreateAssetMenu(menuName = "Game/Inventory/GameCharacters/GameCharacter_Robot")]
public class GameCharacter_Robot : GameCharacter
{
    public GameObject resizableLightningPrefab;
    public GameObject cellEffectPrefab;
    public float chainDelay;
    public float lightningDelay;
    /// <summary>
    /// Target count per activation, indexed by SkillLevel, so SkillLevel must be a valid index.
    /// </summary>
    public int[] cellsPerSkill;
    public override string SkillDescriptionAmount
    {
        get
        {
            return cellsPerSkill[SkillLevel].ToString();
        }
    }

    public override string SkillDescriptionUpgrade
    {
        get
        {
            int nextLvl = GetSkillLevel(curLevelNum + 1);
            // Example: with cellsPerSkill {3, 4, 6}, SkillLevel 1 and a next level mapping to
            // skill level 2, this gives "+2"; if the skill level stays the same, it gives an empty
            // string.
            return (nextLvl != SkillLevel ? "+" + (cellsPerSkill[nextLvl] - cellsPerSkill[SkillLevel]) : string.Empty);
        }
    }

    public override void Deactivate()
    {
        FieldController.Instance.GetField().onTurnFinished.RemoveListener(Deactivate);
        base.Deactivate();
    }

    protected override void WaitForInput()
    {
        // Unsubscribes itself first so the skill fires only once per activation.
        FieldController.Instance.onUpdate -= WaitForInput;
        bSelected.Value = false;
        float totalDuration = 0;
        float delay = 0.1f;
        List<ActiveCell> targets = new List<ActiveCell>();
        for (int i = 0; i < cellsPerSkill[SkillLevel]; i++)
        {
            // find random cell
            ActiveCell cell = null;
            List<ActiveCell> freeCells = GetFreeActiveCells();
            // Chosen cells are removed so no cell is hit twice. If no preferred cell remains, the
            // search falls back to any unblocked cell with a token, and the loop stops early when
            // that list is empty too.
            freeCells.RemoveAll(targets.Contains);
            if (freeCells.Count == 0)
            {
                freeCells = GetFreeActiveCells(false);
                freeCells.RemoveAll(targets.Contains);
            }
            if (freeCells.Count == 0)
            {
                break;
            }
            freeCells.Shuffle();
            cell = freeCells[0];

            targets.Add(cell);
            // The first bolt starts at spawnPosition at the target's depth; each later bolt starts
            // at the previous target.
            Vector3 startPosition = (i == 0 ? new Vector3(spawnPosition.x, spawnPosition.y, cell.pTopElement.Transform.position.z) : targets[i - 1].pTopElement.Transform.position);
            HitWithLightning(cell, delay, startPosition);
            delay = delay + chainDelay;
        }
        // Example: 3 targets, chainDelay 0.2 and lightningDelay 0.5 give bolt delays of 0.1, 0.3
        // and 0.5. The final delay is 0.7, so damage lands at 1.2.
        totalDuration = delay + lightningDelay;
        // end
        DOTween.Sequence().AppendInterval(totalDuration).OnComplete(delegate
            {
                for (int i = 0; i < targets.Count; i++)
                {
                    targets[i].pTopElement.OnDamage.Invoke(1);
                }
                FieldController.Instance.EnableSystems();
                // The restarted turn does not count as a move.
                FieldController.Instance.GetField().bTurnCounts = false;
                FieldController.Instance.GetField().onTurnStarted.Invoke();
                FieldController.Instance.GetField().onTurnFinished.AddListener(Deactivate);
            });
    }

    /// <summary>
    /// With true, a cell also has to be not busy, hold a damageable token and not match any bonus
    /// prefab's element type; with false, any unblocked cell with a token qualifies.
    /// </summary>
    private List<ActiveCell> GetFreeActiveCells(bool bIgnoreOccupied = true)
    {
        List<ActiveCell> freeCells = new List<ActiveCell>();
        FieldController.Instance.GetField().ForEveryActiveInnerCell(delegate(ActiveCell cell)
            {
                if (!cell.IsBlocked && cell.pToken != null)
                {
                    bool bIsFree = bIgnoreOccupied ? !cell.IsBusy : true;
                    if (bIgnoreOccupied && cell.pToken != null)
                    {
                        for (int i = 0; i < Config.Instance.match3Data.bonusPrefabs.Length; i++)
                        {
                            if (cell.pToken.ElementType == Config.Instance.match3Data.bonusPrefabs[i].GetComponent<Element>().ElementType)
                            {
                                bIsFree = false;
                                break;
                            }
                        }
                        if (!cell.pToken.IsDamageable)
                        {
                            bIsFree = false;
                        }
                    }
                    if (bIsFree)
                    {
                        freeCells.Add(cell);
                    }
                }
            });
        return freeCells;
    }

    private void HitWithLightning(ActiveCell cell, float delay, Vector3 startPosition)
    {
        GameObject connector = GameObjectFactory.Instantiate(resizableLightningPrefab, false);
        Transform originPivot = connector.transform.Find("originPivot");
        Transform targetPivot = connector.transform.Find("targetPivot");
        // Parked at 9999 on each axis until the delayed callback places both pivots; it is
        // destroyed lightningDelay later.
        connector.transform.position = Vector3.one * 9999;

        DOTween.Sequence().AppendInterval(delay).AppendCallback(delegate
            {
                if (cellEffectPrefab != null)
                {
                    GameObject go = GameObjectFactory.Instantiate(cellEffectPrefab, false);
                    go.transform.SetParent(cell.pField.ParentTransform, false);
                    go.transform.localPosition = cell.LocalWorldPosition;
                }
                originPivot.transform.position = startPosition;
                targetPivot.transform.position = cell.pTopElement.Transform.position;
            }).AppendInterval(lightningDelay).AppendCallback(delegate
            {
                GameObjectFactory.Destroy(connector);
            });
    }
}
