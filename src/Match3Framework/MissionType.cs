/*
 * Abstract data asset for level mission logic, driven by its owner's Update and LateUpdate calls.
 * Init must run first: it stores the field controller, fetches the field from it and publishes
 * this object through the static Instance, so the last mission initialised wins. Subclasses run
 * their flow through a finite state machine that is created on first use and advanced once per
 * LateUpdate.
 */
using LandeLor.Core;
using UnityEngine;

namespace Match3Framework
{
    public abstract class MissionType : ScriptableObject
    {
        public static MissionType Instance { get; private set; }
        public VM_LevelHUD guiVM;
        protected Match3Framework.Core.M3Field field; 

        protected IFieldController fieldController;

        private FiniteStateMachine _FSM;
        /// <summary>
        /// The machine is created lazily with this object as its owner. bDebugFSM is copied only at
        /// creation, so changing it later has no effect on an existing machine.
        /// </summary>
        protected FiniteStateMachine FSM
        {
            get
            {
                if (_FSM == null)
                {
                    _FSM = new FiniteStateMachine(this);
                    _FSM.bDebug = bDebugFSM;
                }
                return _FSM;
            }
        }

        protected string State
        {
            get { return FSM.state; }
            set { FSM.state = value; }
        }

        protected float StateTimer
        {
            get { return FSM.Timer; }
            set { FSM.Timer = value; }
        }

        protected float StateTimerReal
        {
            get { return FSM.TimerReal; }
        }

        protected bool bStateTimerOut
        {
            get { return FSM.TimerOut; }
        }

        public bool bDebugFSM;
        public string FSMInitState;
        
        public virtual void Init(IFieldController fieldController)
        {
            this.fieldController = fieldController;
            field = fieldController.GetField();
            Instance = this;
        }

        public virtual void Update()
        {
        }
        
        public virtual void LateUpdate()
        {
            FSM.Update();
        }
        

        public virtual void OnApplicationQuit()
        {
        }

        public virtual void Clear()
        {
        }
        
        /// <summary>
        /// The base mission reports NONE; the method is virtual, so subclasses can report
        /// otherwise.
        /// </summary>
        public virtual GoalsStatus GetGoalsStatus()
        {
            return GoalsStatus.NONE;
        }

        public virtual void DisableInput()
        {
            
        }

        public virtual void EnableInput()
        {
            
        }
    }
}
