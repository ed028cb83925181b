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
            RegisterScreens();
            RegisterBoard();
            RegisterEditor();
        }

        // The level scene (example/Board.cs), there once the board builds.
        static partial void RegisterBoard();
        // The level editor scene (example/Editor.cs).
        static partial void RegisterEditor();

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
