/*
 * Controller actor that drives a finite state machine and possesses one pawn at a time. The static
 * instances list is rebuilt from every CController in the scene each time one awakes, and a
 * controller removes itself when destroyed. Possessing a pawn first unlinks any previous pawn and
 * then links the new one in both directions. It names the FSM state after the pawn's runtime type,
 * and falls back to FSMInitState when the pawn is released.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Core
{
  public class CController : CActor, INameable
  {
    public static List<CController> instances;
    public static CController LocalPlayer;

    protected CPawn Pawn;
    protected PlayerTeam team;

    string nickName;

    public string GetName()
    {
      return nickName;
    }

    public void SetName(string name)
    {
      nickName = name;
    }

    public bool IsLocalPlayer { get; private set; }

    public CPawn GetPawn()
    {
      return Pawn;
    }

    public PlayerTeam Team
    {
      get { return team; }
      set { team = value; }
    }

    public bool bDebugFSM = false;
    public string FSMInitState;
    FiniteStateMachine _FSM;
    protected FiniteStateMachine FSM
    {
      get
      {
        // The machine is created on first access, so bDebugFSM is read only then; later changes to
        // the field do not reach it.
        if (null == _FSM)
        {
          _FSM = new FiniteStateMachine(this);
          _FSM.bDebug = bDebugFSM;
        }
        return _FSM;
      }
    }

    public string State
    {
      get { return FSM.state; }
      set { FSM.state = value; }
    }

    public float StateTimer
    {
      get { return FSM.Timer; }
      set { FSM.Timer = value; }
    }

    public float StateTimerReal
    {
      get { return FSM.TimerReal; }
    }

    public float StateTimerRealInverse
    {
      get { return FSM.TimerRealInverse; }
    }

    public bool bStateTimerOut
    {
      get { return FSM.TimerOut; }
    }

    public void Possess(CPawn Pawn)
    {
      OnPossess(Pawn);
    }

    public virtual void Awake()
    {
      if (null == instances)
      {
        instances = new List<CController>();
      }

      // A scene search, rather than just adding this controller, means each Awake replaces the
      // list with every CController present at that moment.
      CController[] objects = FindObjectsOfType<CController>();
      instances.Clear();
      for (int i = 0; i < objects.Length; ++i)
      {
        instances.Add(objects[i]);
      }
      objects = null;
      IsLocalPlayer = false;
    }

    public virtual void Start()
    {
      // A state already set before Start, for example by an earlier Possess, is kept; otherwise
      // FSMInitState is used.
      if (string.IsNullOrEmpty(State))
        State = FSMInitState;
    }

    public virtual void Update()
    {
      UpdateFSM();
    }

    public virtual void OnDestroy()
    {
      instances.Remove(this);
      OnPossess(null);
    }

    #region State manager views
    protected virtual void UpdateFSM()
    {
      // The FSM does not advance while the game is paused with a time scale of zero.
      if (Time.timeScale != 0)
      {
        FSM.Update();
      }
    }
    #endregion State manager views

    #region State manager events
    protected virtual void OnPossess(CPawn Pawn)
    {
      // The old pawn is released before the new one is linked, so a pawn never stays possessed by
      // this controller after being replaced.
      if (this.Pawn != null)
      {
        this.Pawn.Possess(null);
        this.Pawn = null;
      }

      if (null != Pawn)
      {
        this.Pawn = Pawn;
        this.Pawn.Possess(this);
        State = Pawn.GetType().Name;
      }
      else
      {
        State = FSMInitState;
      }
    }
    #endregion State manager events
  }
}
