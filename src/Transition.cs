/*
 * Base view model for timed visual effects; Begin starts one and takes a callback that the
 * subclass invokes at a point it chooses.
 */
using LandeLor;
using LandeLor.ReactiveUI;
using System;
using UnityEngine;
using UniRx;

public abstract class Transition : ViewModel
{
    public GameObject   prefab;

    protected Action    callback;

    public abstract void Begin( Action callback );
}
