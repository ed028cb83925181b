/*
 * Fades blackoutStatus from 0 up to 1 and back to 0 over timeout seconds, and shows it through a
 * spawned prefab bound to this view model. Begin builds the curve, spawns the prefab and creates a
 * LateUpdateCallbackPublisher with UpdateMethod. The callback fires once at the peak, halfway
 * through, and at the end both spawned objects are destroyed.
 */
using LandeLor;
using LandeLor.ReactiveUI;
using System;
using UnityEngine;
using UniRx;


[CreateAssetMenu(menuName = "LandeLor/SceneTransitions/Transitions/Transition_Blackout")]
public class Transition_Blackout : Transition
{
    public ReactiveProperty<float> blackoutStatus   = new ReactiveProperty<float>();
    private GameObject              prefabInstance;
    private LateUpdateCallbackPublisher    helper;
    private AnimationCurve          curve;
    public float                    timeout;
    private float                   timer;
    bool                            bCalledBack;

    public override void Begin(Action callback)
    {
        if (curve == null || curve.length != 3)
        {
            curve = new AnimationCurve( new Keyframe( 0f, 0f ), new Keyframe( 0.5f, 1f ), new Keyframe( 1f, 0f ) );
        }

        bCalledBack         = false;
        curve.keys[1].time  = timeout * 0.5f;
        curve.keys[2].time  = timeout;
        blackoutStatus.Value = curve.Evaluate( 0f );

        timer               = 0f;
        
        this.callback       = callback;
        // Removes what an earlier run left first, so a restarted Begin replaces the previous
        // overlay and helper.
        DestroyObjects();
        prefabInstance = Instantiate(prefab);
        prefabInstance.GetComponent<ContextProvider>().context = this;
        DontDestroyOnLoad( prefabInstance );

        helper = LateUpdateCallbackPublisher.CreateInstance( UpdateMethod );
    }

    private void UpdateMethod()
    {
        // The curve is sampled at normalized time, timer divided by timeout, before the timer
        // advances; with a timeout of 2 the callback fires once timer reaches 1, and cleanup
        // happens at 2.
        blackoutStatus.Value = curve.Evaluate( timer / timeout );
        timer += Time.deltaTime;
        if( !bCalledBack && timer >= timeout * 0.5f)
        {
            bCalledBack = true;
            callback.Invoke();
        }

        if (timer >= timeout)
        {
            DestroyObjects();
        }
    }
    
    private void DestroyObjects()
    {
        if( prefabInstance )
        {
            DestroyImmediate( prefabInstance );
        }
        if (helper)
        {
            DestroyImmediate(helper.gameObject);
        }
    }
}
