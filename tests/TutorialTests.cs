using System.Collections.Generic;
using Example;
using LandeLor;
using LandeLor.ReactiveUI;
using Match3Framework.Systems;
using UniRx;
using UnityEngine;
using Xunit;

// The tutorial canvases of the example's map and level scenes (Assets/Resources/Tutorials).
public class TutorialTests : GameTest
{
    readonly List<string> heard = new List<string>();

    void Hear(params string[] names)
    {
        foreach (var n in names) EventManager.StartListening(n, () => heard.Add(n), LandeLor.EventType.GlobalEvent);
    }

    static VM_Dialogue Dialogue { get { return Resources.Load<VM_Dialogue>("ViewModels/VM_Dialogue"); } }
    static GameObject Cursor
    {
        get
        {
            var map = Object.FindObjectOfType<MapEventsHelperObject>();
            return (map != null ? map.helperCursor : Object.FindObjectOfType<TutorialsHelperObject>().helperCursor).gameObject;
        }
    }

    static VM_Level LevelVM(int num)
    {
        var vm = ScriptableObject.CreateInstance<VM_Level>();
        vm.globalNum = new IntReactiveProperty(num);
        return vm;
    }

    [Fact]
    public void MapTutorialTypesItsLinePointsAtLevelOneAndWaitsForItsSelection()
    {
        Manager<SceneLoader>.Instance.LoadSceneAsync(Scenes.Map);
        Host.Settle();
        var button = System.Array.Find(Object.FindObjectsOfType<LevelButtonController>(),
            b => ((VM_Level)ContextProvider.GetContext(b.transform)).globalNum.Value == 1).gameObject;
        Assert.False(Cursor.activeSelf);

        Host.Frames(62);
        string line = "Welcome! Tap the first level to start playing.";
        Assert.True(Dialogue.dialogueGO.Value.activeSelf);
        Assert.True(Dialogue.message.Value.Length > 0 && Dialogue.message.Value.Length < line.Length);
        Host.Frames(120);
        Assert.Equal(line, Dialogue.message.Value);
        Assert.True(Cursor.activeSelf);
        Assert.Equal(button.transform.position, Cursor.transform.position);

        VM_Level.current = LevelVM(2);
        EventManager.TriggerEvent("OnLevelSelection");
        Assert.True(Cursor.activeSelf);
        VM_Level.current = LevelVM(1);
        EventManager.TriggerEvent("OnLevelSelection");
        Assert.False(Cursor.activeSelf);
        Assert.False(Dialogue.dialogueGO.Value.activeSelf);
    }

    [Fact]
    public void LevelTutorialShowsTheSwapUntilTheTurnAndRunsOncePerSave()
    {
        Hear("OnDialogue", "OnDialogueEnd");
        Host.Run("level level_1");
        // As the mission does when the level becomes playable.
        EventManager.TriggerEvent("OnLevelPlayable");
        Assert.Equal(new[] { "OnDialogue" }, heard);
        Host.Frames(120);
        Assert.Equal("Swap two neighbouring pieces to make a line of three.", Dialogue.message.Value);
        Assert.False(Cursor.activeSelf);

        Host.Key(KeyCode.Mouse0);
        Host.Frames(2);
        Assert.False(Dialogue.dialogueGO.Value.activeSelf);
        Assert.True(Cursor.activeSelf);
        var helper = Object.FindObjectOfType<TutorialsHelperObject>();
        Assert.Equal(2, helper.highlightedCells.Count);
        Assert.Equal(2, InteractibleSystem.Instance.cellsToIgnoreRaycast.Count);
        Assert.True(MatchableSystem.Instance.bLockMoveHint);
        var from = Cursor.transform.position;
        Host.Frames(30);
        Assert.NotEqual(from, Cursor.transform.position);

        // As the mission does at the end of each turn: a swap without a match goes back to waiting.
        Host.Run("swipe 1 4 right");
        EventManager.TriggerEvent("OnTurnFinished");
        Assert.True(Cursor.activeSelf);
        Host.Run("swipe 1 6 up");
        EventManager.TriggerEvent("OnTurnFinished");
        Assert.False(Cursor.activeSelf);
        Assert.Empty(helper.highlightedCells);
        Assert.Empty(InteractibleSystem.Instance.cellsToIgnoreRaycast);
        Assert.False(MatchableSystem.Instance.bLockMoveHint);
        Host.Frames(20);
        Assert.Equal(new[] { "OnDialogue" }, heard);
        Host.Frames(20);
        Assert.Equal(new[] { "OnDialogue", "OnDialogueEnd" }, heard);

        // A new session on the same save: the do-once node takes its other output.
        PlayerLoop.Reset();
        Host.Start(saveFolder);
        SaveGameManager.Load();
        Host.Run("level level_1");
        heard.Clear();
        Hear("OnDialogue");
        EventManager.TriggerEvent("OnLevelPlayable");
        Host.Frames(60);
        Assert.Empty(heard);
    }
}
