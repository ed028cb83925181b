/*
 * Drops a number of bonus elements, set by skill level, onto distinct token cells. Each bonus
 * flies from the character's spawn point through the HUD and replaces what covers its cell on
 * arrival. WaitForInput runs once: it unsubscribes itself, picks the cells and schedules the drops
 * dropDelay apart. It then starts a turn and an ActivationProcess that ends, together with
 * Deactivate, after the latest landing plus one more dropDelay. HigherRaceSkill holds the
 * per-level bonus count and rolls which bonus prefab each drop uses.
 */
using System.Collections.Generic;
using DG.Tweening;
using Match3Framework;
using Match3Framework.Core;
using Match3Framework.Processess;
using LandeLor;
using UnityEngine;

[CreateAssetMenu(menuName = "Game/Inventory/GameCharacters/GameCharacter_HigherRace")]
public class GameCharacter_HigherRace : GameCharacter
{
    public HigherRaceSkill skill;
    public GameObject collectableTweenObjectPrefab;
    public float dropTime;
    public float dropDelay;
    public Ease dropEase;

    public override string SkillDescriptionAmount
    {
        get
        {
            return skill.GetNumBonuses(SkillLevel).ToString();
        }
    }

    public override string SkillDescriptionUpgrade
    {
        get
        {
            int newLevel = GetSkillLevel(curLevelNum + 1);
            if (newLevel != SkillLevel) return "+" + (skill.GetNumBonuses(newLevel) - skill.GetNumBonuses(SkillLevel));
            return string.Empty;
        }
    }

    protected override void WaitForInput()
    {
        FieldController.Instance.onUpdate -= WaitForInput;
        bSelected.Value = false;

        float yetToFinish = 0;
        float delay = 0;

        List<ActiveCell> checkedCells = new List<ActiveCell>();

        for(int i = 0; i < skill.GetNumBonuses(SkillLevel); i++)
        {
            ActiveCell chosenActiveCell = null;
            List<ActiveCell> freeCells = GetFreeActiveCells();
            // Cells that already got a bonus are left out; if no plain, idle token is left, busy
            // and special token cells are allowed too, and with none at all no more bonuses drop.
            freeCells.RemoveAll(checkedCells.Contains);
            if(freeCells.Count == 0) freeCells = GetFreeActiveCells(false).FindAll(cell => !checkedCells.Contains(cell));
            if(freeCells.Count == 0) break;

            freeCells.Shuffle();
            chosenActiveCell = freeCells[0];
            // Used cells were left out above, so the first candidate is always unused.
            while (checkedCells.Contains(chosenActiveCell))
            {
                freeCells.Shuffle();
                chosenActiveCell = freeCells[0];
            }
            checkedCells.Add(chosenActiveCell);
            
            // The latest landing (start delay plus flight time) is kept, so a far early drop is
            // waited for too.
            yetToFinish = Mathf.Max(yetToFinish, delay + DropBonus(chosenActiveCell, delay, dropTime));

            delay += dropDelay;
        }

        // One extra stagger is added after the latest landing, e.g. two drops at dropDelay 0.3
        // that each fly 0.8 land at 0.8 and 1.1, which gives 1.4 seconds.
        yetToFinish += dropDelay;

        FieldController.Instance.EnableSystems();
        ActivationProcess fakeProcess = new ActivationProcess();
        fakeProcess.Start();
        FieldController.Instance.GetField().bTurnCounts = false;
        FieldController.Instance.GetField().onTurnStarted.Invoke();

        Sequence finishSequence = DOTween.Sequence();

        finishSequence.AppendInterval(yetToFinish).OnComplete(() =>
        {
            fakeProcess.Finish();
            // Deactivation follows the timer directly instead of waiting for onTurnFinished.
            Deactivate();
        });
    }

