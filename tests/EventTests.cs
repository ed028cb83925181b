/*
 * Checks the event manager's listener arities, scene and global lifetimes, single subscription and
 * stopping. A scene event's listeners are dropped when another scene loads, while a global event's
 * listener keeps hearing.
 */
using System.Collections.Generic;
using Example;
using LandeLor;
using Xunit;

public class EventTests : GameTest
{
    [Fact]
    public void ListenersHearTheirArgumentsAndSceneEventsEndWithTheMainScene()
    {
        var heard = new List<string>();
        EventManager.StartListening("Ev", () => heard.Add("0"));
        EventManager.StartListening("Ev", (a) => heard.Add("1" + a));
        // Each listener records its arity and the arguments it received, so "212" means the
        // two-argument listener heard 1 and 2.
        EventManager.StartListening("Ev", (a, b) => heard.Add("2" + a + b));
        EventManager.StartListening("Ev", (a, b, c) => heard.Add("3" + a + b + c));
        EventManager.StartListening("Ev", (a, b, c, d) => heard.Add("4" + a + b + c + d));
        EventManager.StartListening("GlobalEv", () => heard.Add("g"), EventType.GlobalEvent);
        EventManager.TriggerEvent("Ev");
        EventManager.TriggerEvent("Ev", 1);
        EventManager.TriggerEvent("Ev", 1, 2);
        EventManager.TriggerEvent("Ev", 1, 2, 3);
        EventManager.TriggerEvent("Ev", 1, 2, 3, 4);
        // Each trigger reaches only the listener with the same number of arguments.
        Assert.Equal(new[] { "0", "11", "212", "3123", "41234" }, heard);

        Manager<SceneLoader>.Instance.LoadScene(Scenes.Map);
        Host.Settle();
        heard.Clear();
        EventManager.TriggerEvent("Ev");
        EventManager.TriggerEvent("Ev", 1, 2);
        EventManager.TriggerEvent("GlobalEv");
        // After the Map scene loads, the scene listeners on "Ev" are gone and only the global one
        // is heard.
        Assert.Equal(new[] { "g" }, heard);
    }

    [Fact]
    public void StoppedAndSingleSubscriptionListenersAreHeardOnce()
    {
        int count = 0;
        UnityEngine.Events.UnityAction listener = () => count++;
        EventManager.StartListening("Ev", listener, EventType.SceneEvent, true);
        // With the single-subscription flag set, this second registration of the same listener
        // does not add it again.
        EventManager.StartListening("Ev", listener, EventType.SceneEvent, true);
        EventManager.TriggerEvent("Ev");
        EventManager.StopListening("Ev", listener);
        EventManager.TriggerEvent("Ev");
        EventManager.TriggerEvent("Nobody");
        // The first trigger counts once; after StopListening nothing is heard, and triggering an
        // event with no listeners is harmless.
        Assert.Equal(1, count);
    }
}
