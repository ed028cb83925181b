/*
 * Drives a scene-change overlay. BeginTransition runs the optional entry transition, then spawns a
 * UI bound to this view model and invokes the caller's callback. EndTransition runs the optional
 * exit transition, then destroys that UI. Progress passed to UpdateTransition reaches the UI
 * through transitionStatus. BeginTransition must come first, because only AddUI creates the
 * instance that RemoveUI destroys.
 */
using LandeLor;
using LandeLor.ReactiveUI;
using System;
using UnityEngine;
using UniRx;
using UnityEngine.SceneManagement;

public abstract class SceneTransition : ViewModel
{
    public GameObject UIPrefab;
    private GameObject UIInstance;

    public ReactiveProperty<float>  transitionStatus = new ReactiveProperty<float>();
    public Transition transitionIn;
    public Transition transitionOut;

    protected Action                callback;

    public virtual void BeginTransition( Action callback )
    {
        Time.timeScale  = 1f;

        this.callback   = callback;

        if ( transitionIn != null )
        {
            transitionIn.Begin(AddUI);
        }
        else
        {
            AddUI();
        }
    }

    public virtual void UpdateTransition( float status )
    {
        transitionStatus.Value  = status;
        
    }
    
    public abstract void FinishUpdateTransition( Action callback );


    public virtual void EndTransition()
    {
        if (transitionOut != null)
        {
            transitionOut.Begin(RemoveUI);
        }
        else
        {
            RemoveUI();
        }
    }

    private void AddUI()
    {
        transitionStatus.Value = 0;
        UIInstance = Instantiate(UIPrefab);
        UIInstance.GetComponent<ContextProvider>().context = this;
        // DontDestroyOnLoad keeps the overlay alive while the scene is swapped, until RemoveUI
        // destroys it.
        DontDestroyOnLoad(UIInstance);
        callback.Invoke();
    }

    private void RemoveUI()
    {
        DestroyImmediate(UIInstance);
    }
}
