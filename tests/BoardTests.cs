using System.IO;
using System.Linq;
using Example;
using LandeLor;
using Match3Framework;
using Match3Framework.Core;
using Match3Framework.Processess;
using Match3Framework.Systems;
using UnityEngine;
using Xunit;

// The board in the example's level scene, driven by the host's commands.
public class BoardTests : GameTest
{
    static M3Field Field { get { return FieldController.Instance.GetField(); } }

    static IElement At(string rc) { var p = rc.Split(','); return Field.GetActiveCell(int.Parse(p[0]), int.Parse(p[1])).pToken; }

    // Rows 9 to 1, one character a cell as `show` prints it.
    static string Board()
    {
        return string.Join("\n", Enumerable.Range(1, 9).Reverse().Select(r =>
            string.Concat(Enumerable.Range(1, 9).Select(c => Host.Cell(Field.GetActiveCell(r, c))[0]))));
    }

    static int Count(char c) { return Board().Count(x => x == c); }

    static IElement[] Bonuses(char c) { return Field.GetValidInnerActiveCells().Where(x => Host.Cell(x)[0] == c).Select(x => x.pToken).ToArray(); }

    // Every turn ends: the controller is back in Idle with a full board.
    static void AssertTurnEnded()
    {
        Assert.Equal("Idle", FieldController.Instance.State);
        Assert.DoesNotContain('.', Board());
    }

    [Fact]
    public void LevelLoadsWithoutReadyMatch()
    {
        Run("level level_1");
        var rows = Board().Split('\n');
        for (int i = 0; i < 9; i++)
            for (int j = 0; j + 2 < 9; j++)
            {
                Assert.False(rows[i][j] == rows[i][j + 1] && rows[i][j] == rows[i][j + 2], "row " + (9 - i));
                Assert.False(rows[j][i] == rows[j + 1][i] && rows[j][i] == rows[j + 2][i], "column " + (i + 1));
            }
        AssertTurnEnded();
    }

    [Fact]
    public void SwipeMakingThreeRemovesFallsRefillsAndScores()
    {
        Run("level level_2");
        var matched = new[] { "1,1", "1,2", "2,3" }.Select(At).ToList();
        Run("swipe 2 3 down");
        Assert.True(Host.Score > 0);
        Assert.DoesNotContain(Field.GetValidInnerActiveCells(), c => matched.Contains(c.pToken));
        AssertTurnEnded();
    }

    [Fact]
    public void SwipeWithoutMatchSwapsBack()
    {
        Run("level level_2");
        string before = Board();
        Run("swipe 1 9 left");
        Assert.Equal(before, Board());
        Assert.Equal(0, Host.Score);
        Assert.False(Field.bTurnCounts);
        AssertTurnEnded();
    }

    [Theory]
    [InlineData("5 3 down", '|')] // four in a row
    [InlineData("8 3 down", '@')] // five
    [InlineData("1 7 up", '+')]   // T
    [InlineData("5 6 up", '*')]   // L
    public void ShapesMakeTheirBonus(string swipe, char bonus)
    {
        Run("level level_2");
        var before = Bonuses(bonus);
        Run("swipe " + swipe);
        Assert.Contains(Bonuses(bonus), b => !before.Contains(b));
        AssertTurnEnded();
    }

    [Theory]
    [InlineData("9 1 right", "9,1 9,2 9,4 9,7 9,9")]   // line: its row
    [InlineData("9 3 down", "9,2 9,4 8,2 8,3 8,4")]    // bomb: around it
    [InlineData("9 8 down", "9,7 9,9 8,7 8,9 7,8")]    // cross
    [InlineData("5 9 left", null)]                      // colour bomb: the swiped colour
    [InlineData("3 9 left", null)]                      // colour bomb inserting bonuses
    public void SwipedBonusFiresAndClearsItsCells(string swipe, string cleared)
    {
        Run("level level_2");
        var p = swipe.Split(' ');
        var bonus = At(p[0] + "," + p[1]);
        var cells = cleared == null ? new string[0] : cleared.Split(' ');
        var elements = cells.Select(At).ToList();
        var partner = p[2] == "left" ? At(p[0] + "," + (int.Parse(p[1]) - 1)) : null;
        var sameColour = partner == null ? new IElement[0] : Field.GetValidInnerActiveCells().Select(c => c.pToken).Where(t => t != null && t.ColorType == partner.ColorType).ToArray();
        Run("swipe " + swipe);
        var now = Field.GetValidInnerActiveCells().Select(c => c.pToken).ToList();
        Assert.DoesNotContain(bonus, now);
        Assert.DoesNotContain(now, t => elements.Contains(t) || sameColour.Contains(t));
        AssertTurnEnded();
    }