    float DropBonus(ActiveCell targetCell, float delay, float dropTime)
    {
        // The bonus takes the target token's color and is parked at 99999 on every axis until it
        // is inserted into the cell on arrival.
        GameObject bonusGo = GameObjectFactory.Instantiate(skill.GetBonusElement(SkillLevel), false);
        bonusGo.GetComponent<Element>().ColorType = targetCell.pToken.ColorType;
        bonusGo.transform.position = Vector3.one * 99999;
        
        // Distance from the spawn point to the target, with both points in field-local space.
        Vector3 worldDir = targetCell.LocalWorldPosition - FieldController.Instance.GetField().ParentTransform.InverseTransformPoint(spawnPosition);

        // Flight time scales so that 11 cells of distance take dropTime, e.g. 5.5 cells take half
        // of it.
        float time = (worldDir.magnitude / (FieldController.Instance.GetField().WorldCellSize * 11f)) * dropTime;

        Sequence dropSequence = DOTween.Sequence();

        dropSequence.AppendInterval(delay).OnComplete(() => 
        {
            // The HUD flies a sprite of the bonus in the token's color from the spawn point to the
            // target's top element, whose position is read when the delay ends.
            VM_LevelHUD.Instance.AddTargetTween(collectableTweenObjectPrefab, bonusGo.GetComponent<Element>().ElementType.GetGUISprite(targetCell.pToken.ColorType),
            FieldController.Instance.GetField().ParentTransform, spawnPosition, targetCell.pTopElement.Transform.position, time, dropEase, 
            () => 
            {
                // On arrival, top elements are removed and killed one at a time until a background
                // element or an empty cell is reached, so the bonus goes in over the background
                // only.
                while(targetCell.pTopElement != null && (targetCell.pTopElement.InsertionType != CellInsertion.Background && targetCell.pTopElement.InsertionType != CellInsertion.Background_Solo))
                {
                    IElement element = targetCell.pTopElement;
                    targetCell.RemoveElement(targetCell.pTopElement);
                    element.Kill();
                }
                targetCell.InsertElementFromGameObject(bonusGo);
            });
        });

        // Returns the flight time alone; the caller adds the delay.
        return time;
    }

    /// <summary>
    /// With bIgnoreOccupied true, only idle cells whose token is of the configured token element
    /// type count; with false, any unblocked cell holding a token counts.
    /// </summary>
    List<ActiveCell> GetFreeActiveCells(bool bIgnoreOccupied = true)
    {
        List<ActiveCell> freeCells = new List<ActiveCell>();

        FieldController.Instance.GetField().ForEveryActiveInnerCell((ActiveCell cell) =>
        {
            if (!cell.IsBlocked && cell.pToken != null)
            {
                bool isFree = bIgnoreOccupied ? !cell.IsBusy : true;
                if(bIgnoreOccupied)
                {
                    if (cell.pToken != null && cell.pToken.ElementType != Config.Instance.match3Data.tokenElementType) isFree = false;
                }
                if (isFree)
                {
                    freeCells.Add(cell);
                }
            }
        });

        return freeCells;
    }
}

[System.Serializable]
public class HigherRaceBonusChance
{
    public GameObject bonusElementPrefab;
    /// <summary>
    /// Percent chance per skill level that this bonus passes a roll.
    /// </summary>
    public float[] chancesPerLevel;
}

[System.Serializable]
public class HigherRaceSkill
{
    public HigherRaceBonusChance[] bonuses;
    /// <summary>
    /// Bonus count per skill level.
    /// </summary>
    public int[] amount;

    public GameObject GetBonusElement(int skillLevel)
    {
        GameObject ret = null;

        // Each round rolls every bonus on its own and keeps the passers; with none the round
        // repeats, so chances of 50 and 20 leave a round empty 40 percent of the time.
        while(ret == null)
        {
            List<GameObject> potentialBonuses = new List<GameObject>();
            for (int i = 0; i < bonuses.Length; i++)
            {
                if (Random.value < (bonuses[i].chancesPerLevel[skillLevel] / 100f))
                {
                    potentialBonuses.Add(bonuses[i].bonusElementPrefab);
                }
            }

            if (potentialBonuses.Count != 0)
            {
                // One passer is picked at random, so a passing bonus with a low chance is as
                // likely as any other passer.
                potentialBonuses.Shuffle();
                ret = potentialBonuses[0];
            }
        }

        return ret;
    }

    public int GetNumBonuses(int skillLevel)
    {
        return amount[skillLevel];
    }
}
