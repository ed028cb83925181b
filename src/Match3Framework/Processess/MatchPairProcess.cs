/*
 * Runs the interaction between two cells, a start and a target, by handing its start and per-frame
 * updates to a MatchPair asset. The asset may lock both cells during the exchange through
 * BlockCells and release them with UnblockCells.
 */
using Match3Framework.Core;
using Match3Framework.Systems;
using UnityEngine;

namespace Match3Framework.Processess
{
    public class MatchPairProcess : IProcess
    {
        public MatchPair matchPair;
        public ActiveCell startCell;
        public ActiveCell targetCell;
        public float timer1;

        public bool IsFinished { get; set; }
        
        /// <summary>
        /// Does not touch IsFinished; Start and Finish set it.
        /// </summary>
        public void Init(ActiveCell startCell, ActiveCell targetCell, MatchPair matchPair)
        {
            this.matchPair = matchPair;
            this.startCell = startCell;
            this.targetCell = targetCell;
        }

        public void Start()
        {
            // Registration comes before IsFinished is reset and before the MatchPair's start step
            // runs.
            ProcessSystem.Instance.RegisterActiveComponent(this);
            IsFinished = false;
            
            #region Start animations

            matchPair.StartWithProcess(this);
            
            #endregion
        }

        public void Update()
        {
            matchPair.UpdateWithProcess(this);
        }

        public void Finish()
        {
            IsFinished = true;
        }

        public void BlockCells()
        {
            // Both blocked and busy are set on both cells, and UnblockCells clears the same four
            // flags.
            startCell.IsBlocked = true;
            targetCell.IsBlocked = true;
            startCell.IsBusy = true;
            targetCell.IsBusy = true;
        }

        public void UnblockCells()
        {
            startCell.IsBlocked = false;
            targetCell.IsBlocked = false;
            
            startCell.IsBusy = false;
            targetCell.IsBusy = false;
        }
    }
}
