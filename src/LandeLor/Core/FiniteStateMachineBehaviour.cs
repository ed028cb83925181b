using UnityEngine;

namespace LandeLor.Core {
    /// <summary>
    /// MonoBehaviour whose own methods are the states of a FiniteStateMachine, run in LateUpdate.
    /// </summary>
    public abstract class FiniteStateMachineBehaviour : MonoBehaviour {
        public string FSMInitState;

        FiniteStateMachine _FSM;
        protected FiniteStateMachine FSM {
            get {
                // Created on first access, starting in FSMInitState.
                if (null == _FSM) {
                    _FSM = new FiniteStateMachine(this);
                    if (!string.IsNullOrEmpty(FSMInitState)) { _FSM.state = FSMInitState; }
                }
                return _FSM;
            }
        }

        public string State {
            get { return FSM.state; }
            set { FSM.state = value; }
        }

        public virtual void LateUpdate() {
            FSM.Update();
        }
    }
}
