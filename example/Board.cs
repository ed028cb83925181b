/*
 * Builds the level scene in code and gives the host its board commands: loading a level, swiping
 * and tapping cells, reporting whether the board is still working, and printing the grid. Swipe
 * and tap turn a row and column into a screen point through ScreenPos, set the simulated mouse,
 * and step frames with PlayerLoop.Frame. Every board command reads the field through Field, which
 * follows the current FieldController. Host.Run tries BoardCommand before the editor and widget
 * commands.
 */
using System;
using System.Linq;
using System.Text;
using LandeLor;
using Match3Framework;
using Match3Framework.Core;
using Match3Framework.Systems;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    // The level scene: camera, canvas with the tagged field container, event system, and the field
    // controller with every board system on its GameObject.
    public static partial class Scenes
    {
        public const string Level = "Assets/Scenes/Level.unity";
        public const string FieldContainerTag = "FieldContainer";

        static partial void RegisterBoard()
        {
            // The registered callback ignores its scene argument and rebuilds every object each
            // time the Level path loads.
            SceneManager.Register(Level, s => LevelScene());
        }

        static void LevelScene()
        {
            Camera();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            Widgets(canvas, true);
            // The tag and guiFieldContainerTag below must hold the same string, because the
            // controller is given only the tag to look the container up by.
            var container = new GameObject("FieldContainer", typeof(RectTransform)) { tag = FieldContainerTag };
            container.transform.SetParent(canvas.transform, false);
            var rect = (RectTransform)container.transform;
            // The container is a square as wide as the screen on both axes, and the next line
            // centres it on the screen.
            rect.sizeDelta = new Vector2(Screen.width, Screen.width);
            rect.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            new GameObject("EventSystem").AddComponent<EventSystem>();

            var go = new GameObject("FieldLevelController");
            var controller = go.AddComponent<Match3Framework.FieldLevelController>();
            controller.guiFieldContainerTag = FieldContainerTag;
            // BoardBusy treats any state other than "Idle" as busy, so this start state is what
            // lets Settle stop once the board is built.
            controller.FSMInitState = "Idle";
            var interactible = go.AddComponent<InteractibleSystem>();
            interactible.selectionBracketsPrefab = Resources.Load<GameObject>("Prefabs/UI/SelectionBrackets");
            interactible.blockingSortingLayers = new[] { Tutorials.MaskSortingLayer };
            go.AddComponent<ProcessSystem>();
            go.AddComponent<MovableSystem>();
            var matchable = go.AddComponent<MatchableSystem>();
            matchable.shuffleMessagePrefab = Resources.Load<GameObject>("Prefabs/UI/ShuffleMessage");
            // With minValue and maxValue both 3, the hint delay has no spread.
            matchable.hintTimer = new RangedFloat { minValue = 3f, maxValue = 3f };
            matchable.shuffleTime = 0.5f;
            go.AddComponent<RemovableSystem>();
            go.AddComponent<ActivatableSystem>();
            // Unlike the hint timer, the idle delay spans a range from 2 to 4 seconds.
            go.AddComponent<AnimatableSystem>().idleDelay = new RangedFloat { minValue = 2f, maxValue = 4f };
            go.AddComponent<AwardableSystem>();
            go.AddComponent<SpreadableSystem>();
            go.AddComponent<RotationSystem>();
            go.AddComponent<HighlightableSystem>().highlightElementPrefab = Resources.Load<GameObject>("Prefabs/Elements/Paint");
            LevelHUD(canvas, controller);
            Tutorials.AddTo(Level);
        }
    }

    public static partial class Host
    {
        /// <summary>
        /// This is null when no FieldController exists, and both ShowBoard and BoardBusy check for
        /// that before using it.
        /// </summary>
        static M3Field Field { get { return FieldController.Instance != null ? FieldController.Instance.GetField() : null; } }

        static partial void BoardCommand(string[] a, ref bool handled)
        {
            // The flag is set first and cleared only by the default branch, so an unmatched word
            // falls through to EditorCommand and then WidgetCommand.
            handled = true;
            switch (a[0])
            {
                case "level": Level(a[1]); break;
                // The form is "swipe ROW COL DIR [N]", with N cells of travel defaulting to 1; for
                // example, "swipe 3 4 up" drags from (3,4) to (4,4).
                case "swipe": Swipe(int.Parse(a[1]), int.Parse(a[2]), a[3], a.Length > 4 ? int.Parse(a[4]) : 1); break;
                // "tap ROW COL right" uses the right button, and any other fourth word or none
                // uses the left.
                case "tap": Tap(int.Parse(a[1]), int.Parse(a[2]), a.Length > 3 && a[3] == "right"); break;
                default: handled = false; break;
            }
        }

        // As the title's Play (the save loads) and then a level button on the map do: the level's data
        // is loaded, then the level scene. A name that no map level names is refused.
        public static void Level(string name)
        {
            if (!SelectLevel(name)) { Out.WriteLine("no level " + name); return; }
            Manager<SceneLoader>.Instance.LoadSceneAsync(Scenes.Level);
        }

        static Vector3 ScreenPos(int row, int column)
        {
            var field = Field;
            var cell = field.GetActiveCell(row, column);
            // The cell's local position goes to world space through the field's parent transform
            // and then to pixels through the main camera, so simulated input lands on that cell.
            return Camera.main.WorldToScreenPoint(field.ParentTransform.TransformPoint(cell.LocalWorldPosition));
        }

        // Finger down on the cell, moved onto its neighbour (or over n cells) over a few frames, and up.
        public static void Swipe(int row, int column, string dir, int n = 1)
        {
            // Up adds a row and right adds a column, which matches ShowBoard printing the highest
            // row first.
            int dr = dir == "up" ? 1 : dir == "down" ? -1 : 0, dc = dir == "right" ? 1 : dir == "left" ? -1 : 0;
            if (dr == 0 && dc == 0) { Out.WriteLine("no direction " + dir); return; }
            Vector3 from = ScreenPos(row, column), to = ScreenPos(row + dr * n, column + dc * n);
            Input.mousePosition = from;
            Input.Set(KeyCode.Mouse0, true);
            // The button is held for two frames at the start cell, so the press is seen before the
            // pointer moves.
            Frames(2);
            // The pointer moves in 4·N equal steps, one frame each; for N=1 it reaches 25%, 50%,
            // 75% and then 100% of the way.
            for (int i = 1; i <= 4 * n; i++) { Input.mousePosition = Vector3.Lerp(from, to, i / (4f * n)); PlayerLoop.Frame(); }
            Input.Set(KeyCode.Mouse0, false);
            // One frame after release lets the button-up be read before Run calls Settle.
            PlayerLoop.Frame();
        }

        public static void Tap(int row, int column, bool right = false)
        {
            // Editor's Edge command uses the same Click.
            Click(ScreenPos(row, column), right ? KeyCode.Mouse1 : KeyCode.Mouse0);
        }

        static void Click(Vector3 position, KeyCode button)
        {
            Input.mousePosition = position;
            Input.Set(button, true);
            Frames(2);
            Input.Set(button, false);
            PlayerLoop.Frame();
        }

        static partial void BoardBusy(ref bool busy)
        {
            var controller = FieldController.Instance;
            // With no controller, no field, or a controller whose type is named
            // FieldEditorController, busy stays as the caller set it.
            if (controller == null || Field == null || controller.GetType().Name == "FieldEditorController") return;
            // The board counts as busy while the controller's state is not "Idle", while any
            // ISystem on its GameObject reports IsBusy, or while MissionBusy returns true.
            busy = controller.State != "Idle" || controller.GetComponents<ISystem>().Any(s => s.IsBusy) || MissionBusy();
        }

        // One cell a column: the token's colour (R G B Y P), a bonus (- | * + @ %), a crate C, a
        // slime S, an empty cell . or a hole #; then i (ice), j (jelly) or p (paint) when present.
        static partial void ShowBoard()
        {
            var field = Field;
            if (field == null) return;
            Out.WriteLine("board (row 9 at the top), score " + Score + ", " + FieldController.Instance.State);
            // The outermost row and column on each side are not printed; rows run from
            // ActiveRows-2 down to 1 and columns from 1 to ActiveColumns-2.
            for (int r = field.ActiveRows - 2; r >= 1; r--)
            {
                var line = new StringBuilder(r + " ");
                // Each cell prints as two characters after a space: the main mark, then the
                // overlay mark or a blank.
                for (int c = 1; c < field.ActiveColumns - 1; c++) line.Append(' ').Append(Cell(field.GetActiveCell(r, c)));
                // TrimEnd drops the blank overlay mark of the last cell.
                Out.WriteLine(line.ToString().TrimEnd());
            }
        }

        /// <summary>
        /// ShowBoard prints this in its header line.
        /// </summary>
        public static int Score;

        public static string Cell(ActiveCell cell)
        {
            char mark = ' ';
            cell.ForEveryElement(e =>
            {
                string t = e.ElementType != null ? e.ElementType.name : "";
                // Every element is checked, so if a cell holds more than one overlay, the last one
                // visited sets the mark.
                if (t == "Ice") mark = 'i'; else if (t == "Jelly") mark = 'j'; else if (t == "Paint") mark = 'p';
            });
            // A cell with no token shows '#' when blocked and '.' otherwise.
            char main = cell.pToken == null ? (cell.IsBlocked ? '#' : '.') : Token(cell.pToken);
            return main.ToString() + mark;
        }

        static char Token(IElement token)
        {
            switch (token.ElementType.name)
            {
                // A plain token shows the first letter of its colour's name, and the "Random"
                // colour shows '?'.
                case "Token": return token.ColorType.name == "Random" ? '?' : token.ColorType.name[0];
                case "LineH": return '-';
                case "LineV": return '|';
                case "Bomb": return '*';
                case "Cross": return '+';
                case "ColorBomb": return '@';
                case "ColorBombInsertion": return '%';
                case "Crate": return 'C';
                case "Slime": return 'S';
                // Unknown element types also print '?', the same as a random-coloured token.
                default: return '?';
            }
        }
    }
}
