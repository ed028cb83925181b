/*
 * Rules for swapping two special tokens into each other, each rule a ScriptableObject asset. Check
 * decides whether the tokens in two cells form the rule's pair. GetProcess wraps both cells in a
 * MatchPairProcess and raises the field's onMatchPairProcess event. Each subclass's
 * StartWithProcess and UpdateWithProcess act on that process and end it with process.Finish. The
 * variants differ in effect: merging both tokens into a bonus, replacing one token with a bonus in
 * the other's color, recoloring and damaging one token, or damaging the matching tokens.
 */
using DG.Tweening;
using Match3Framework.Core;
using Match3Framework.Processess;
using UnityEngine;

namespace Match3Framework
{
    public abstract class MatchPair : ScriptableObject
    {
        public abstract bool Check(ActiveCell startCell, ActiveCell targetCell);

        public abstract void StartWithProcess(MatchPairProcess process);

        public abstract void UpdateWithProcess(MatchPairProcess process);
        
        /// <summary>
        /// The event fires after Init, so listeners receive a process already bound to both cells
        /// and this rule.
        /// </summary>
        public MatchPairProcess GetProcess(ActiveCell startCell, ActiveCell targetCell)
        {
            MatchPairProcess p = new MatchPairProcess();
            p.Init(startCell, targetCell, this);
            startCell.pField.onMatchPairProcess.Invoke(p);
            return p;
        }
    }

    [CreateAssetMenu(menuName = "Match3Framework/Data/MatchPairs/MatchPair_Activation")]
    public class MatchPair_Activation : MatchPair
    {
        public GameObject immediateBonusPrefab;

        public ElementType type1;
        public ElementType type2;
        
        /// <summary>
        /// Both tokens must have type1 or type2. If the two types differ, the cells must hold one
        /// of each; if they are equal, both cells must hold that type. For example, with type1=A
        /// and type2=B, A+B and B+A pass, while A+A fails.
        /// </summary>
        public override bool Check(ActiveCell startCell, ActiveCell targetCell)
        {
            if (!IsMatchReady(startCell) || !IsMatchReady(targetCell))
            {
                return false;
            }

            if ((type1 != type2 && startCell.pToken.ElementType != targetCell.pToken.ElementType) ||
                (type1 == type2 && startCell.pToken.ElementType == targetCell.pToken.ElementType))
            {
                return true;
            }

            return false;
        }

        private bool IsMatchReady(ActiveCell cell)
        {
            return cell.pToken.ElementType == type1 || cell.pToken.ElementType == type2;
        }

        /// <summary>
        /// The timer is set to half the swap time, and the target token slides onto the start cell
        /// in 95% of it, so the move ends before the update fires. For example, a tokenSwapTime of
        /// 0.4 gives a 0.2 timer and a 0.19 s tween.
        /// </summary>
        public override void StartWithProcess(MatchPairProcess process)
        {
            process.timer1 = (Config.Instance.match3Data.tokenSwapTime) * 0.5f;      
            process.targetCell.pToken.Transform.DOLocalMove(process.startCell.LocalWorldPosition, process.timer1 * 0.95f).SetEase(Ease.InOutQuad);
        }

        public override void UpdateWithProcess(MatchPairProcess process)
        {
            process.timer1 -= Time.deltaTime;

            if (process.timer1 <= 0.0f)
            {
                // The random color stays only when both cells are empty. Otherwise the start
                // token's color wins, because it is assigned last.
                var colorKind = Config.Instance.match3Data.GetRandomValidColorType();
                
                var token1 = process.targetCell.pToken;
                process.targetCell.RemoveElement(token1);
                if (token1 != null)
                {
                    colorKind = token1.ColorType;
                    token1.Kill();
                }

                var token2 = process.startCell.pToken;
                process.startCell.RemoveElement(token2);
                if (token2 != null)
                {
                    colorKind = token2.ColorType;
                    token2.Kill();
                }

                // The process is finished before the bonus token is inserted into the start cell.
                process.Finish();
                
                var bonusToken = process.startCell.InsertElementFromGameObject(this.immediateBonusPrefab.Instantiate(false));
                bonusToken.ColorType = colorKind;
            }
        }
    }
    
    [CreateAssetMenu(menuName = "Match3Framework/Data/MatchPairs/MatchPair_ColorAndActivation")]
    public class MatchPair_ColorAndActivation : MatchPair
    {
        public GameObject immediateBonusPrefab;

        public ElementType type1;
        public ElementType typeToActivate;

        private ColorType colorType;
        
        private ActiveCell realTargetCell;
        private ActiveCell realStartCell;

        
        public override bool Check(ActiveCell startCell, ActiveCell targetCell)
        {
            
            if (!IsMatchReady(startCell) || !IsMatchReady(targetCell))
            {
                return false;
            }

            // Uses the same pair rule as MatchPair_Activation, with typeToActivate in place of
            // type2.
            if ((type1 != typeToActivate  && startCell.pToken.ElementType != targetCell.pToken.ElementType) ||
                (type1 == typeToActivate  && startCell.pToken.ElementType == targetCell.pToken.ElementType))
            {
                return true;
            }

            return false;
        }

