/*
 * Carries one activation effect from start to finish. It records the activating component, its
 * origin cell and token, and the cells the effect reaches, and hands its start and per-frame
 * updates to the Activation asset. That asset can call the helpers here to lock and release cells
 * and to remove the origin token; completion is signalled through IsFinished.
 */
using System.Collections.Generic;
using Match3Framework.Core;
using Match3Framework.Systems;


namespace Match3Framework.Processess
{
    public class ActivationProcess : IProcess
    {
        public Activation activation;
        public Components.Activatable originComponent;
        public IActiveCell originCell;
        public IElement originToken;

        public List<ActiveCell> affectedCells;

        public float timer;
        public float timer2;

        public bool bRemoveToken;
        
        public bool IsFinished { get; set; }
        
        /// <summary>
        /// The origin token is captured now, so later calls act on this token even if the cell's
        /// content changes. affectedCells is stored as given, not copied, and token removal is on
        /// by default.
        /// </summary>
        public void Init(Components.Activatable originComponent, IActiveCell originCell, List<ActiveCell> affectedCells, Activation activation)
        {
            this.originComponent = originComponent;
            this.originCell = originCell;
            this.originToken = originCell.pToken;
            this.affectedCells = affectedCells;
            this.activation = activation;
            this.bRemoveToken = true;
        }

        public void Start()
        {
            IsFinished = false;
            
            // Registration happens before the activation starts. A null activation leaves the
            // process registered but doing nothing on start or update.
            ProcessSystem.Instance.RegisterActiveComponent(this);

            if (activation != null)
            {
                activation.StartWithProcess(this);
            }
        }

        public void Update()
        {
            if (activation != null)
            {
                activation.UpdateWithProcess(this);
            }
        }

        public void Finish()
        {
            IsFinished = true;
        }

        public void RemoveOriginToken(bool bKill = true)
        {
            if (!bRemoveToken)
                return;
            
            // The token is removed from the cell only if the cell still holds it, so another
            // element that has since moved in is left alone.
            if (originToken == originCell.pToken)
                originCell.RemoveElement(originToken);

            if (bKill && originToken != null)
                originToken.Kill();
        }

        public void BlockCells()
        {
            for (int i = 0; i < affectedCells.Count; i++)
            {
                affectedCells[i].IsBusy = true;
            }
            
            originCell.IsBusy = true;
        }

        public void UnblockCells()
        {
            for (int i = 0; i < affectedCells.Count; i++)
            {
                affectedCells[i].IsBusy = false;
            }
            
            originCell.IsBusy = false;
            
            // Signals listeners that the origin cell is free again, after the busy flags are
            // cleared.
            originCell.pField.onActiveCellCleared.Invoke(originCell);
        }
    }

    
}
