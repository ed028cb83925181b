using Example;
using LandeLor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Playing a level of the example's level scene: the mission, the HUD and its Animator's events.
public class LevelTests : GameTest
{
    static VM_LevelHUD Hud { get { return VM_LevelHUD.Instance; } }
    static MyGameSettings Settings { get { return MyGameSettings.Instance; } }
    /// <summary>
    /// This is the level's first target. The cast assumes the HUD's first target view model is a
    /// VM_LevelTarget.
    /// </summary>
    static VM_LevelTarget Target { get { return (VM_LevelTarget)Hud.levelTargetVMs.Value[0]; } }
    /// <summary>
    /// For example, n = 2 loads "Data/ViewModel/Levels/VM_Level2".
    /// </summary>
    static VM_Level LevelVM(int n) { return Resources.Load<VM_Level>("Data/ViewModel/Levels/VM_Level" + n); }

    /// <summary>
    /// Every test here starts with the level tutorial skipped. LevelStartsFromItsDataAndOpensInput
    /// expects input to be enabled as soon as the level opens.
    /// </summary>
    public LevelTests() { SkipLevelTutorial(); }
    static string Scene { get { return SceneManager.GetActiveScene().path; } }

    [Fact]
    public void LevelStartsFromItsDataAndOpensInput()
    {
        Run("level level_1");
        // The order is moves, the three star scores, then the level number. Level 1 gives 20 moves
        // and stars at 500, 1000 and 2000.
        Assert.Equal(new[] { 20, 500, 1000, 2000, 1 }, new[] { Hud.moves.Value, Hud.star1Score.Value, Hud.star2Score.Value, Hud.star3Score.Value, Hud.levelNum.Value });
        Assert.Equal(3, Target.amount.Value);
        Assert.True(Hud.bInputEnabled.Value);
        // output is read before Show() swaps Host.Out, so the text before the show command and the
        // show text are both searched.
        Assert.Contains("moves = 20", output.ToString() + Show());
    }

