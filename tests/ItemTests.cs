using System.Linq;
using Example;
using LandeLor;
using Match3Framework;
using Match3Framework.Core;
using UnityEngine;
using Xunit;

// Boosters chosen on the map, bonus items and the character's skill in a level of the example.
public class ItemTests : GameTest
{
    static MyGameSettings Settings { get { return MyGameSettings.Instance; } }
    static M3Field Field { get { return FieldController.Instance.GetField(); } }
    static int Count(string type)
    {
        int n = 0;
        Field.ForEveryActiveInnerCell(c => { if (c.pToken != null && c.pToken.ElementType.name == type) n++; });
        return n;
    }

    [Fact]
    public void BoostersChosenOnTheMapActAtLevelStart()
    {
        Run("press PlayButton", "frames 60");
        SkipLevelTutorial();
        foreach (var b in Settings.boosterItems) { b.bUnlocked.Value = true; b.amount.Value = 1; }
        Run("press Level1", "press Booster 2", "press Booster 3", "press PlayLevel", "frames 300");
        Assert.Equal(new[] { 1, 0, 0 }, Settings.boosterItems.Select(b => b.amount.Value));
        Assert.True(Count("Bomb") > 0);
        Assert.True(Settings.gameCharacter.curScore.Value > 0);
    }

    // A level opened from the map with the bonus items unlocked, one of each.
    static void LevelWithBonusItems()
    {
        Run("press PlayButton", "frames 60");
        SkipLevelTutorial();
        foreach (var b in Settings.bonusItems) { b.bUnlocked.Value = true; b.amount.Value = 1; }
        Run("press Level1", "press PlayLevel", "frames 300");
    }

    [Fact]
    public void UfoDamagesTheTappedCellsTopElementWithoutCostingAMove()
    {
        LevelWithBonusItems();
        var ufo = Settings.bonusItems[0];
        var token = Field.GetActiveCell(9, 1).pToken;
        Run("press SelectBonus", "tap 9 1");
        Assert.Equal(0, ufo.amount.Value);
        Assert.NotSame(token, Field.GetActiveCell(9, 1).pToken);
        Assert.Equal(20, VM_LevelHUD.Instance.moves.Value);
        Assert.True(VM_LevelHUD.Instance.bInputEnabled.Value);
    }

    [Fact]
    public void ClusterBombLeavesAnActivationAndDeselectCancels()
    {
        LevelWithBonusItems();
        var bomb = Settings.bonusItems[1];
        Run("press SelectBonus 2", "press DeselectBonus 2", "tap 5 5");
        Assert.Equal(1, bomb.amount.Value);
        int bombs = Count("Bomb");
        Run("press SelectBonus 2", "tap 5 5");
        Assert.Equal(0, bomb.amount.Value);
        Assert.Equal(bombs + 1, Count("Bomb"));
        Assert.Equal('*', Host.Cell(Field.GetActiveCell(5, 5))[0]);
        Assert.Equal(20, VM_LevelHUD.Instance.moves.Value);
    }

    static GameObject Mask { get { return VM_LevelHUD.Instance.mask.Value; } }

    static string Board()
    {
        var b = new System.Text.StringBuilder();
        Field.ForEveryActiveInnerCell(c => b.Append(Host.Cell(c)));
        return b.ToString();
    }

    // The skill button is bound to VM_Character.bAvailable: with the bar short of full a press does nothing.
    [Fact]
    public void CharacterSkillIsNotPressableWithTheBarShort()
    {
        Run("press PlayButton", "frames 60");
        SkipLevelTutorial();
        Run("press Level1", "press PlayLevel", "frames 300");
        string board = Board();
        Run("press CharacterSkill", "frames 200");
        Assert.Equal(board, Board());
        Assert.Equal(0, VM_Character.Instance.Character.curScore.Value);
        Assert.False(VM_Character.Instance.Character.bSelected.Value);
    }

