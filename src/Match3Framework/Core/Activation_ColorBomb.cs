/*
 * Defines a colour bomb activation asset that links the origin to every free, unblocked token of
 * its colour, in shuffled order. Each link spawns a connector, an effect and a token upscale one
 * after another, and all targets stay busy until a shared total delay. At that point every
 * target's top element is damaged, distinct neighbours get neighbour damage, distinct borders get
 * damage, and the origin token loses its colour and plays its out animation. UpdateWithProcess
 * does nothing, so all timing is driven by tweens.
 */
using System.Collections.Generic;
using DG.Tweening;
using Match3Framework;
using Match3Framework.Processess;
using LandeLor;
using UnityEngine;

namespace Match3Framework.Core
{
    [CreateAssetMenu(menuName = "Game/Data/Activations/Activation_ColorBomb")]
    public class Activation_ColorBomb : Activation
    {
        public SoundType raycastSound;
        public float time;
        public float preTweenDelay;
        public float delayPerCell;
        public float lineConnectionTime;

        public float activateTokenAt;
        
        public float tokenActivationTime;
        public float tokenUpscale;
        public Ease tokenUpscaleEase;
        
        public float bombUpscale;
        public Ease bombUpscaleEase;
        
        public GameObject resizableConnector;
        public GameObject elementActivationFX;
        public GameObject highlightFX;
        
        Vector3 blastDir;
        
        protected override List<ActiveCell> GetAffectedCells(ICell cell)
        {
            List<ActiveCell> affectedCells = new List<ActiveCell>();
            
            // A colourless origin is given a random valid colour first, so the match below always
            // has a colour to compare against.
            if (cell.pTopElement.ColorType == Config.Instance.match3Data.noColor) {
                cell.pTopElement.ColorType = Config.Instance.match3Data.GetRandomValidColorType();
            }
            
            M3Field field = cell.pField;
            field.ForEveryActiveInnerCell(x => {
                if (x != cell && !x.IsBusy && x.pToken != null && x.pToken.ColorType == cell.pToken.ColorType && !x.IsBlocked)
                {
                    affectedCells.Add(x);
                }
            });

            // The link order is shuffled.
            affectedCells.Shuffle();
            
            return affectedCells;
        }

        public override void StartWithProcess(ActivationProcess process)
        {
            soundType.PlayAt(process.originCell.pToken.Transform.position);
            // Example: preTweenDelay 0.2, 10 targets at delayPerCell 0.05, lineConnectionTime 0.3
            // and tokenActivationTime 0.2 give 0.2 + 0.5 + 0.3 + 0.2 = 1.2 s, long enough for the
            // last link to finish.
            float totalDelay = preTweenDelay + process.affectedCells.Count * delayPerCell + lineConnectionTime + tokenActivationTime;
            TweenOrigin(process.originCell, totalDelay, process);
            for (int i = 0; i < process.affectedCells.Count; i++)
            {
                // Target i starts its link at preTweenDelay + i × delayPerCell, so the links
                // appear one by one in the shuffled order.
                TweenToken(process.originCell, process.affectedCells[i], preTweenDelay + delayPerCell * i, totalDelay);
            }
            // The neighbour and border lists are distinct, so a cell next to several targets takes
            // neighbour damage only once.
            DOTween.Sequence().AppendInterval(totalDelay).AppendCallback(() =>
            {
                List<ActiveCell> distinctNeighbours = process.originCell.pField.GetDistinctNeighbours(process.affectedCells);

                for (int i = 0; i < distinctNeighbours.Count; i++)
                {
                    if (distinctNeighbours[i].pTopElement != null)
                    {
                        distinctNeighbours[i].pTopElement.OnNeighbourDamage.Invoke(1);
                    }
                }

                List<BorderCell> distinctBorders = process.originCell.pField.GetDistinctBorders(process.affectedCells);

                for (int i = 0; i < distinctBorders.Count; i++)
                {
                    if (distinctBorders[i].pBorderElement != null)
                    {
                        distinctBorders[i].pBorderElement.OnDamage.Invoke(1);
                    }
                }
            });
            // The timer is set to the same total delay the tweens use.
            process.timer = totalDelay;
        }

        public override void UpdateWithProcess(ActivationProcess process)
        {
        }

        void TweenOrigin(IActiveCell originCell, float totalDelay, ActivationProcess process)
        {
            originCell.IsBusy = true;

            // The origin's colour reset and out trigger wait for the full total delay, after every
            // target has been damaged.
            DOTween.Sequence().AppendInterval(totalDelay).AppendCallback(() =>
            {
                process.originToken.ColorType = Config.Instance.match3Data.noColor;
                process.originToken.Transform.GetComponentInChildren<Animator>().SetTriggerCached("OnOut");

            });
        }

        void TweenToken(IActiveCell originCell, ActiveCell targetCell, float delay, float totalDelay)
        {
            // A target can turn busy between selection and start; such a target is skipped with no
            // link and no damage.
            if (targetCell.IsBusy)
            {
                return;
            }

            blastDir = targetCell.LocalWorldPosition - originCell.LocalWorldPosition;
            
            if (targetCell.pTopElement != null)
            {
                // The connector is declared outside the callbacks so the later callback destroys
                // the instance the first one spawned, lineConnectionTime after it appeared.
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
                
                // activateTokenAt is a fraction of the link time: with 0.5 and lineConnectionTime
                // 0.3, the effects fire 0.15 s after the link starts. The highlight is spawned
                // only when elementActivationFX is set.
                DOTween.Sequence().AppendInterval(delay + lineConnectionTime * activateTokenAt).OnComplete(() => {
                    if (elementActivationFX != null)
                    {
                        GameObject goFx = GameObjectFactory.Instantiate(elementActivationFX);
                        goFx.transform.SetParent(originCell.pField.ParentTransform, false);
                        goFx.transform.localPosition = targetCell.LocalWorldPosition;

                        // highlight fx
                        GameObject go = GameObjectFactory.Instantiate(highlightFX);
                        go.transform.SetParent(originCell.pField.ParentTransform, false);
                        go.transform.localPosition = targetCell.LocalWorldPosition;
                    }
                    
                });

                // Only plain tokens are scaled, so only their start scale is stored; for other
                // elements the default of one is never used.
                Vector3 initialScale = Vector3.one;
                if (targetCell.pToken.ElementType == Config.Instance.match3Data.tokenElementType) {
                    initialScale = targetCell.pToken.Transform.localScale;
                    targetCell.pToken.Transform.DOScale(new Vector3(tokenUpscale, tokenUpscale), tokenActivationTime).SetDelay(delay + lineConnectionTime * activateTokenAt).SetEase(tokenUpscaleEase);
                }
                
                targetCell.IsBusy = true;
                // Rewinding, restoring the stored scale and killing the tweens undo the upscale
                // before the top element takes 1 damage and the cell is reported cleared.
                DOTween.Sequence().AppendInterval(totalDelay).AppendCallback(() => {
                    targetCell.IsBusy = false;
                    if (targetCell.pToken.ElementType == Config.Instance.match3Data.tokenElementType)
                    {
                        targetCell.pToken.Transform.DORewind();
                        targetCell.pToken.Transform.localScale = initialScale;
                        targetCell.pToken.Transform.DOKill();
                    }
                    targetCell.pTopElement.OnDamage.Invoke(1);
                    targetCell.pField.onActiveCellCleared.Invoke(targetCell);
                });   
            }
        }
    }
}
