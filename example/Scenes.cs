using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    // The scenes, as code that creates their objects (Unity would load them from scene files).
    public static partial class Scenes
    {
        public const string First = "Assets/Scenes/Boot.unity";

        public static void Register()
        {
            SceneManager.Register(First, s => Camera());
            RegisterBoard();
        }

        // The level scene (example/Board.cs), there once the board builds.
        static partial void RegisterBoard();

        static Camera Camera()
        {
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.transform.position = new Vector3(0f, 0f, -10f);
            return go.AddComponent<Camera>();
        }
    }
}
