/*
 * Tests of SceneLoader. Each test listens to the global scene events while scenes load, whether
 * single, additive or through the asynchronous transition. It then compares the loaded scenes and
 * the exact order of events with the expected lists. The async case also records the blackout fade
 * and transition progress and checks that the loading and blackout objects are gone at the end.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using UniRx;
using LandeLor;
using LandeLor.ReactiveUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneLoadingTests : GameTest
{
    /// <summary>
    /// Event names in the order heard; events raised with a scene add its name after a colon.
    /// </summary>
    readonly List<string> events = new List<string>();

    /// <summary>
    /// Listens twice per name, once without an argument and once with a Scene, so an event raised
    /// both ways shows up as "name" and "name:scene".
    /// </summary>
    void HearWithScene(params string[] names)
    {
        foreach (var n in names)
        {
            EventManager.StartListening(n, () => events.Add(n), LandeLor.EventType.GlobalEvent);
            EventManager.StartListening(n, (s) => events.Add(n + ":" + ((Scene)s).name), LandeLor.EventType.GlobalEvent);
        }
    }

    /// <summary>
    /// Names of every loaded scene, in SceneManager's order.
    /// </summary>
    static string[] Loaded { get { return Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).ToArray(); } }

    [Fact]
    public void LoadSceneLoadsSingleAndAdditiveScenesWithTheirEvents()
    {
        HearWithScene("OnMainSceneUnload", "OnSceneUnload", "OnSceneCleanup", "OnMainSceneLoad", "OnSceneLoad");
        Manager<SceneLoader>.Instance.LoadScene(Scenes.Map);
        Manager<SceneLoader>.Instance.LoadScene(Scenes.Shop, LoadSceneMode.Additive);
        Host.Settle();
        Assert.Equal(new[] { "Map", "Shop" }, Loaded);
        Assert.Equal(Scenes.Map, Manager<SceneLoader>.Instance.CurrentScenePath);
        // The additive Shop load raises only OnSceneUnload and OnSceneLoad, not the main-scene
        // events or cleanup, and the current path stays Map.
        Assert.Equal(new[] { "OnMainSceneUnload", "OnSceneCleanup", "OnMainSceneLoad", "OnMainSceneLoad:Map", "OnSceneUnload", "OnSceneLoad", "OnSceneLoad:Shop" }, events);

        events.Clear();
        // Shop is already loaded, so loading it again additively must raise no event.
        Manager<SceneLoader>.Instance.LoadScene(Scenes.Shop, LoadSceneMode.Additive);
        Host.Settle();
        Assert.Empty(events);
    }

    [Fact]
    public void LoadSceneAsyncRunsTheTransitionAroundTheLoad()
    {
        HearWithScene("OnMainSceneUnload", "OnSceneCleanup", "OnMainSceneLoad", "OnSceneLoad");
        var blackout = Resources.Load<Transition_Blackout>("Transitions/Transition_Blackout");
        var transition = Manager<SceneLoader>.Instance.defaultTransition;
        var fades = new List<float>();
        var progress = new List<float>();
        // The fade must pass 0.9 and end near 0, and the transition progress must reach 1.
        blackout.blackoutStatus.Subscribe(fades.Add);
        transition.transitionStatus.Subscribe(progress.Add);

        Manager<SceneLoader>.Instance.LoadSceneAsync(Scenes.Map);
        // After 15 frames the loading screen must be up; it and the blackout must be gone once
        // everything has settled.
        Host.Frames(15);
        Assert.NotNull(GameObject.Find("UI_Loading(Clone)"));
        Host.Settle();
        Host.Frames(60);

        Assert.Equal(new[] { "Map" }, Loaded);
        Assert.Equal(new[] { "OnMainSceneUnload", "OnSceneCleanup", "OnMainSceneLoad", "OnMainSceneLoad:Map", "OnSceneLoad", "OnSceneLoad:Map" }, events);
        Assert.Contains(fades, f => f > 0.9f);
        // Precision 1 compares to one decimal place, so a last fade value below 0.05 passes.
        Assert.Equal(0f, fades.Last(), 1);
        Assert.Equal(1f, progress.Max());
        Assert.Null(GameObject.Find("UI_Loading(Clone)"));
        Assert.Null(GameObject.Find("UI_Blackout(Clone)"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void AnEmptyScenePathIsDroppedAndTheNextLoadRuns()
    {
        // The empty path logs an error starting with the loader's own string and "Scene not
        // found", and the Map load queued after it must still run.
        Manager<SceneLoader>.Instance.LoadSceneAsync("");
        Manager<SceneLoader>.Instance.LoadSceneAsync(Scenes.Map);
        Host.Settle();
        Host.Frames(60);
        Assert.Equal(new[] { "Map" }, Loaded);
        Assert.StartsWith(Manager<SceneLoader>.Instance + " Scene not found", Debug.errors[0]);
    }
}