    // A level file with a fifth target to gather: the map's level panel and the HUD show it, and the
    // blue line that the swap makes counts toward it.
    [Fact]
    public void ALevelWithFiveTargetsShowsAndCountsThemAll()
    {
        var data = JsonUtility.FromJson<LevelData>(Resources.Load<TextAsset>("Data/Levels/level_1").text);
        data.objectsToGather.Add(new GameTokenKeyValue("Token", "Blue", 2));
        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(saveFolder, "Data", "Levels"));
        System.IO.File.WriteAllText(System.IO.Path.Combine(saveFolder, "Data", "Levels", "level_1.json"), JsonUtility.ToJson(data));
        Run("press Level1");
        // That is the level's own target plus the added blue one.
        Assert.Equal(2, Resources.Load<VM_PlayLevel>("Data/ViewModel/VM_PlayLevel").levelTargetVMs.Value.Length);
        Run("press PlayLevel", "frames 120", "swipe 1 6 up");
        // The first target keeps its 3. The swipe's blue line gathers the 2 blue tokens, bringing
        // the added target to 0.
        Assert.Equal(new[] { 3, 0 }, System.Array.ConvertAll(Hud.levelTargetVMs.Value, t => ((VM_LevelTarget)t).amount.Value));
        Assert.Empty(Debug.errors);
    }

    // A character set in the level (a tutorial's unlock) fills the skill bar from its own score.
    [Fact]
    public void SkillBarFollowsTheCharacterSetInTheLevel()
    {
        var female = Resources.Load<GameCharacter>("Data/Characters/GameCharacter_Female");
        Run("level level_1");
        var helper = Object.FindObjectOfType<TutorialsHelperObject>();
        helper.characterVM = VM_Character.Instance;
        Settings.forcedGameCharacter = female;
        helper.UnlockCharacter();
        // Half of FullBarScore must read as 0.5 to two decimal places.
        female.curScore.Value = female.FullBarScore / 2;
        Assert.Equal(0.5f, VM_Character.Instance.scoreNormalized.Value, 2);
    }

    /// <summary>
    /// Host.Out is replaced with a fresh writer, so only the show command's text is returned.
    /// </summary>
    static string Show() { Host.Out = new System.IO.StringWriter(); Host.Run("show"); return Host.Out.ToString(); }

    [Fact]
    public void CountedSwapsCostMovesAndScoreFillsTheStarBar()
    {
        Run("level level_1", "swipe 6 6 right");
        Assert.Equal(20, Hud.moves.Value);
        Run("swipe 4 9 down");
        Assert.Equal(19, Hud.moves.Value);
        Assert.True(Hud.score.Value > 0 && Hud.scoreNormalized.Value > 0 && Hud.scoreRadial.Value > 0);
        Assert.Equal(3, Target.amount.Value);
    }

    [Fact]
    public void AllTargetsDoneWinsPaysUnlocksAndContinuesToTheMap()
    {
        // The 300 frames let the win run through. By then the moves left have reached 0.
        Run("level level_1", "swipe 2 2 down", "frames 300");
        Assert.Equal(0, Target.amount.Value);
        Assert.Equal(0, Hud.moves.Value);
        Assert.True(Hud.levelCoins.Value > 0);
        Assert.True(LevelVM(1).rating.Value >= 2);
        Assert.False(LevelVM(2).isLocked.Value);
        Assert.Equal(2, Settings.topLevel);
        // The level's coins are added to the earlier balance, so the total is at least as large as
        // the level's coins.
        Assert.True(Settings.coins.Value >= Hud.levelCoins.Value);
        Assert.Equal(2, SaveGameManager.GetInt("topLevel"));
        Run("press Continue", "frames 200");
        Assert.Equal(Example.Scenes.Map, Scene);
    }

    [Fact]
    public void RestartAfterWinningReplaysTheLevel()
    {
        Run("level level_1", "swipe 2 2 down", "frames 300", "press Restart", "frames 200");
        Assert.Equal(Example.Scenes.Level, Scene);
        Assert.Equal(20, Hud.moves.Value);
    }

    [Fact]
    public void OutOfMovesBuysMovesOrGivesUpForALife()
    {
        Run("level level_1");
        // With 1 move left, the next counted swipe runs out of moves with 900 coins on hand.
        Settings.lives.Value = 3;
        Hud.moves.Value = 1;
        Settings.coins.Value = 900;
        // Buying moves from 0 gives 5 and takes additionalMovesPrice from the 900.
        Run("swipe 4 9 down", "press BuyMoves");
        Assert.Equal(5, Hud.moves.Value);
        Assert.Equal(900 - Settings.additionalMovesPrice, Settings.coins.Value);
        Assert.True(Hud.bInputEnabled.Value);
        // After the lose cheat, giving up costs one life: 3 becomes 2.
        Run("press Cheat_onLose", "press GiveUp");
        Assert.Equal(2, Settings.lives.Value);
        Assert.True(Hud.menuStateAnimator.GetCurrentAnimatorStateInfo(0).IsName("ReplayDialogue"));
    }

    [Fact]
    public void QuitIsFreeBeforeTheFirstMoveElseConfirmedForALife()
    {
        Run("level level_1");
        Settings.lives.Value = 3;
        // No move has been made yet, so leaving takes no life.
        Run("press Exit", "frames 200");
        Assert.Equal(Example.Scenes.Map, Scene);
        Assert.Equal(3, Settings.lives.Value);

        Random.InitState(1); // the same board again
        // After one move, a confirmed quit takes a life: 3 becomes 2.
        Run("level level_1", "swipe 4 9 down", "press Exit", "press QuitConfirm");
        Assert.Equal(2, Settings.lives.Value);
        Run("press ReplayQuit", "frames 200");
        Assert.Equal(Example.Scenes.Map, Scene);
    }

    // The HUD's Exit is bound to its bInputEnabled: on the level-complete panel it asks nothing and takes no life.
    [Fact]
    public void ExitOnTheLevelCompletePanelLeavesTheLives()
    {
        Run("level level_1", "swipe 2 2 down", "frames 300");
        int lives = Settings.lives.Value;
        Run("press Exit", "press QuitConfirm", "press Continue", "frames 200");
        Assert.Equal(lives, Settings.lives.Value);
        Assert.Equal(Example.Scenes.Map, Scene);
    }

    // The example's `level` opens a map level on the loaded save and refuses other names; a session
    // that ends inside a level closes the game, which costs a life in the save.
    [Fact]
    public void LevelCommandKeepsTheSaveAndTheEndOfASessionInALevelCostsALife()
    {
        // This builds a save with level 1 won and level 2 open. Then the player loop is reset for
        // a run of the real entry point.
        Run("press PlayButton", "press Level1", "press PlayLevel", "key Mouse0", "press Cheat_onWinAndQuit", "frames 300");
        int coins = Settings.coins.Value;
        PlayerLoop.Reset();
        // Main reads its commands from stdin. The old reader is put back in the finally, even if
        // Main throws.
        var stdin = System.Console.In;
        System.Console.SetIn(new System.IO.StringReader("level my_board\nlevel level_3\nswipe 4 1 up\n"));
        try { Assert.Equal(0, Program.Main(new[] { saveFolder })); }
        finally { System.Console.SetIn(stdin); }
        Assert.Contains("no level my_board", output.ToString());
        // The coins are unchanged, so `level` ran on the loaded save and did not start a fresh
        // one.
        Assert.Equal(coins, Settings.coins.Value);
        Assert.False(LevelVM(2).isLocked.Value);

        Restart();
        Run("press PlayButton");
        // The session ended inside level_3, so the next start has one life less than livesMax.
        Assert.Equal(Settings.livesMax - 1, Settings.lives.Value);
    }

    /// <summary>
    /// The order of this list fixes the order of Shown()'s output, e.g. "BuyMoves GiveUp".
    /// </summary>
    static readonly string[] DialogueButtons = { "BuyMoves", "GiveUp", "QuitContinue", "QuitConfirm", "ReplayQuit", "Replay", "Continue", "Restart", "Skip" };
    static string Shown() { return string.Join(" ", System.Linq.Enumerable.Where(DialogueButtons, b => GameObject.Find(b) != null)); }

    // Each dialogue's buttons live in its panel, which the HUD's Animator shows only in that dialogue's states.
    [Fact]
    public void DialogueButtonsArePressableOnlyWhileTheirDialogueIsShown()
    {
        Run("level level_1");
        Settings.coins.Value = 10500;
        // No dialogue is open, so none of these presses does anything. Moves, coins and lives stay
        // at 20, 10500 and 5.
        Run("press BuyMoves", "press GiveUp", "press Continue");
        Assert.Equal(new[] { 20, 10500, 5 }, new[] { Hud.moves.Value, Settings.coins.Value, Settings.lives.Value });
        Assert.Contains("no button BuyMoves", output.ToString());
        Assert.Equal("", Shown());
        // One move left, so the next swipe opens the out-of-moves dialogue.
        Hud.moves.Value = 1;
        Run("swipe 1 6 up");
        Assert.Equal("BuyMoves GiveUp", Shown());
        Run("press BuyMoves");
        Assert.Equal("", Shown());
        Run("press Exit");
        Assert.Equal("QuitContinue QuitConfirm", Shown());
        Run("press QuitContinue");
        Assert.Equal("", Shown());
        Run("press Exit", "press QuitConfirm");
        Assert.Equal("ReplayQuit Replay", Shown());
        // That is 5 bought moves, one move price paid, and one life taken by the confirmed quit: 5
        // becomes 4.
        Assert.Equal(new[] { 5, 10500 - Settings.additionalMovesPrice, 4 }, new[] { Hud.moves.Value, Settings.coins.Value, Settings.lives.Value });

        Run("level level_1");
        string inBonusStage = null, whileStarsCount = null;
        // Each listener records the buttons shown at the moment its event fires.
        EventManager.StartListening("RegisterFieldBonusListeners", () => inBonusStage = Shown());
        EventManager.StartListening("OnRatingStar1", () => whileStarsCount = Shown());
        Run("press Cheat_onWin3", "frames 300");
        Assert.Equal("", inBonusStage);
        Assert.Equal("Continue Restart Skip", whileStarsCount);
        Assert.Equal("Continue Restart", Shown());
    }
}
