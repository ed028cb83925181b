/*
 * Defines a colour bomb variant that turns each matching plain token into a random bonus of the
 * bomb's colour, then fires those bonuses one after another. Targets are collected by an inversed
 * sweep and are not shuffled. Each link spawns a connector and an effect as in the plain colour
 * bomb, but at activation time the token is swapped for a bonus, or only upscaled when another
 * element covers it. Target i is damaged at the total delay plus i × delayPerBonusActivation, and
 * the origin fades after the last one. There is no neighbour or border damage.
 */
using System.Collections.Generic;
using DG.Tweening;
using Match3Framework;
using Match3Framework.Processess;
using LandeLor;
using UnityEngine;

namespace Match3Framework.Core
{
    [CreateAssetMenu(menuName = "Game/Data/Activations/Activation_ColorBomb_Insertion")]
    public class Activation_ColorBomb_Insertion : Activation
    {
        public SoundType raycastSound;
        public GameObject[] immediateBonusPrefabs;
        List<ElementType> immediateBonusElementTypes;
        List<ElementType> bonusElementTypes;
        public float time;
        public float preTweenDelay;
        public float delayPerCell;
        public float delayPerBonusActivation;
        public float lineConnectionTime;

        public float activateTokenAt;
        
        public float tokenActivationTime;
        public float tokenUpscale;
        public Ease tokenUpscaleEase;
        
        public float bombUpscale;
        public Ease bombUpscaleEase;
        
        public GameObject resizableConnector;
        public GameObject elementActivationFX;
        
        Vector3 blastDir;

        /// <summary>
        /// When the asset is enabled, this reads the ElementType of each configured bonus prefab;
        /// it needs Config.Instance ready and an Element component on every prefab.
        /// </summary>
        void OnEnable()
        {
            bonusElementTypes = new List<ElementType>();
            for (int i = 0; i < Config.Instance.match3Data.bonusPrefabs.Length; i++)
            {
                bonusElementTypes.Add(Config.Instance.match3Data.bonusPrefabs[i].GetComponent<Element>().ElementType);
            }
        }
        
        protected override List<ActiveCell> GetAffectedCells(ICell cell)
        {
            List<ActiveCell> affectedCells = new List<ActiveCell>();
            if (cell.pTopElement.ColorType == Config.Instance.match3Data.noColor) {
                cell.pTopElement.ColorType = Config.Instance.match3Data.GetRandomValidColorType();
            }


            M3Field field = cell.pField;
           // The inversed sweep sets the link order directly, since this variant does not shuffle.
           field.ForEveryActiveInnerCellInversed(x => {
                if (x != cell && !x.IsBusy && x.pToken != null && x.pToken.ColorType == cell.pToken.ColorType && !x.IsBlocked)
                {
                    affectedCells.Add(x);
                }
            });
            
            return affectedCells;
        }

        public override void StartWithProcess(ActivationProcess process)
        {
            soundType.PlayAt(process.originCell.pToken.Transform.position);
            float totalDelay = preTweenDelay + process.affectedCells.Count * delayPerCell + lineConnectionTime + tokenActivationTime;
            
            // The origin waits an extra count × delayPerBonusActivation, so it fades after the
            // last bonus fires. With 4 targets at 0.1 that is 0.4 s past the total delay.
            TweenOrigin(process.originCell, totalDelay + process.affectedCells.Count * delayPerBonusActivation, process);
            for (int i = 0; i < process.affectedCells.Count; i++)
            {
                // The colour is read now, after GetAffectedCells may have given the origin a
                // random one, so every inserted bonus matches the colour actually used for
                // selection.
                TweenToken(process.originCell, process.affectedCells[i], preTweenDelay + delayPerCell * i, delayPerBonusActivation * i, totalDelay, process.originCell.pToken.ColorType);
            }

            // The process timer covers only the link phase, not the staggered bonus activations
            // that follow it.
            process.timer = totalDelay;
        }

        public override void UpdateWithProcess(ActivationProcess process)
        {
        }

        void TweenOrigin(IActiveCell originCell, float totalDelay, ActivationProcess process)
        {
            originCell.IsBusy = true;
            Sequence seq =DOTween.Sequence();
            seq.AppendInterval(totalDelay).AppendCallback(() =>
            {
                process.originToken.ColorType = Config.Instance.match3Data.noColor;
                process.originToken.Transform.GetComponentInChildren<Animator>().SetTriggerCached("OnOut");
            });
        }

