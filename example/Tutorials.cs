using System.Linq;
using LandeLor;
using LandeLor.ReactiveUI;
using NodeBasedTutorial;
using NodeEditorFramework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    // The tutorial objects of a scene, as a scene file would hold them: the scene's tutorial
    // canvases (Assets/Resources/Tutorials: MapTutorial and the map's unlock and reward canvases; LevelTutorial and LevelBonusTutorial) in NodeCanvasSceneSaves, the helper object whose
    // methods its nodes call (MapEventsHelperObject on the map, TutorialsHelperObject in a level), the
    // helper cursor, the mask and the dialogue view bound to VM_Dialogue.
    public static class Tutorials
    {
        public const int MaskSortingLayer = 1;

        public static void AddTo(string scene)
        {
            // The manager hears the scene's load events and starts its canvases.
            var manager = Manager<TutorialsManager>.Instance;
            bool map = scene == Scenes.Map;
            var canvases = SceneManager.GetSceneByPath(scene).GetRootGameObjects().Where(go => go.GetComponent<Canvas>() != null);
            var ui = canvases.FirstOrDefault(go => go.CompareTag("MainCanvas")) ?? canvases.First();
            var dialogueVM = Resources.Load<VM_Dialogue>("ViewModels/VM_Dialogue");

            var dialogue = Child(ui, "Dialogue");
            dialogue.AddComponent<ContextProvider>().context = dialogueVM;
            // The box stays hidden until a line is shown; its parent publishes it to the view model.
            var box = Child(dialogue, "DialogueBox");
            var boxGO = dialogue.AddComponent<ReactiveGameObject>();
            boxGO.obj = box; boxGO.go = "dialogueGO";
            Child(box, "Message").AddComponent<Text>().gameObject.AddComponent<ReactiveText>().text = "message";
            box.SetActive(false);

            var cursor = Child(ui, "HelperCursor");
            var controller = new RuntimeAnimatorController();
            controller.parameters = new[] { Trigger("OnPointerRight"), Trigger("OnPointerLeft"), Trigger("OnStop") };
            cursor.AddComponent<Animator>().runtimeAnimatorController = controller;
            // The mask covers the screen on the tutorial's sorting layer, which the board's input
            // system lists as blocking: while it shows, only the cells a tutorial selects take input.
            var mask = Child(ui, "TutorialMask");
            var maskRect = (RectTransform)mask.transform;
            maskRect.sizeDelta = new Vector2(Screen.width, Screen.height);
            maskRect.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            var maskCanvas = mask.AddComponent<Canvas>();
            maskCanvas.overrideSorting = true;
            maskCanvas.sortingLayerID = MaskSortingLayer;
            mask.AddComponent<Image>();

            var helperGO = new GameObject(map ? "MapEventsHelperObject" : "TutorialsHelperObject");
            helperGO.SetActive(false);
            Component helper;
            if (map)
            {
                var h = helperGO.AddComponent<MapEventsHelperObject>();
                h.helperCursor = cursor.AddComponent<HelperCursor>(); h.mask = mask; h.dialogueVM = dialogueVM;
                helper = h;
            }
            else
            {
                var h = helperGO.AddComponent<TutorialsHelperObject>();
                h.helperCursor = cursor.AddComponent<HelperCursor>(); h.mask = mask; h.dialogueVM = dialogueVM;
                helper = h;
            }
            helperGO.SetActive(true);

            foreach (var name in map ? new[] { "MapTutorial", "MapBoosterTutorial", "MapBonusUnlock", "MapCharacterUnlock",
                "MapStarsUnlock", "MapFrogUnlock", "MapClusterBombUnlock", "MapJellyUnlock", "MapCharacterBoostUnlock", "MapRobotUnlock",
                "MapHigherRaceUnlock", "MapDoggoUnlock", "MapChapterReward", "MapDailyReward", "MapRateUs" } : new[] { "LevelTutorial", "LevelBonusTutorial" })
            {
                var tutorial = Resources.Load<TutorialNodeCanvas>("Tutorials/" + name);
                tutorial.helperObject = helper;
                tutorial.dialogueVM = dialogueVM;
                new GameObject(name).AddComponent<NodeCanvasSceneSave>().savedNodeCanvas = tutorial;
            }

            // The map's tutorial starts a second after the map is shown (the timeout runs on game
            // time, which stands still while the scene loads).
            if (map)
            {
                var start = new GameObject("TutorialStart");
                start.SetActive(false);
                var dispatcher = start.AddComponent<UIEventDispatcher>();
                dispatcher.timeout = 1f;
                dispatcher.events = new[] { new UI.ButtonEvent { eventName = "OnMapTutorial", args = new UI.EventArgument[0] } };
                start.SetActive(true);
            }
        }

        static AnimatorControllerParameter Trigger(string name) { return new AnimatorControllerParameter { name = name }; }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }

    public static partial class Host
    {
        // `show`: the dialogue, the helper cursor, the mask, the highlighted cells and UI objects, the cells
        // that input is limited to and the move hint lock.
        static partial void ShowTutorial()
        {
            var helper = UnityEngine.Object.FindObjectOfType<TutorialsHelperObject>();
            var map = UnityEngine.Object.FindObjectOfType<MapEventsHelperObject>();
            var cursor = helper != null ? helper.helperCursor : map != null ? map.helperCursor : null;
            if (cursor == null) return;
            var mask = helper != null ? helper.mask : map.mask;
            var dialogue = Resources.Load<VM_Dialogue>("ViewModels/VM_Dialogue");
            Out.WriteLine("tutorial: dialogue " + (dialogue.dialogueGO.Value.activeSelf ? "shown" : "hidden")
                + ", cursor " + (cursor.gameObject.activeSelf ? "at " + cursor.transform.position : "hidden")
                + ", mask " + (mask.activeSelf ? "shown" : "hidden")
                + ", highlighted UI [" + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Canvas>().Where(c => c.sortingOrder == 99).Select(c => c.name)) + "]");
            if (helper == null) return;
            Out.WriteLine("tutorial: highlighted cells [" + string.Join(", ", helper.highlightedCells.Select(c => c.Row + "," + c.Column))
                + "], input limited to [" + string.Join(", ", Match3Framework.Systems.InteractibleSystem.Instance.cellsToIgnoreRaycast.Select(c => c.Row + "," + c.Column))
                + "], move hint " + (Match3Framework.Systems.MatchableSystem.Instance.bLockMoveHint ? "locked" : "free"));
        }
    }
}
