/*
 * Default scene transition: its FinishUpdateTransition adds no closing step and invokes the given
 * callback immediately.
 */
using LandeLor;
using LandeLor.ReactiveUI;
using System;
using UnityEngine;
using UniRx;
using UnityEngine.SceneManagement;

[CreateAssetMenu(menuName = "LandeLor/SceneTransitions/SceneTransition_Default")]
public class SceneTransition_Default : SceneTransition
{
    public override void FinishUpdateTransition( Action callback )
    {
        callback.Invoke();
    }
}
