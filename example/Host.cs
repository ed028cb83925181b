/*
 * Stands in for the Unity runtime as a command-driven host. Start prepares the save path, seeds
 * Random, registers the scene builders, loads the first scene and lets it settle. Run splits a
 * command line, handles frames, press, key and show itself, and passes any other word to the
 * board, editor and widget parts in that order. After each command except frames and show, Settle
 * steps frames until Busy clears or the frame cap is reached. Show prints the loaded scenes, each
 * part's state, and the reactive values of every view model on a ContextProvider.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using LandeLor;
using LandeLor.ReactiveUI;

namespace Example
{
    // What Unity does for the game: frames, input, scene building; and the commands of the example.
    public static partial class Host
    {
        /// <summary>
        /// All command output goes through this writer, so it can be replaced to capture the
        /// output.
        /// </summary>
        public static TextWriter Out = Console.Out;

        public static void Start(string persistentDataPath)
        {
            Directory.CreateDirectory(persistentDataPath);
            Application.persistentDataPath = persistentDataPath;
            // A fixed seed gives the same random sequence, and so the same board fills, on every
            // run.
            UnityEngine.Random.InitState(1);
            Scenes.Register();
            // The assets that the player settings preload before the first scene.
            Resources.Load("SaveGameManager");
            Manager<SceneLoader>.Instance.LoadScene(Manager<SceneLoader>.Instance.firstScene.scenePath);
            Settle();
        }

        public static void Run(string line)
        {
            // Empty entries are dropped, so repeated spaces do not shift the arguments; Program
            // passes only non-blank lines.
            var a = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (a[0])
            {
                // These commands return without Settle: frames advances exactly the number asked
                // for, and show only prints.
                case "frames": Frames(int.Parse(a[1])); return;
                case "press": Press(a[1], a.Length > 2 ? int.Parse(a[2]) : 1); break;
                case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true)); break;
                case "show": Show(); return;
                default:
                    bool handled = false;
                    // A partial method with no implementation is removed at compile time, so a
                    // part that is not built leaves handled false and the next part is tried.
                    BoardCommand(a, ref handled);
                    if (!handled) EditorCommand(a, ref handled);
                    if (!handled) WidgetCommand(a, ref handled);
                    if (!handled) { Out.WriteLine("unknown command: " + a[0]); return; }
                    break;
            }
            Settle();
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) PlayerLoop.Frame();
        }

        // Runs frames until nothing is busy, at least ten and at most 600.
        public static void Settle()
        {
            Frames(10);
            // The frame count includes the first ten frames, so a board that never goes idle stops
            // after 600 frames in all.
            for (int i = 10; i < 600 && Busy(); i++) PlayerLoop.Frame();
        }

        static bool Busy()
        {
            // A scene load and its transition run on LateUpdate callbacks.
            bool busy = false;
            BoardBusy(ref busy);
            // Any LateUpdateCallbackPublisher that still exists counts as busy.
            return busy || UnityEngine.Object.FindObjectOfType<LateUpdateCallbackPublisher>() != null;
        }

        // The board's part of the host (example/Board.cs), there once the board builds.
        static partial void BoardCommand(string[] a, ref bool handled);
        static partial void BoardBusy(ref bool busy);
        static partial void ShowBoard();
        // The level editor's part (example/Editor.cs).
        static partial void EditorCommand(string[] a, ref bool handled);
        static partial void ShowBorders();
        // The settings and pause widgets' part (example/Widgets.cs).
        static partial void WidgetCommand(string[] a, ref bool handled);
        static partial void ShowWidgets();
        // The tutorials' part (example/Tutorials.cs).
        static partial void ShowTutorial();

        // Clicks the first active GameObject of that name, or the n-th (for the copies of a list).
        public static void Press(string name, int n = 1)
        {
            // For n=1 GameObject.Find returns an active object; otherwise every Transform of that
            // name is listed, and ElementAtOrDefault gives null when there are fewer than n.
            var go = n == 1 ? GameObject.Find(name) : UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name).Select(t => t.gameObject).ElementAtOrDefault(n - 1);
            var handlers = go == null ? new IPointerClickHandler[0] : go.GetComponents<IPointerClickHandler>();
            if (handlers.Length == 0) { Out.WriteLine("no button " + name); return; }
            // Every click handler on the object receives its own new PointerEventData, each call
            // run through PlayerLoop.Guard.
            foreach (var h in handlers) PlayerLoop.Guard(() => h.OnPointerClick(new PointerEventData()));
        }

        public static void Key(KeyCode key)
        {
            Input.Set(key, true);
            // The key is down for exactly one frame, and its release is read by the frames that
            // Settle runs afterwards.
            PlayerLoop.Frame();
            Input.Set(key, false);
        }

        public static void Show()
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                var s = SceneManager.GetSceneAt(i);
                Out.WriteLine("scene " + s.path + (s == SceneManager.GetActiveScene() ? " (active)" : ""));
            }
            ShowBoard();
            ShowBorders();
            ShowWidgets();
            ShowTutorial();
            foreach (var provider in UnityEngine.Object.FindObjectsOfType<ContextProvider>())
                if (provider.context != null) ShowViewModel(provider.context);
        }

        static void ShowViewModel(ViewModel vm)
        {
            Out.WriteLine(vm.name + ":");
            foreach (var f in vm.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                var value = f.GetValue(vm);
                // Only public instance fields whose value has a Value property are printed; null
                // fields and plain fields are skipped.
                var prop = value?.GetType().GetProperty("Value");
                if (prop == null) continue;
                Out.WriteLine("  " + f.Name + " = " + Format(prop.GetValue(value)));
            }
        }

        static string Format(object v)
        {
            // Unity's overloaded bool test prints a destroyed or missing object as "null" rather
            // than its name.
            if (v is UnityEngine.Object o) return o ? o.name : "null";
            // List items are formatted one by one, so a list of assets prints their names in
            // brackets.
            if (v is IList list && !(v is string)) return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
            return v == null ? "null" : v.ToString();
        }
    }
}
