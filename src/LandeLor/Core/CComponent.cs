/*
 * Base for behaviours on an actor's GameObject: Awake caches the CActor found there and, if it is
 * a CPawn, also exposes that same object as Pawn.
 */
using UnityEngine;

namespace LandeLor.Core
{
  public class CComponent : MonoBehaviour
  {
    // Base Component variables.
    CActor _actor;
    protected CActor Actor
    {
      get { return _actor; }
    }

    CPawn _pawn;
    protected CPawn Pawn
    {
      get { return _pawn; }
    }


    protected virtual void Awake()
    {
      _actor = GetComponent<CActor>();
      // Without an actor, both references stay null and only the error is logged.
      if(_actor == null)
        Debug.LogError("COMPONENT IS ATTACHED TO A NON ACTOR GAME OBJECT "+ gameObject);
      else
      if(_actor is CPawn)
        _pawn = (CPawn)_actor;
    }
  }
}
