using System.Collections.Generic;
using Example;
using LandeLor;
using LandeLor.ReactiveUI;
using Match3Framework.Systems;
using UniRx;
using UnityEngine;
using Xunit;

// The tutorial canvases of the example's map and level scenes (Assets/Resources/Tutorials).
public class TutorialTests : ScreenTest
{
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

    // The map's first-start line points at level 1; its level panel plays it.
    static void PlayLevelOne()
    {
        Play();
        Host.Frames(60);
        Press("Level1");
        Press("PlayLevel");
        Host.Frames(120);
    }

    // Level 1 from the map: the line, then the swap it shows (a line on every board, as the level
    // fixes those colours) is the only input taken; once per save.
    [Fact]
    public void LevelTutorialTakesOnlyItsSwapWhichMakesALineAndRunsOncePerSave()
    {
        Hear("OnDialogue", "OnDialogueEnd", "OnTurnFinished");
        PlayLevelOne();
        Assert.Equal(new[] { "OnDialogue" }, heard);
        Assert.Equal("Swap two neighbouring pieces to make a line of three.", Dialogue.message.Value);
        Assert.False(Cursor.activeSelf);

        Host.Key(KeyCode.Mouse0);
        Host.Frames(2);
        Assert.False(Dialogue.dialogueGO.Value.activeSelf);
        Assert.True(Cursor.activeSelf);
        var helper = Object.FindObjectOfType<TutorialsHelperObject>();
        Assert.True(helper.mask.activeSelf);
        Assert.Equal(2, helper.highlightedCells.Count);
        Assert.Equal(2, InteractibleSystem.Instance.cellsToIgnoreRaycast.Count);
        Assert.True(MatchableSystem.Instance.bLockMoveHint);
        var from = Cursor.transform.position;
        Host.Frames(30);
        Assert.NotEqual(from, Cursor.transform.position);

        // A swap outside the chosen cells is not even begun.
        Host.Run("swipe 4 3 down");
        Assert.Equal(new[] { "OnDialogue" }, heard);
        Host.Run("swipe 1 6 up");
        Assert.Contains("OnTurnFinished", heard);
        Assert.False(helper.mask.activeSelf);
        Assert.Empty(helper.highlightedCells);
        Assert.Empty(InteractibleSystem.Instance.cellsToIgnoreRaycast);
        Assert.False(MatchableSystem.Instance.bLockMoveHint);
        Host.Frames(70);
        Assert.Contains("OnDialogueEnd", heard);

        // A new session on the same save: the do-once node takes its other output.
        Restart();
        heard.Clear();
        Hear("OnDialogue");
        PlayLevelOne();
        Assert.Empty(heard);
    }

    // A swipe while level 1's line is up takes no move (its click only closes the line); the shown
    // swap then makes its line and the tutorial ends.
    [Fact]
    public void ASwipeDuringTheSwapLineTakesNoMove()
    {
        Hear("OnDialogueEnd");
        Run("press PlayButton", "frames 60", "press Level1", "press PlayLevel", "frames 10");
        Assert.True(Dialogue.dialogueGO.Value.activeSelf);
        Run("swipe 2 3 up");
        Assert.Equal(20, VM_LevelHUD.Instance.moves.Value);
        Assert.Equal(0, Host.Score);
        Run("key Mouse0", "frames 2", "swipe 1 6 up", "frames 70");
        Assert.True(Host.Score > 0);
        Assert.Contains("OnDialogueEnd", heard);
    }

    // A player who leaves level 1 at the swap: Exit takes no click while the line holds input off;
    // once it is read, the map shows no dialogue box, and the line, shown once, does not come again.
    [Fact]
    public void LeavingAtTheSwapLineHidesTheBoxAndTheLineCountsAsShown()
    {
        PlayLevelOne();
        Press("Exit");
        Host.Frames(60);
        Assert.True(Dialogue.dialogueGO.Value.activeSelf);
        Run("key Mouse0", "frames 2");
        Press("Exit");
        Host.Frames(60);
        Host.Settle();
        Assert.False(Dialogue.dialogueGO.Value.activeSelf);

        Hear("OnDialogue");
        Press("Level1");
        Press("PlayLevel");
        Host.Frames(120);
        Assert.Empty(heard);
        Assert.False(Dialogue.dialogueGO.Value.activeSelf);
    }

    // Nodes joined as a canvas joins them: each output knob to the next node's input knob.
    static T[] Chain<T>(params T[] nodes) where T : NodeBasedTutorial.BaseNode
    {
        foreach (var n in nodes)
        {
            n.knobIn = ScriptableObject.CreateInstance<NodeEditorFramework.ConnectionKnob>();
            n.knobOut = ScriptableObject.CreateInstance<NodeEditorFramework.ConnectionKnob>();
            n.knobIn.body = n.knobOut.body = n;
        }
        for (int i = 1; i < nodes.Length; i++)
        {
            nodes[i - 1].knobOut.connections.Add(nodes[i].knobIn);
            nodes[i].knobIn.connections.Add(nodes[i - 1].knobOut);
        }
        return nodes;
    }

    // A canvas with no dialogue view: an auto-hiding line passes on to the next node; a failing
    // condition after one that holds steps back past it to the event, which waits again.
    [Fact]
    public void NodesGoOnWithoutADialogueViewAndAFailingConditionStepsBackToTheEvent()
    {
        var canvas = ScriptableObject.CreateInstance<NodeBasedTutorial.TutorialNodeCanvas>();
        var line = ScriptableObject.CreateInstance<NodeBasedTutorial.LocalizedDialogueNode>();
        line.bAutoHide = true;
        var wait = ScriptableObject.CreateInstance<NodeBasedTutorial.EventNode>();
        wait.triggerEvent = "OnTestStep";
        var holds = ScriptableObject.CreateInstance<NodeBasedTutorial.ConditionNode>();
        holds.conditions = new List<NodeBasedTutorial.BooleanMethodInvoker>();
        var fails = ScriptableObject.CreateInstance<NodeBasedTutorial.ConditionNode>();
        fails.conditions = null;
        Chain<NodeBasedTutorial.BaseNode>(line, wait, holds, fails);

        line.Activate(canvas);
        Assert.Equal(Color.yellow, wait.backgroundColor);
        EventManager.TriggerEvent("OnTestStep");
        Assert.Equal(Color.yellow, wait.backgroundColor);
        Assert.Equal(Color.white, fails.backgroundColor);
    }

    // Callbacks of one priority, added while one waits or runs, run one at a time.
    [Fact]
    public void PriorityChainRunsOneCallbackAtATime()
    {
        var chain = new PriorityChainBuffer();
        var ran = new List<string>();
        chain.AddOperation(1, () => ran.Add("a"));
        chain.AddOperation(1, () => ran.Add("b"));
        Host.Frames(2);
        Assert.Equal(new[] { "a" }, ran);
        chain.ExecuteNext();
        chain.AddOperation(1, () => ran.Add("c"));
        Host.Frames(2);
        Assert.Equal(new[] { "a", "b" }, ran);
        chain.ExecuteNext();
        chain.ExecuteNext();
        chain.AddOperation(0, () => ran.Add("d"));
        Host.Frames(2);
        Assert.Equal(new[] { "a", "b", "c", "d" }, ran);
    }
}
