/*
 * Checks a controller and pawn together: the controller starts in its initial state, and
 * possessing a pawn links the two both ways and moves the controller into a state named after the
 * pawn's class. Damage dealt through a child of the pawn reaches the pawn, and destroying the
 * controller clears the pawn's link to it.
 */
using System.Collections.Generic;
using Example;
using LandeLor.Core;
using UnityEngine;
using Xunit;

// A game's controller and pawn: the controller's states are its own methods, named after the state.
public class Walker : CPawn
{
    public List<CDamageEvent> hits = new List<CDamageEvent>();

    void OnDamageEvent(CDamageEvent e) { hits.Add(e); }
}

public class WalkerController : CController
{
    public List<string> log = new List<string>();

    public void Idle_Enter() { log.Add("Idle_Enter"); }
    public void Idle_Exit() { log.Add("Idle_Exit"); }
    public void Walker_Enter() { log.Add("Walker_Enter"); }
    /// <summary>
    /// Adds an entry only when the last one differs, so the log holds one Walker_Update however
    /// many frames run.
    /// </summary>
    public void Walker_Update() { if (log[log.Count - 1] != "Walker_Update") log.Add("Walker_Update"); }
}

public class ActorTests : GameTest
{
    [Fact]
    public void ControllerPossessesAPawnAndRunsItsStatesAndDamageReachesTheActor()
    {
        var go = new GameObject("Controller");
        // The object is inactive while FSMInitState is set, so the component wakes on
        // SetActive(true) with its initial state already chosen.
        go.SetActive(false);
        var controller = go.AddComponent<WalkerController>();
        controller.FSMInitState = "Idle";
        go.SetActive(true);
        var pawn = new GameObject("Walker").AddComponent<Walker>();
        var hand = new GameObject("Hand");
        hand.transform.SetParent(pawn.transform);
        Host.Frames(2);

        controller.Possess(pawn);
        Host.Frames(2);
        Assert.Same(controller, pawn.GetController());
        Assert.Same(pawn, controller.GetPawn());
        // Possessing leaves Idle and enters Walker, the pawn's class name, and Walker_Update then
        // runs each frame.
        Assert.Equal(new[] { "Idle_Enter", "Idle_Exit", "Walker_Enter", "Walker_Update" }, controller.log);

        var hit = new CPointDamageEvent();
        // The actor is looked up from the child Hand object, yet the assertion expects the event
        // on the pawn.
        GameplayStatics.GetActorFromGameObject(hand).TakeDamage(5f, hit, null, controller);
        Assert.Equal(new CDamageEvent[] { hit }, pawn.hits);

        Object.Destroy(go);
        Host.Frames(1);
        // One frame after the controller's object is destroyed, the pawn no longer reports a
        // controller.
        Assert.Null(pawn.GetController());
    }
}
