/*
 * Drives the level editor scene through the host's text commands and checks the edited board, the
 * view model's fields and the saved JSON files. Each test enters the editor with Escape from a
 * played level, then paints, saves, loads, swaps, plays or sets goals. The board is compared
 * through cell strings from Host.Cell and through the field's serialized JSON, so two boards count
 * as equal when they serialize alike. Two tests register the editor scene to build with the
 * framework's own FieldEditorController before opening it.
 */
using System.IO;
using System.Linq;
using Example;
using LandeLor;
using Match3Framework;
using Match3Framework.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The level editor in the example's editor scene, opened with Escape from a level as a dev build does.
public class EditorTests : GameTest
{
    /// <summary>
    /// The editor's view model is loaded as a resource, so each access returns the object the
    /// editor binds to.
    /// </summary>
    static VM_LevelEditor VM { get { return Resources.Load<VM_LevelEditor>(Scenes.EditorViewModel); } }
    static M3Field Field { get { return FieldController.Instance.GetField(); } }
    static string EditorScene { get { return Config.Instance.match3Data.editorScene.scenePath; } }

    /// <summary>
    /// Trimmed, so a cell's padded string compares against short codes such as "C" or "Bj".
    /// </summary>
    static string Cell(int row, int column) { return Host.Cell(Field.GetActiveCell(row, column)).Trim(); }

    // The border cell on the edge between rows (4.5) or columns (3.5), as `show` names it.
    static BorderCell Edge(float row, float column) { return Field.GetBorderCell((int)(row * 2 + 1), (int)(column * 2 + 1)); }

    /// <summary>
    /// Serializing the whole field gives one string that captures the layout for equality checks
    /// before and after save, load or swap.
    /// </summary>
    static string Json() { return JsonUtility.ToJson(Field.Serialize()); }

    static void OpenEditor(string level)
    {
        // Escape from a running level opens the editor, and the assertion after it fails the test
        // if the scene did not switch.
        Run("level " + level, "key Escape");
        Assert.Equal(EditorScene, SceneManager.GetActiveScene().path);
    }