    // Each kind's skill, its bar filled (as the character boost does), fired from the HUD's skill
    // button with the input it asks for; Doggo rewinds the turn played before.
    [Theory]
    [InlineData("Male")]
    [InlineData("Robot")]
    [InlineData("HigherRace")]
    [InlineData("Female", "tap 5 5", "tap 7 7")]
    [InlineData("Jelly", "tap 5 5", "tap 7 7")]
    [InlineData("Frog", "swipe 5 3 right 2")]
    [InlineData("Doggo")]
    public void CharacterSkillActsWhenTheBarIsFull(string kind, params string[] input)
    {
        Run("press PlayButton", "frames 60");
        var character = Settings.gameCharacter = Resources.Load<GameCharacter>("Data/Characters/GameCharacter_" + kind);
        SkipLevelTutorial();
        Run("level level_1", "swipe 4 9 down");
        ((VM_LevelTarget)VM_LevelHUD.Instance.levelTargetVMs.Value[0]).amount.Value = 40;
        Assert.Equal(19, VM_LevelHUD.Instance.moves.Value);
        string board = Board();
        character.Boost();
        Assert.True(VM_Character.Instance.bAvailable.Value);
        Run("press CharacterSkill");
        // The skills that ask for cells mask the HUD while the player picks them.
        Assert.Equal(input.Length > 0, Mask.activeSelf);
        Run(input);
        Run("frames 200");
        Assert.NotEqual(board, Board());
        // Each pooled effect went back to its pool once: as many draws give as many objects.
        var drawn = Enumerable.Range(0, 8).Select(i => GameObjectFactory.Instantiate(Resources.Load<GameObject>("FX/FX_Removal"))).ToList();
        Assert.Equal(8, drawn.Distinct().Count());
        Assert.True(character.curScore.Value < character.FullBarScore);
        Assert.False(character.bSelected.Value || Mask.activeSelf);
        Assert.True(VM_LevelHUD.Instance.bInputEnabled.Value);
        Assert.Equal(kind == "Doggo" ? 20 : 19, VM_LevelHUD.Instance.moves.Value);
    }

    // The skill of that kind pressed in the level with the bar full, the first goal out of reach, the
    // character (where drops start) at the board's bottom left cell and the random draws seeded.
    static GameCharacter StartSkill(string kind, string level, int seed, params string[] input)
    {
        Run("press PlayButton", "frames 60");
        var character = Settings.gameCharacter = Resources.Load<GameCharacter>("Data/Characters/GameCharacter_" + kind);
        SkipLevelTutorial();
        Run("level " + level);
        ((VM_LevelTarget)VM_LevelHUD.Instance.levelTargetVMs.Value[0]).amount.Value = 100;
        character.Boost();
        GameObject.Find("Character").transform.position = Field.ParentTransform.TransformPoint(Field.GetActiveCell(1, 1).LocalWorldPosition);
        Random.InitState(seed);
        Host.Press("CharacterSkill");
        Run(input);
        return character;
    }

    // Frames run until the skill is deactivated (scoring again).
    static void UntilDeactivated(GameCharacter character)
    {
        for (int i = 0; i < 1200 && !character.IsScoring; i++) Host.Frames(1);
        Assert.True(character.IsScoring);
    }