    [Fact]
    public void TwoBonusesCombine()
    {
        Run("level level_2");
        int crosses = Count('+');
        Run("swipe 9 5 right");
        Assert.Equal(crosses + 1, Count('+'));
        Assert.Equal('+', Board()[4]);
        AssertTurnEnded();
    }

    [Fact]
    public void BlockersGoSpreadersSpreadWallsStopPassableEdgesPass()
    {
        SkipLevelTutorial();
        Run("level level_3");
        int slime = Count('S');
        Run("swipe 2 3 down");
        Assert.Equal(0, Count('C'));
        Assert.DoesNotContain(Field.GetValidInnerActiveCells(), c => Host.Cell(c)[1] == 'i' || Host.Cell(c)[1] == 'j');
        Assert.Equal(slime + 1, Count('S'));
        AssertTurnEnded();

        var aboveWall = At("3,8");
        var abovePassable = At("3,6");
        Run("swipe 2 8 down");
        Assert.Same(aboveWall, At("3,8"));
        Assert.NotSame(abovePassable, At("3,6"));
        AssertTurnEnded();
    }

    [Fact]
    public void HintShowsAfterIdleTime()
    {
        Run("level level_2", "swipe 2 3 down", "frames 240");
        Assert.Contains(Field.GetValidInnerActiveCells(), c => c.pToken != null && c.pToken.Transform.localPosition != c.LocalWorldPosition);
    }

    [Fact]
    public void BoardWithoutMoveShuffles()
    {
        Run("level level_4");
        string pattern = string.Join("\n", Enumerable.Range(1, 9).Reverse().Select(r =>
            string.Concat(Enumerable.Range(1, 9).Select(c => "RGBYP"[(r + 2 * c) % 5]))));
        Assert.NotEqual(pattern, Board());
        AssertTurnEnded();
    }

    // The token prefab's clips (Data/Animations/Token): an idle token, a new one (its colour set) and a
    // removed one each step the token's sprite through their clip's frames; so does an activated bonus.
    [Fact]
    public void TokensPlayTheirClips()
    {
        var seen = new System.Collections.Generic.HashSet<string>();
        PlayerLoop.onUpdate += () => { foreach (var a in Object.FindObjectsOfType<Match3Framework.Components.AnimationSimple>()) seen.Add(a.GetComponent<SpriteRenderer>().sprite.name); };
        Run("level level_1");
        seen.Clear();
        Run("frames 300");
        Assert.Contains("token_idle_2", seen);
        Assert.DoesNotContain("token_outofhealth_1", seen);
        Run("swipe 1 6 up");
        Assert.Contains("token_outofhealth_2", seen);
        Assert.Contains("token_appearance_2", seen);
        Run("level level_2", "swipe 9 3 down");
        Assert.Contains("bonus_activation_3", seen);
    }
    // The cross lists each cell where its row and column bands overlap once, so it is hit once.
    [Fact]
    public void CrossListsEachCellOnce()
    {
        Run("level level_2");
        var cross = Resources.Load<Activation>("Data/Activations/Cross").GetProcess(Field.GetActiveCell(5, 5)).affectedCells;
        Assert.Equal(cross.Distinct().Count(), cross.Count);
    }

