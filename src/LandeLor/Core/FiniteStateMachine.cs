using UnityEngine;

namespace LandeLor.Core {
    /// <summary>
    /// String-named state machine over an owner: a change of state calls the owner's
    /// "<Old>_Exit" and "<New>_Enter", and every Update calls "<State>_Update"; a state without
    /// such methods is fine. A change asked for during an update takes effect on the next Update.
    /// Timer counts down from what a state sets, TimerReal counts the seconds spent in the state.
    /// </summary>
    public class FiniteStateMachine {
        public bool bDebug;

        private Object owner;
        private ActionsCache actions;
        private string currentState;
        private string nextState;
        private bool bChangePending;
        private float timer;
        private float timerStart;
        private float timerReal;

        public FiniteStateMachine(Object owner) {
            this.owner = owner;
            actions = new ActionsCache(owner);
        }

        public string state {
            get { return bChangePending ? nextState : currentState; }
            set {
                if (value == state) { return; }
                nextState = value;
                bChangePending = true;
            }
        }

        public float Timer {
            get { return timer; }
            set { timer = timerStart = value; }
        }

        public float TimerReal {
            get { return timerReal; }
        }

        /// <summary>
        /// What is left of the set timer, from 1 when set down to 0 when out.
        /// </summary>
        public float TimerRealInverse {
            get { return timerStart > 0f ? Mathf.Clamp01(timer / timerStart) : 0f; }
        }

        public bool TimerOut {
            get { return timer <= 0f; }
        }

        public void Update() {
            // A state's Enter may ask for another state at once; each change is made in turn.
            while (bChangePending) {
                bChangePending = false;
                if (bDebug) { Debug.Log(owner + " FSM: " + currentState + " -> " + nextState); }
                if (currentState != null) { actions.Invoke(currentState + "_Exit"); }
                currentState = nextState;
                timer = timerStart = timerReal = 0f;
                if (currentState != null) { actions.Invoke(currentState + "_Enter"); }
            }

            timer -= Time.deltaTime;
            timerReal += Time.deltaTime;

            if (currentState != null) { actions.Invoke(currentState + "_Update"); }
        }
    }
}