    // A far early drop is waited for as well as a near last one; longer flights (and for the
    // HigherRace, a stagger longer than the HUD flight's random start delay) let the distance tell.
    [Fact]
    public void DropSkillsEndOnlyOnceTheFarthestDropHasLanded()
    {
        Resources.Load<GameCharacter_Male>("Data/Characters/GameCharacter_Male").dropTime = 10;
        UntilDeactivated(StartSkill("Male", "level_1", 2));
        Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("ClusterBomb"));
        Restart();
        var higherRace = Resources.Load<GameCharacter_HigherRace>("Data/Characters/GameCharacter_HigherRace");
        higherRace.dropTime = 3;
        higherRace.dropDelay = 0.2f;
        StartSkill("HigherRace", "level_1", 2);
        int bonuses = Count("LineH") + Count("Bomb");
        UntilDeactivated(higherRace);
        Assert.Equal(bonuses + higherRace.skill.amount[0], Count("LineH") + Count("Bomb"));
    }

    // With fewer plain tokens (level_2 holds bonuses) or damageable cells than drops, the skills
    // use what is left and end.
    [Fact]
    public void DropSkillsEndWithFewerCellsThanDrops()
    {
        Resources.Load<GameCharacter_HigherRace>("Data/Characters/GameCharacter_HigherRace").skill.amount[0] = 100;
        UntilDeactivated(StartSkill("HigherRace", "level_2", 1));
        Assert.Equal(0, Count("Token"));
        Restart();
        Resources.Load<GameCharacter_Male>("Data/Characters/GameCharacter_Male").bombsPerSkillLevel[0] = 100;
        UntilDeactivated(StartSkill("Male", "level_1", 1));
    }

    // A swap over more than one cell reaches the board once the pieces have moved.
    [Fact]
    public void FemaleSwapsOnTheBoardWhenThePiecesArrive()
    {
        var female = (GameCharacter_Female)StartSkill("Female", "level_1", 1, "tap 5 5");
        float tapped = Time.time, swapped = -1;
        Field.onTurnStarted.AddListener(() => { if (swapped < 0) swapped = Time.time; });
        Run("tap 7 7");
        Assert.True(swapped - tapped >= female.swapTimePerCell * System.MathF.Sqrt(8), (swapped - tapped).ToString());
    }

    [Fact]
    public void RotateButtonsTurnTheBoardWithoutCostingAMove()
    {
        SkipLevelTutorial();
        Run("level level_1");
        string bottomRow = Row(1), board = Board();
        Run("press RotateRight");
        // Clockwise: the bottom row becomes the left column, read from the top.
        Assert.Equal(bottomRow, string.Concat(Enumerable.Range(1, 9).Select(r => Host.Cell(Field.GetActiveCell(10 - r, 1)))));
        Run("press RotateLeft");
        Assert.Equal(board, Board());
        Assert.Equal(20, VM_LevelHUD.Instance.moves.Value);
    }

    static string Row(int r) { return string.Concat(Enumerable.Range(1, 9).Select(c => Host.Cell(Field.GetActiveCell(r, c)))); }

    // The level cheats' buttons in the HUD of a level opened from the map; with no moves left no
    // bonus stage adds to the score the cheat sets.
    [Theory]
    [InlineData("onWin3", 4)]
    [InlineData("onWinAndQuit", 4)]
    [InlineData("onLose", 1)]
    [InlineData("onShuffle", 1)]
    [InlineData("onRestart", 1)]
    public void LevelCheats(string cheat, int rating)
    {
        Run("press PlayButton", "frames 60");
        SkipLevelTutorial();
        Run("press Level1", "press PlayLevel", "frames 300");
        var hud = VM_LevelHUD.Instance;
        string board = Board();
        int coins = Settings.coins.Value;
        hud.moves.Value = cheat.StartsWith("onWin") ? 0 : 5;
        Run("press Cheat_" + cheat, "frames 300");
        Assert.Equal(rating, Resources.Load<VM_Level>("Data/ViewModel/Levels/VM_Level1").rating.Value);
        Assert.Equal(cheat == "onWinAndQuit" ? Example.Scenes.Map : Example.Scenes.Level, UnityEngine.SceneManagement.SceneManager.GetActiveScene().path);
        if (cheat == "onWinAndQuit") Assert.Equal(coins + 75, Settings.coins.Value);
        if (cheat == "onLose") Assert.True(hud.menuStateAnimator.GetCurrentAnimatorStateInfo(0).IsName("OutOfTurnsDialogue"));
        if (cheat == "onShuffle") Assert.NotEqual(board, Board());
        if (cheat == "onRestart") Assert.Equal(20, VM_LevelHUD.Instance.moves.Value);
    }
}