    // Row, column and border look-ups at the field's first and last rows and columns stop at its edge.
    [Fact]
    public void SelectorsStopAtTheFieldsEdge()
    {
        Run("level level_2");
        var first = Field.GetActiveCell(0, 0);
        var last = Field.GetActiveCell(Field.ActiveRows - 1, Field.ActiveColumns - 1);
        Assert.Equal(new[] { last }, Field.GetRow(last, 2));
        Assert.Equal(new[] { last }, Field.GetColumn(last, 2));
        Assert.Equal(new[] { first }, Field.GetRow(first, -2));
        Assert.Equal(new[] { first }, Field.GetColumn(first, -2));
        Assert.Null(Field.GetActiveCellInDirectionFromBorderCell(Field.GetBorderCell(Field.BorderRows - 1, 1), CellDirection.Top));
        Assert.Null(Field.GetActiveCellInDirectionFromBorderCell(Field.GetBorderCell(1, Field.BorderColumns - 1), CellDirection.Right));
    }

    // The foreground elements left in a cell stay drawn above its token.
    [Fact]
    public void ForegroundStaysAboveTokenAfterARemoval()
    {
        Run("level level_2");
        var cell = Field.GetActiveCell(5, 5);
        var ice = Resources.Load<GameObject>("Prefabs/Elements/Ice");
        var first = cell.InsertElementFromGameObject(GameObjectFactory.Instantiate(ice, false));
        var second = cell.InsertElementFromGameObject(GameObjectFactory.Instantiate(ice, false));
        cell.RemoveElement(first);
        Assert.True(second.SortOrder > cell.pToken.SortOrder);
    }

    // A cross shape names the start and its four neighbours as its cells.
    [Fact]
    public void CrossShapeListsItsCells()
    {
        Run("level level_2");
        var cross = ScriptableObject.CreateInstance<MatchShape_Cross>();
        System.Func<int, int, System.Collections.Generic.List<ActiveCell>> at = (r, c) => new System.Collections.Generic.List<ActiveCell> { Field.GetActiveCell(r, c) };
        Assert.True(cross.Check(Field.GetActiveCell(5, 5), at(5, 4), at(5, 6), at(6, 5), at(4, 5)));
        Assert.Equal(5, cross.lastCheckShapeCells.Count);
    }

    // Paint spreads along a line's blast outward from a painted cell: level 3 with a line bonus at
    // 7,5, swiped beside the painted 7,7, paints 7,8 and 7,9 beyond it.
    [Fact]
    public void PaintSpreadsAlongALineBlast()
    {
        SkipLevelTutorial();
        var level = JsonUtility.FromJson<LevelData>(Resources.Load<TextAsset>("Data/Levels/level_3").text);
        level.fieldData.activeCells.First(c => c.row == 7 && c.column == 5).activeElementData[1].prefab = "LineH";
        Directory.CreateDirectory(Path.Combine(saveFolder, "Data", "Levels"));
        File.WriteAllText(Path.Combine(saveFolder, "Data", "Levels", "level_3.json"), JsonUtility.ToJson(level));
        Run("level level_3", "swipe 7 5 right");
        Assert.Equal("pp", string.Concat(new[] { 8, 9 }.Select(c => Host.Cell(Field.GetActiveCell(7, c))[1])));
    }

    // A system cleared and given a field again takes components.
    [Fact]
    public void SystemTakesComponentsAfterClearAndInit()
    {
        Run("level level_2");
        var system = FieldController.Instance.GetComponent<ProcessSystem>();
        system.Clear();
        system.Init(Field);
        var process = new MatchShapeProcess();
        system.RegisterActiveComponent(process);
        Assert.True(system.IsBusy);
        system.UnregisterActiveComponent(process);
        Assert.False(system.IsBusy);
    }

    // A slime placed in the scene (no instance suffix on its name) spreads as a spawned one does.
    [Fact]
    public void SlimeWithoutCloneNameSpreads()
    {
        SkipLevelTutorial();
        Run("level level_3");
        Field.GetActiveCell(5, 5).pToken.Transform.name = "Slime";
        int slime = Count('S');
        Run("swipe 2 3 down");
        Assert.Equal(slime + 1, Count('S'));
        Assert.Empty(Debug.errors);
    }

    // A hint whose swap cell holds no token is not animated; another hint is looked for.
    [Fact]
    public void HintOnACellWithoutTokenIsSkipped()
    {
        Run("level level_2");
        MatchableSystem.Instance.LockMoveHint(Field.GetActiveCell(1, 1), Field.GetActiveCell(0, 1));
        Run("frames 240");
        Assert.Empty(Debug.errors);
    }
}
