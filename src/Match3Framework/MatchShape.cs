using System.Collections.Generic;
using Match3Framework.Components;
using Match3Framework.Core;
using Match3Framework.Processess;
using Match3Framework.Systems;
using Match3Framework;
using UnityEngine;


namespace Match3Framework
{
    /// <summary>
    /// Base class for check match shapes
    /// </summary>
    public abstract class MatchShape : ScriptableObject
    {
        /// <summary>
        /// Bonus prefab to be spawned after a successful match.
        ///
        /// This one is required, do not remove or bugs :(
        /// </summary>
        public GameObject bonusPrefab;
        /// <summary>
        /// Awarded score for a succesful match wiith this match shape and pair
        /// </summary>
        public int score;

        /// <summary>
        /// Time it takes to merge the cells into each other (the animation before the bonus token is revealed)
        /// </summary>
        public float time;

        /// <summary>
        /// Cells found by the last Check. The asset is shared, so each new check replaces this.
        /// </summary>
        public List<ActiveCell> lastCheckShapeCells { get; protected set; }

        public virtual GameObject GetBonusPrefab(IElement pToken)
        {
            return this.bonusPrefab;
        }

        /// <summary>
        /// Check using the data above
        ///
        /// First ActiveCell passed is the one that the shape should relate to, example would
        /// be the "T"-match that wants to have the bonus token inserted into the ActiveCell where
        /// the intersection of the lines lies
        /// </summary>
        public abstract bool Check(ActiveCell startCell,
            List<ActiveCell> matchesLeft,
            List<ActiveCell> matchesRight,
            List<ActiveCell> matchesTop,
            List<ActiveCell> matchesBottom);
        
        /// <summary>
        /// Gets the process for the merge.
        /// </summary>
        /// <returns>The process.</returns>
        public MatchShapeProcess GetProcess(ActiveCell originCell, List<ActiveCell> matchedCells)
        {
            MatchShapeProcess p = new MatchShapeProcess();
            p.Init(originCell, matchedCells, this);

            return p;
        }

        public abstract void UpdateWithProcess(MatchShapeProcess process);

        /// <summary>
        /// Match start executes the process start and then the cells are marked as busy, so you dont get
        /// input while the animation (merging cells with token) is in play.
        ///
        /// See MatchShapeProcess -> calls the functions below
        /// </summary>
        public virtual void StartWithProcess(MatchShapeProcess process)
        {
            process.originCell.pField.onMatchShapeProcess.Invoke(process);
        }

        /// <summary>
        /// Merges all the cells into score/ bonuesed based on shape found
        /// </summary>
        protected void MergeStart(MatchShapeProcess process)
        {
            //first try bonus on origin cell
            process.bonusCell = process.originCell;
            // A cell qualifies if it is empty or its top element is an interactible token. If no
            // cell qualifies, bonusCell stays null and MergeFinish spawns nothing.
            if(!IsCellValidForABonusInsertion(process.bonusCell))
            {
                process.bonusCell = null;
      
                //otherwise choose the first matched one
                for(int i = 0; i < process.matchedCells.Count; i++)
                {
                    if(IsCellValidForABonusInsertion(process.matchedCells[i]))
                    {
                        process.bonusCell = process.matchedCells[i];
                        break;
                    }
                }
            }
   
            process.timer1 = time;
   
            for(int i = 0; i < process.matchedCells.Count; i++)
            {
                ActiveCell c = process.matchedCells[i];
                // Each matched cell takes one damage and stays busy until MergeFinish, which
                // blocks input during the merge animation.
                c.pTopElement.OnDamage.Invoke(1);
                c.IsBusy = true;
            }
        }
        
        protected void MergeUpdate(MatchShapeProcess process)
        {
            
        }
        
        private bool IsCellValidForABonusInsertion(ActiveCell cell)
        {
            return (cell.pToken == null || (cell.pTopElement == cell.pToken && cell.pToken.IsInteractible));
        }

        /// <summary>
        /// End the merge, spawn the bonus token
        /// </summary>
        public void MergeFinish(MatchShapeProcess process)
        {
            //create bonus with prefab of bonus cell
            if((process.bonusPrefab != null) && (process.bonusCell != null))
            {
                if(process.bonusCell.pToken != null)
                {
                    process.bonusCell.pToken.Kill();
                    process.bonusCell.IsBusy = false;
                }
                
                var token = process.bonusCell.InsertElementFromGameObject(process.bonusPrefab.Instantiate(false));
                
                // The match colour is applied only when neither the match nor the new bonus is
                // colourless.
                if(process.colorType != Config.Instance.match3Data.noColor && process.bonusCell.pToken.ColorType != Config.Instance.match3Data.noColor)
                {
                    process.bonusCell.pToken.ColorType = process.colorType;
                }

                // Newly inserted matchable bonuses are registered so they can be checked for a
                // match right away.
                if (token.IsMatchable)
                {
                    var matchable = token.Transform.GetComponentInChildren<Matchable>();
                    MatchableSystem.Instance.RegisterMatchCandidate(matchable);
                }                
            }

            // Cells are unbusied after Finish, and the cleared event fires last, once the board is
            // consistent.
            process.Finish();
            
            for(int i = 0; i < process.matchedCells.Count; i++)
            {
                ActiveCell c = process.matchedCells[i];
                c.IsBusy = false;
            }

            process.originCell.pField.onActiveCellCleared.Invoke(process.originCell);
        }
   }
}