    [Fact]
    public void PaintsElementsColoursAndBordersAndDeletesTopLayer()
    {
        OpenEditor("level_3");
        // Each tool is pressed again after use; "tap r c right" is the right tap that removes a
        // cell's top layer.
        Run("press Draw", "press Crate", "tap 3 3", "press Crate", "press Wall", "edge 4 3 up", "press Wall",
            "press ConnectorUp", "edge 2 2 up", "press ConnectorUp", "press ConnectorDown", "edge 6 7 down", "press ConnectorDown",
            "pick Colors 3", "tap 1 1", "tap 5 5 right", "tap 2 1 right");
        // The expected codes are: a crate at 3,3, colour 3 painted at 1,1, and the right-tapped
        // 5,5 and 2,1 showing "." and "?".
        Assert.Equal(new[] { "C", "Bj", ".", "?" }, new[] { Cell(3, 3), Cell(1, 1), Cell(5, 5), Cell(2, 1) });
        // Edge(4.5f, 3) maps to border cell (4.5*2+1, 3*2+1) = (10, 7); "edge 4 3 up" names this
        // edge above row 4.
        Assert.Equal("Wall(Clone)", Edge(4.5f, 3).pBorderElement.Transform.name);
        // An up connector above row 2 (2.5) and a down connector below row 6 (5.5) link to each
        // other in both directions.
        Assert.Same(Edge(5.5f, 7), Edge(2.5f, 2).pConnectedBorderCell);
        Assert.Same(Edge(2.5f, 2), Edge(5.5f, 7).pConnectedBorderCell);
        // The " *" suffix marks unsaved edits.
        Assert.Equal("level_3 *", VM.filename.Value);
        // Right-tapping one end of a connector pair removes the border element at both ends.
        Run("edge 2 2 up right");
        Assert.Null(Edge(2.5f, 2).pBorderElement);
        Assert.Null(Edge(5.5f, 7).pBorderElement);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void SavesOverAnotherFileAfterAskingAndLoadsItBackFromTheFileList()
    {
        OpenEditor("level_3");
        Run("press Draw", "press Wall", "edge 4 3 up", "type Filename level_4", "press Save");
        // Saving under an existing file's name opens the overwrite dialog instead of writing at
        // once.
        Assert.True(VM.bOverwriteFileDialog.Value);
        var saved = Json();
        Run("press OverwriteYes", "press Clear");
        Assert.False(VM.bOverwriteFileDialog.Value);
        // Clear must change the board, otherwise the reload below would prove nothing.
        Assert.NotEqual(saved, Json());
        Run("press Browse", "press level_4");
        Assert.Equal(saved, Json());
        Assert.Equal("level_4", VM.filename.Value);
        Assert.Equal(20, VM.maxMoves.Value);
        // Saves go to the test's own save folder under Data/Levels.
        Assert.True(File.Exists(Path.Combine(saveFolder, "Data", "Levels", "level_4.json")));
    }

    [Fact]
    public void SwapsTheLevelWithThePreviousNumberedFile()
    {
        OpenEditor("level_2");
        var level2 = Json();
        Run("press Browse", "press level_3");
        var level3 = Json();
        // PrevFile offers the previous numbered file, level_2, as the partner for an exchange.
        Run("press PrevFile");
        Assert.Equal("level_2", VM.filename2.Value);
        Run("press ExchangeYes");
        Assert.Equal("level_2", VM.filename.Value);
        // After the exchange the editor carries level_2's name but still shows level_3's board,
        // and loading level_3 gives level_2's board.
        Assert.Equal(level3, Json());
        Run("press Browse", "press level_3");
        Assert.Equal(level2, Json());
    }

    [Fact]
    public void ClearsFillsEmptyCellsAndEstimatesStarScores()
    {
        OpenEditor("level_3");
        Run("press Clear", "press Draw", "tap 3 3 right", "tap 4 4 right", "tap 4 4 right");
        // A cleared board has no file name.
        Assert.Equal("Untitled *", VM.filename.Value);
        Run("press Save");
        // Saving an untitled level writes nothing, so the Data folder never appears.
        Assert.False(Directory.Exists(Path.Combine(saveFolder, "Data")));
        Assert.Equal(new[] { "?", ".", "." }, new[] { Cell(5, 5), Cell(3, 3), Cell(4, 4) });
        Run("press FillEmptyCells");
        // Filling changes the right-tapped-once 3,3 back to "?" and leaves 4,4, right-tapped
        // twice, as ".".
        Assert.Equal(new[] { "?", "." }, new[] { Cell(3, 3), Cell(4, 4) });
        Run("type Target1Amount 10", "press EstimateScore");
        // With ten of the first target, the three star estimates come out as 90, 157 and 202.
        Assert.Equal(new[] { 90, 157, 202 }, new[] { VM.star1Score.Value, VM.star2Score.Value, VM.star3Score.Value });
    }

    [Fact]
    public void PlaysTheEditedLevelAndQuitsBackToTheEditor()
    {
        OpenEditor("level_1");
        // A zero target amount keeps Play from leaving the editor, as the next assertion shows.
        Run("press Draw", "press Wall", "edge 4 3 up", "type Target1Amount 0", "press Play");
        Assert.Equal(EditorScene, SceneManager.GetActiveScene().path);
        Run("type MaxMoves 5", "type Target1Amount 3", "press Play");
        Assert.Equal(Config.Instance.match3Data.levelScene.scenePath, SceneManager.GetActiveScene().path);
        // The level is played in editor mode, which is what lets Exit return to the editor below.
        Assert.True(MyGameSettings.Instance.bEditorMode);
        Assert.NotNull(Edge(4.5f, 3).pBorderElement);
        // No cell in column 1 shows "?" in the played level.
        Assert.DoesNotContain("?", Enumerable.Range(1, 9).Select(r => Cell(r, 1)));
        Run("press Exit", "frames 10");
        Assert.Equal(EditorScene, SceneManager.GetActiveScene().path);
        // The move limit typed before Play survives the round trip, as does the painted wall.
        Assert.Equal(5, VM.maxMoves.Value);
        Assert.NotNull(Edge(4.5f, 3).pBorderElement);
        Assert.Empty(Debug.errors);
    }

    static string[] Goals(System.Collections.Generic.IEnumerable<GameTokenKeyValue> goals)
    {
        // Drops goals whose amount is zero or less and formats the rest as "prefab colour amount",
        // for example "Token Red 10".
        return goals.Where(g => g.amount > 0).Select(g => g.prefab + " " + g.color + " " + g.amount).ToArray();
    }

    /// <summary>
    /// Each target view model in the HUD is cast to VM_LevelTarget to reach its goal data.
    /// </summary>
    static string[] HudGoals() { return Goals(VM_LevelHUD.Instance.levelTargetVMs.Value.Select(t => ((VM_LevelTarget)t).data)); }

    [Fact]
    public void OpensTheChapterTwoLevelsThatPlayWithTwoGoals()
    {
        Run("level level_5");
        Assert.Equal(new[] { "Token Red 10", "Token Blue 15" }, HudGoals());
        Run("key Escape");
        // The editor fills the first two of its four target slots from level_5's two goals and
        // leaves the others at zero.
        Assert.Equal(new[] { 10, 15, 0, 0 }, new[] { VM.target1_amount.Value, VM.target2_amount.Value, VM.target3_amount.Value, VM.target4_amount.Value });
        Run("press Browse", "press level_6");
        Assert.Equal("level_6", VM.filename.Value);
        Assert.Equal(new[] { 20, 15 }, new[] { VM.target1_amount.Value, VM.target2_amount.Value });
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ChoosesTargetsAfterClearThenPlaysAndSavesThem()
    {
        OpenEditor("level_3");
        // Element, colour and target pickers take indices; the saved file shows index 3 and 2 give
        // Blue and Green tokens.
        Run("press Clear", "pick Target1Element 2", "pick Target1Color 3", "type Target1Amount 7", "pick Target2Element 2",
            "pick Target2Color 2", "type Target2Amount 4", "type Star1Score 50", "type MaxMoves 5", "type Filename mine", "press Save");
        var saved = JsonUtility.FromJson<LevelData>(File.ReadAllText(Path.Combine(saveFolder, "Data", "Levels", "mine.json")));
        Assert.Equal(new[] { "Token Blue 7", "Token Green 4" }, Goals(saved.objectsToGather));
        Assert.Equal(50, saved.score1);
        Run("press Play");
        Assert.Equal(new[] { "Token Blue 7", "Token Green 4" }, HudGoals());
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void FrameworkEditorPaintsAndDeletes()
    {
        // The editor scene is rebuilt with the framework's FieldEditorController rather than the
        // example's editor.
        SceneManager.Register(EditorScene, s => Scenes.EditorScene<Match3Framework.FieldEditorController>());
        OpenEditor("level_1");
        Run("press Clear", "press Draw", "press Crate", "tap 3 3", "tap 4 4 right");
        Assert.Equal(new[] { "C", "." }, new[] { Cell(3, 3), Cell(4, 4) });
        Run("tap 3 3 right");
        Assert.Equal(".", Cell(3, 3));
    }

    // The framework's editor with a system on it, opened with no level file: the system takes the
    // default board.
    class FrameworkEditorWithSystem : Match3Framework.FieldEditorController
    {
        /// <summary>
        /// The system is added before base.Awake so it is already on the object when the base
        /// editor wakes.
        /// </summary>
        protected override void Awake() { gameObject.AddComponent<Match3Framework.Systems.MovableSystem>(); base.Awake(); }
    }

    [Fact]
    public void FrameworkEditorWithoutLevelGivesItsSystemsTheDefaultBoard()
    {
        SceneManager.Register(EditorScene, s => Scenes.EditorScene<FrameworkEditorWithSystem>());
        Run("level level_1");
        // An empty file name leaves the editor without a level file to load.
        Config.Instance.match3Data.levelDataManager.filename = string.Empty;
        Run("key Escape");
        Assert.Equal(EditorScene, SceneManager.GetActiveScene().path);
        // The default board shows "?" at 5,5, and no errors were logged while the system took it.
        Assert.Equal("?", Cell(5, 5));
        Assert.Empty(Debug.errors);
    }
}