        private bool IsMatchReady(ActiveCell cell)
        {
            return cell.pToken.ElementType == type1 || cell.pToken.ElementType == typeToActivate;
        }
        
        public override void StartWithProcess(MatchPairProcess process)
        {
            // Waits about five frames at the current frame time, and both cells are flagged busy
            // for that wait.
            process.timer1 = Time.deltaTime * 5.0f;
            process.startCell.IsBusy = true;
            process.targetCell.IsBusy = true;
        }

        public override void UpdateWithProcess(MatchPairProcess process)
        {
            process.timer1 -= Time.deltaTime;
            if (process.timer1 < 0.0f)
            {
                process.startCell.IsBusy = false;
                process.targetCell.IsBusy = false;
                // Replaces the cell holding typeToActivate, checking the start cell first, and
                // gives the bonus the other cell's color. For example, if the start cell holds
                // type1 in red and the target holds typeToActivate, the target gets a red bonus.
                // If both hold typeToActivate, the start cell is replaced and takes the target's
                // color.
                ActivateBonus(process.startCell.pTopElement.ElementType == typeToActivate ? process.startCell : process.targetCell, process.startCell.pTopElement.ElementType == typeToActivate ? process.targetCell.pTopElement.ColorType : process.startCell.pTopElement.ColorType);
                process.Finish();
            }
        }

        /// <summary>
        /// The old token is removed from the cell and killed before the bonus prefab is inserted in
        /// its place.
        /// </summary>
        private void ActivateBonus(ActiveCell targetCell, ColorType color)
        {
            var token = targetCell.pToken;
            targetCell.RemoveElement(token);
            token.Kill();

            targetCell.InsertElementFromGameObject(this.immediateBonusPrefab.Instantiate(false));
            targetCell.pToken.ColorType = color;
        }
    }
    
    [CreateAssetMenu(menuName = "Match3Framework/Data/MatchPairs/MatchPair_ColorAndDestroy")]
    public class MatchPair_ColorAndDestroy : MatchPair
    {

        public ElementType typeToActivate;
        public ElementType type2;

        
        public override bool Check(ActiveCell startCell, ActiveCell targetCell)
        {
            if (!IsMatchReady(startCell) || !IsMatchReady(targetCell))
            {
                return false;
            }

            if ((typeToActivate != type2 && startCell.pToken.ElementType != targetCell.pToken.ElementType) ||
                (typeToActivate == type2 && startCell.pToken.ElementType == targetCell.pToken.ElementType))
            {
                return true;
            }

            return false;
        }

        private bool IsMatchReady(ActiveCell cell)
        {
            return cell.pToken.ElementType == typeToActivate || cell.pToken.ElementType == type2;
        }

        public override void StartWithProcess(MatchPairProcess process)
        {
            // Picks the cell and color the same way as MatchPair_ColorAndActivation, but does it
            // at once in the start step rather than after a wait.
            ActivateBonus(process.startCell.pTopElement.ElementType == typeToActivate ? process.startCell : process.targetCell, process.startCell.pTopElement.ElementType == typeToActivate ? process.targetCell.pTopElement.ColorType : process.startCell.pTopElement.ColorType);
        }

        /// <summary>
        /// Ends the process on the first update after the start.
        /// </summary>
        public override void UpdateWithProcess(MatchPairProcess process)
        {
            process.Finish();
        }
        
        /// <summary>
        /// The color is set before the damage, so the damage handlers see the new color.
        /// </summary>
        private void ActivateBonus(ActiveCell targetCell, ColorType color)
        {
            targetCell.pToken.ColorType = color;
            targetCell.pToken.OnDamage.Invoke(1);
        }
    }

    
    [CreateAssetMenu(menuName = "Match3Framework/Data/MatchPairs/MatchPair_Destroy")]
    public class MatchPair_Destroy : MatchPair
    {

        public ElementType typeToDestroy;
        public ElementType type2;

        
        public override bool Check(ActiveCell startCell, ActiveCell targetCell)
        {
            if (!IsMatchReady(startCell) || !IsMatchReady(targetCell))
            {
                return false;
            }

            if ((typeToDestroy != type2 && startCell.pToken.ElementType != targetCell.pToken.ElementType) ||
                (typeToDestroy == type2 && startCell.pToken.ElementType == targetCell.pToken.ElementType))
            {
                return true;
            }

            return false;
        }

        private bool IsMatchReady(ActiveCell cell)
        {
            return cell.pToken.ElementType == typeToDestroy || cell.pToken.ElementType == type2;
        }

        /// <summary>
        /// Each cell whose top element is typeToDestroy takes 1 damage, so both cells are damaged
        /// when both hold that type.
        /// </summary>
        public override void StartWithProcess(MatchPairProcess process)
        {
            if (process.startCell.pTopElement.ElementType == typeToDestroy)
            {
                process.startCell.pTopElement.OnDamage.Invoke(1);
            }
            
            if (process.targetCell.pTopElement.ElementType == typeToDestroy)
            {
                process.targetCell.pTopElement.OnDamage.Invoke(1);
            }
        }

        public override void UpdateWithProcess(MatchPairProcess process)
        {
            process.Finish();
        }
    }
}
