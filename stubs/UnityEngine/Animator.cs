// Stand-in for Unity's Animator. Nothing is animated; what the game relies on is data of the controller
// asset: its parameters, and states entered by a parameter (a trigger, or a bool/int/float set to the
// state's value) whose animation events (function and argument at a time) fire through SendMessage,
// as Unity fires the events of a state's clip. A state with "next" moves on after its length. A state
// plays at its speed and holds its StateMachineBehaviours (inline sub-assets, copied per Animator as
// Unity does), whose OnStateEnter is called when it is entered. A state's "active" names the objects
// (paths from the Animator's object) that its clip keys GameObject.m_IsActive on.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    [Serializable]
    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type = AnimatorControllerParameterType.Trigger;
        public int nameHash { get { return Animator.StringToHash(name); } }
    }

    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
    }

    [Serializable]
    public class AnimatorState
    {
        public string name;
        public string parameter;
        public float value = 1f;
        public float length = 1f;
        public float speed = 1f;
        public bool loop;
        public string next;
        public List<AnimationEvent> events = new List<AnimationEvent>();
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public List<string> active = new List<string>();
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
        public string defaultState;
        public List<AnimatorState> states = new List<AnimatorState>();
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorState m_State;
        internal float m_Time;
        public float length { get { return m_State?.length ?? 0f; } }
        public bool loop { get { return m_State != null && m_State.loop; } }
        public float speed { get { return m_State?.speed ?? 0f; } }
        public float normalizedTime { get { return length > 0f ? m_Time / length : 1f; } }
        public bool IsName(string name) { return m_State != null && m_State.name == name; }
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> s_All = new List<Animator>();

        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        AnimatorState m_State;
        float m_Time;
        readonly Dictionary<StateMachineBehaviour, StateMachineBehaviour> m_Behaviours = new Dictionary<StateMachineBehaviour, StateMachineBehaviour>();
        bool m_Initialized;
        Dictionary<string, bool> m_Defaults;

        public Animator() { s_All.Add(this); }

        public static int StringToHash(string name) { return name == null ? 0 : name.Aggregate(17, (h, c) => unchecked(h * 31 + c)); }

        public bool isInitialized { get { return m_Initialized; } }
        public AnimatorControllerParameter[] parameters { get { return runtimeAnimatorController?.parameters ?? new AnimatorControllerParameter[0]; } }
        public int parameterCount { get { return parameters.Length; } }

        public void SetTrigger(int id) { Set(id, 1f); }
        public void SetBool(int id, bool value) { Set(id, value ? 1f : 0f); }
        public void SetInteger(int id, int value) { Set(id, value); }
        public void SetFloat(int id, float value) { Set(id, value); }

        void Set(int id, float value)
        {
            var p = parameters.FirstOrDefault(x => x.nameHash == id);
            if (p == null) return;
            var state = runtimeAnimatorController.states.FirstOrDefault(s => s != m_State && s.parameter == p.name && s.value == value);
            if (state == null) return;
            Enter(state);
        }

        public void Play(string stateName)
        {
            var state = runtimeAnimatorController?.states.FirstOrDefault(s => s.name == stateName);
            if (state != null) Enter(state);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_State = m_State, m_Time = m_Time }; }

        public void Rebind()
        {
            m_State = null;
            m_Defaults = null;
            m_Initialized = runtimeAnimatorController != null;
            if (m_Initialized && runtimeAnimatorController.defaultState != null) Play(runtimeAnimatorController.defaultState);
        }

        void Enter(AnimatorState state)
        {
            m_State = state;
            m_Time = 0f;
            WriteActive();
            foreach (var b in state.behaviours)
            {
                if (!m_Behaviours.TryGetValue(b, out var own)) m_Behaviours[b] = own = Instantiate(b);
                own.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
            }
            Fire(-1f, 0f);
        }

        // As Unity writes defaults: an object that some state's clip keys active is active while such a state
        // plays, else it has the value it had when the Animator bound.
        void WriteActive()
        {
            if (m_Defaults == null) m_Defaults = runtimeAnimatorController.states.SelectMany(s => s.active).Distinct().ToDictionary(p => p, p => transform.Find(p).gameObject.activeSelf);
            foreach (var d in m_Defaults) transform.Find(d.Key).gameObject.SetActive(m_State.active.Contains(d.Key) || d.Value);
        }

        public void Update(float deltaTime)
        {
            if (!m_Initialized) Rebind();
            if (m_State == null) return;
            float from = m_Time;
            m_Time += deltaTime * speed * m_State.speed;
            var state = m_State;
            Fire(from, m_Time);
            if (state != m_State || m_Time < state.length) return;
            if (state.loop) { m_Time -= state.length; Fire(-1f, m_Time); }
            else if (!string.IsNullOrEmpty(state.next)) Play(state.next);
        }

        // Fires the events in (from, to], those at time 0 on entry.
        void Fire(float from, float to)
        {
            var state = m_State;
            foreach (var e in state.events.Where(e => e.time > from && e.time <= to).ToList())
            {
                if (m_State != state || m_Destroyed) return;
                var m = gameObject.m_Components.OfType<MonoBehaviour>()
                    .Select(c => (c, PlayerLoop.FindMethod(c.GetType(), e.functionName))).FirstOrDefault(x => x.Item2 != null);
                if (m.Item2 == null) continue;
                var ps = m.Item2.GetParameters();
                object arg = ps.Length == 0 ? null : ps[0].ParameterType == typeof(string) ? e.stringParameter
                    : ps[0].ParameterType == typeof(int) ? e.intParameter : ps[0].ParameterType == typeof(float) ? (object)e.floatParameter : e;
                gameObject.SendMessage(e.functionName, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        // Called by the player loop after Update, as Unity's animation step.
        internal static void UpdateAll(float deltaTime)
        {
            s_All.RemoveAll(a => a.m_Destroyed);
            foreach (var a in s_All.ToList())
                if (a.gameObject.IsInScene && a.isActiveAndEnabled) a.Update(deltaTime);
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
