/*
 * Turns every token matching the origin token's colour into a random bonus element of that same
 * colour. Cells are chosen exactly as in the colour bomb. StartWithProcess blocks them, swaps each
 * token for a new instance from immediateBonusPrefabs, then colours and damages it.
 * UpdateWithProcess unblocks the cells once the process timer is spent.
 */
namespace Match3Framework
{
    using DG.Tweening;
    using Match3Framework.Core;
    using Match3Framework.Processess;
    using LandeLor;
    using System.Collections.Generic;
    using UnityEngine;

    [
        CreateAssetMenu(menuName="Match3Framework/Data/Activations/Activation_ColorBomb_Insertion")
    ]
    public class Activation_ColorBomb_Insertion : Activation
    {
        public SoundType raycastSound;
        /// <summary>
        /// One entry is drawn at random for each affected cell, so the array must not be empty.
        /// </summary>
        public GameObject[] immediateBonusPrefabs;
        public float time;
        public float tweenTime;
        public float tweenDistanceMultiplier;

        protected override List<ActiveCell> GetAffectedCells(ICell cell)
        {
            List<ActiveCell> affectedCells = new List<ActiveCell>();
            if (cell.pTopElement.ColorType == Config.Instance.match3Data.noColor)
            {
                cell.pTopElement.ColorType = Config.Instance.match3Data.GetRandomValidColorType();
            }
            M3Field field = cell.pField;
            field.ForEveryActiveInnerCell(delegate (ActiveCell x) 
            {
                if (((x != cell) && !x.IsBusy) && ((x.pToken != null) && (x.pToken.ColorType == cell.pToken.ColorType)) && !x.IsBlocked)
                {
                    affectedCells.Add(x);
                }
            });
            return affectedCells;
        }

        public override void StartWithProcess(ActivationProcess process)
        {
            process.BlockCells();
            soundType.PlayAt(process.originCell.pToken.Transform.position, -1f);
            process.timer = time;
            process.originCell.pToken.Transform.DOLocalMove(process.originCell.LocalWorldPosition, time * 0.25f, false).OnComplete(delegate {
                process.RemoveOriginToken(true);
            });
            for(int i=0; i<process.affectedCells.Count; i++)
            {
                ActiveCell currCell = process.affectedCells[i];
                // The old token is taken out of the cell and killed before the replacement is
                // inserted.
                IElement element= currCell.pToken;
                currCell.RemoveElement(element, false, null);
                element.Kill();
                currCell.InsertElementFromGameObject(GameObjectFactory.Instantiate(immediateBonusPrefabs[UnityEngine.Random.Range(0, immediateBonusPrefabs.Length)], false));
                // The origin token is still present here because its removal waits for the tween's
                // OnComplete, so its colour can be copied. The code treats the inserted element as
                // the cell's new pToken.
                currCell.pToken.ColorType = process.originCell.pToken.ColorType;
                currCell.pToken.OnDamage.Invoke(1);
            }
        }

        public override void UpdateWithProcess(ActivationProcess process)
        {
            base.TimerUpdate(process);
            if (process.timer <= 0f)
            {
                process.UnblockCells();
            }
        }
    }
}
