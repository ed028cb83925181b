using LandeLor.ReactiveUI;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    // The scenes, as code that creates their objects (Unity would load them from scene files).
    public static partial class Scenes
    {
        public const string Title = "Assets/Scenes/Title.unity";
        public const string Map = "Assets/Scenes/Map.unity";
        public const string Shop = "Assets/Scenes/Shop.unity";

        public static void Register()
        {
            SceneManager.Register(Title, s => BuildTitle());
            SceneManager.Register(Map, s => { Camera(); Widgets(Canvas("MainCanvas"), false); Tutorials.AddTo(Map); });
            SceneManager.Register(Shop, s => Canvas("ShopCanvas"));
            RegisterBoard();
            RegisterEditor();
        }

        // The level scene (example/Board.cs), there once the board builds.
        static partial void RegisterBoard();
        // The level editor scene (example/Editor.cs).
        static partial void RegisterEditor();

        static void BuildTitle()
        {
            Camera();
            var canvas = Canvas("MainCanvas");
            Child(canvas, "PlayLabel").AddComponent<LocalizedText>().localizedKey = "TITLE_PLAY";
            var audio = Child(canvas, "AudioSettings");
            audio.AddComponent<ContextProvider>().context = Resources.Load<ViewModel>("ViewModels/VM_AudioManager");
            Child(audio, "SoundButton").AddComponent<ReactiveButtonEvent>().onClick = "toggleAudio";
            Child(audio, "MusicButton").AddComponent<ReactiveButtonEvent>().onClick = "toggleMusic";
            Widgets(canvas, false);
        }

        static Camera Camera()
        {
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.transform.position = new Vector3(0f, 0f, -10f);
            return go.AddComponent<Camera>();
        }

        static GameObject Canvas(string name)
        {
            var go = new GameObject(name, typeof(RectTransform)) { tag = name == "MainCanvas" ? "MainCanvas" : "Untagged" };
            go.AddComponent<Canvas>();
            return go;
        }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