        void TweenToken(IActiveCell originCell, ActiveCell targetCell, float delay, float activationDelay, float totalDelay, ColorType colorType)
        {
            if (targetCell.IsBusy)
            {
                return;
            }

            blastDir = targetCell.LocalWorldPosition - originCell.LocalWorldPosition;
            
            if (targetCell.pTopElement != null)
            {
                GameObject connector = null;
                
                if (resizableConnector != null)
                {
                    DOTween.Sequence().AppendInterval(delay).AppendCallback(() =>
                    {
                        connector = GameObjectFactory.Instantiate(resizableConnector);
                        connector.transform.position = originCell.pField.ParentTransform.TransformPoint(originCell.LocalWorldPosition);
                        raycastSound.PlayAt(connector.transform.position);

                        ResizeWithPivots resizer = connector.GetComponent<ResizeWithPivots>();
                        if (resizer != null)
                        {
                            resizer.originPivot.transform.position =
                                originCell.pField.ParentTransform.TransformPoint(originCell.LocalWorldPosition);
                            resizer.targetPivot.transform.position =
                                targetCell.pField.ParentTransform.TransformPoint(targetCell.LocalWorldPosition);
                            if (resizer.animator != null)
                            {
                                resizer.animator.SetTriggerCached("OnActivate");
                            }
                        }
                    }).AppendInterval(lineConnectionTime).AppendCallback(() =>
                    {
                        if (connector != null)
                        {
                            GameObjectFactory.Destroy(connector);
                        }
                    });
                }
                
                DOTween.Sequence().AppendInterval(delay + lineConnectionTime * activateTokenAt).OnComplete(() => {
                    if (elementActivationFX != null)
                    {
                        GameObject goFx = GameObjectFactory.Instantiate(elementActivationFX);
                        goFx.transform.SetParent(originCell.pField.ParentTransform, false);
                        goFx.transform.localPosition = targetCell.LocalWorldPosition;
                    }
                    
                });

                // The scale is taken from the token present now; when the token is later replaced,
                // the restore at the end applies this value to the new bonus.
                Vector3 initialScale = targetCell.pToken.Transform.localScale;
                if (targetCell.pToken.ElementType == Config.Instance.match3Data.tokenElementType) {
                    // A token under a different top element is only upscaled; an uncovered token
                    // is removed, killed and replaced by a random bonus prefab recoloured to the
                    // bomb's colour.
                    if (targetCell.pTopElement != null && targetCell.pTopElement != targetCell.pToken)
                    {
                        targetCell.pToken.Transform.DOScale(new Vector3(tokenUpscale, tokenUpscale), tokenActivationTime).SetDelay(delay + lineConnectionTime * activateTokenAt).SetEase(tokenUpscaleEase);
                    }
                    else
                    {
                        DOTween.Sequence()
                            .AppendInterval(delay + lineConnectionTime * activateTokenAt).AppendCallback(() =>
                            {
                                IElement tok = targetCell.pToken;
                                targetCell.RemoveElement(tok);
                                tok.Kill();
                                targetCell.InsertElementFromGameObject(
                                    GameObjectFactory.Instantiate(
                                        immediateBonusPrefabs[Random.Range(0,immediateBonusPrefabs.Length)]));
                                targetCell.pToken.ColorType = colorType;
                            });
                    }
                }
                
                targetCell.IsBusy = true;
                // Example: with totalDelay 1.2 and delayPerBonusActivation 0.1, the third target
                // (i = 2) is freed and damaged at 1.4 s.
                DOTween.Sequence().AppendInterval(totalDelay+activationDelay).AppendCallback(() => {
                    targetCell.IsBusy = false;
                    targetCell.pToken.Transform.DORewind();
                    targetCell.pToken.Transform.localScale = initialScale;
                    targetCell.pToken.Transform.DOKill();
                    // The damage goes to whatever is on top by then, which is the inserted bonus
                    // when a replacement took place.
                    targetCell.pTopElement.OnDamage.Invoke(1);
                    targetCell.pField.onActiveCellCleared.Invoke(targetCell);
                });   
            }
        }
    }
}
