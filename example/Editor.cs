using System;
using System.Globalization;
using System.Linq;
using System.Text;
using LandeLor.ReactiveUI;
using Match3Framework;
using Match3Framework.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    // The level editor scene: camera, canvas with the tagged field container, the editor's field
    // controller, and the views that bind VM_LevelEditor (buttons, inputs, tool toggles, palettes,
    // file list and dialogs). Objects are built inactive and switched on once their fields are set,
    // as a scene file would have them.
    public static partial class Scenes
    {
        public const string EditorViewModel = "Data/ViewModel/Editor/VM_LevelEditor";

        static partial void RegisterEditor()
        {
            SceneManager.Register(Config.Instance.match3Data.editorScene.scenePath, s => EditorScene<global::FieldEditorController>());
        }

        // T is the editor's field controller: the game's FieldEditorController, or the framework's older one.
        public static void EditorScene<T>() where T : FieldController
        {
            Camera();
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>();
            var container = Child(canvas, "FieldContainer");
            container.tag = FieldContainerTag;
            var rect = (RectTransform)container.transform;
            rect.sizeDelta = new Vector2(Screen.width, Screen.width);
            rect.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);

            var vm = Resources.Load<VM_LevelEditor>(EditorViewModel);
            var go = new GameObject("FieldEditorController");
            go.SetActive(false);
            var controller = go.AddComponent<T>();
            controller.guiFieldContainerTag = FieldContainerTag;
            typeof(T).GetField("guiVM").SetValue(controller, vm);
            go.SetActive(true);

            var ui = Child(canvas, "LevelEditor");
            ui.SetActive(false);
            ui.AddComponent<ContextProvider>().context = vm;
            foreach (var b in new[] { "Save:saveButtonEvent", "Browse:browseButtonEvent", "Clear:clearButtonEvent",
                "PrevFile:prevFileButtonEvent", "NextFile:nextFileButtonEvent", "Play:playButtonEvent",
                "EstimateScore:estimateScoreButtonEvent", "FillEmptyCells:fillEmptyCellsButtonEvent" })
                EditorButton(ui, b);
            foreach (var tool in new[] { "Config", "Draw" })
                Child(ui, tool).AddComponent<ReactiveToggle>().onValueChanged = "toolsToggleAction";
            Child(ui, "Filename").AddComponent<ReactiveInputFieldString>().stringValue = "filename";
            // Per target N: TargetNAmount, and the dropdowns TargetNElement (none, then the collectable
            // prefabs) and TargetNColor (the colours, then random).
            foreach (var f in new[] { "MaxMoves:maxMoves", "Star1Score:star1Score", "Star2Score:star2Score", "Star3Score:star3Score",
                "ScoreToGet:scoreToGet", "SpecialsFirstSpawnDelay:specialsFirstSpawnDelay", "SpecialsSpawnDelay:specialsSpawnDelay" }
                .Concat(Enumerable.Range(1, 4).Select(i => "Target" + i + "Amount:target" + i + "_amount")))
                Child(ui, f.Split(':')[0]).AddComponent<ReactiveInputFieldInt>().intValue = f.Split(':')[1];
            foreach (var d in new[] { "MissionType:missionType:missionTypes" }.Concat(Enumerable.Range(1, 4).SelectMany(i => new[] {
                "Target" + i + "Element:target" + i + "_elementType_selection:collectableElementPrefabs",
                "Target" + i + "Color:target" + i + "_colorType_selection:colorTypes" })))
            {
                var dropdown = Child(ui, d.Split(':')[0]).AddComponent<ReactiveDropdown>();
                dropdown.selectionVariable = d.Split(':')[1];
                dropdown.dataArray = d.Split(':')[2];
            }

            // Palettes: one toggle per prefab (named after it), per colour, per active colour; one
            // button per level file (named after it).
            Palette(ui, "Prefabs", "elementPrefabSelectionVMs", e => { Toggle(e); e.AddComponent<ReactiveObjectName>().objectName = "elementName"; });
            Palette(ui, "Colors", "colorTypeSelectionVMs", e => Toggle(e));
            Palette(ui, "ActiveColors", "colorTypeSelectionVMs_ActiveColors", e => { Toggle(e); e.AddComponent<ReactiveGameObject>().go = "gameObject"; });
            Palette(ui, "Files", "fileSelectionVMs", e => { EditorButton(e, ":onClick"); e.AddComponent<ReactiveObjectName>().objectName = "filename"; });

            var dialogs = Child(ui, "Dialogs");
            var overwrite = Child(dialogs, "OverwriteDialog");
            foreach (var b in new[] { "OverwriteYes:overwriteFileYes", "OverwriteNo:overwriteFileNo",
                "OverwriteExchangeYes:overwriteExchangeFileYes", "OverwriteExchangeNo:overwriteExchangeFileNo" })
                EditorButton(overwrite, b);
            var setActive = dialogs.AddComponent<ReactiveSetActive>();
            setActive.booleanValue = "bOverwriteFileDialog";
            setActive.objects = new[] { overwrite };
            var exchange = Child(dialogs, "ExchangeDialog");
            exchange.AddComponent<ReactiveGameObject>().go = "exchangeFilesDialog";
            EditorButton(exchange, "ExchangeYes:exchangeFilesYes");
            EditorButton(exchange, "ExchangeNo:exchangeFilesNo");
            ui.SetActive(true);
        }

        // "Name:buttonEvent" makes a child button; with no name the button goes on parent itself.
        static void EditorButton(GameObject parent, string nameAndEvent)
        {
            var a = nameAndEvent.Split(':');
            var go = a[0].Length == 0 ? parent : Child(parent, a[0]);
            go.AddComponent<ReactiveButtonEvent>().onClick = a[1];
        }

        static void Toggle(GameObject go)
        {
            go.AddComponent<ReactiveToggleEvent>().onValueChanged = "onValueChange";
        }

        // A ReactiveArray over the view model array, with its template element as the first child.
        static void Palette(GameObject parent, string name, string dataArray, Action<GameObject> element)
        {
            var list = Child(parent, name);
            list.AddComponent<ReactiveArray>().dataArray = dataArray;
            var template = Child(list, "Element");
            template.AddComponent<ContextProvider>();
            element(template);
        }
    }

    public static partial class Host
    {
        static partial void EditorCommand(string[] a, ref bool handled)
        {
            handled = true;
            switch (a[0])
            {
                case "edge": Edge(int.Parse(a[1]), int.Parse(a[2]), a[3], a.Length > 4 && a[4] == "right"); break;
                case "pick": Pick(a[1], int.Parse(a[2])); break;
                case "type": Type(a[1], string.Join(" ", a.Skip(2))); break;
                default: handled = false; break;
            }
        }

        // The mouse near the edge of cell ROW COL toward DIR (up/down/left/right), clicked left or right.
        public static void Edge(int row, int column, string dir, bool right = false)
        {
            int dr = dir == "up" ? 1 : dir == "down" ? -1 : 0, dc = dir == "right" ? 1 : dir == "left" ? -1 : 0;
            if (dr == 0 && dc == 0) { Out.WriteLine("no direction " + dir); return; }
            Click(Vector3.Lerp(ScreenPos(row, column), ScreenPos(row + dr, column + dc), 0.45f), right ? KeyCode.Mouse1 : KeyCode.Mouse0);
        }

        // Clicks the N-th (from 1) shown entry of a palette or list, or chooses a dropdown's N-th option.
        public static void Pick(string list, int n)
        {
            var go = GameObject.Find(list);
            var dropdown = go == null ? null : go.GetComponent<Dropdown>();
            if (dropdown != null && (n < 1 || n > dropdown.options.Count)) { Out.WriteLine("no option " + n + " in " + list); return; }
            if (dropdown != null) { dropdown.value = n - 1; return; }
            var entries = go == null ? new GameObject[0] : Enumerable.Range(0, go.transform.childCount)
                .Select(i => go.transform.GetChild(i).gameObject).Where(g => g.activeInHierarchy).ToArray();
            if (n < 1 || n > entries.Length) { Out.WriteLine("no entry " + n + " in " + list); return; }
            foreach (var h in entries[n - 1].GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData());
        }

        // Types text into the input field of that name.
        public static void Type(string name, string text)
        {
            var go = GameObject.Find(name);
            var field = go == null ? null : go.GetComponent<InputField>();
            if (field == null) { Out.WriteLine("no input field " + name); return; }
            field.text = text;
        }

        // Each border piece at its edge (row 4.5 is the edge between rows 4 and 5), with its partner.
        static partial void ShowBorders()
        {
            var field = Field;
            if (field == null) return;
            var line = new StringBuilder("borders:");
            field.ForEveryBorderInnerCell(cell =>
            {
                if (cell.pBorderElement == null) return;
                line.Append(' ').Append(cell.pBorderElement.Transform.name.Replace("(Clone)", "")).Append(' ').Append(Edge(cell));
                if (cell.pConnectedBorderCell != null) line.Append("->").Append(Edge((BorderCell)cell.pConnectedBorderCell));
            });
            Out.WriteLine(line.ToString());
        }

        static string Edge(BorderCell cell)
        {
            return ((cell.Row - 1) / 2f).ToString(CultureInfo.InvariantCulture) + "," + ((cell.Column - 1) / 2f).ToString(CultureInfo.InvariantCulture);
        }
    }
}
