/*
 * Provides a per-frame hook that lives outside any scene: a component whose LateUpdate invokes one
 * stored Action.
 */
using System;
using UnityEngine;

namespace LandeLor
{
    public class LateUpdateCallbackPublisher : MonoBehaviour
    {
        Action updateCallback;

        public void SetUpdateCallback(Action updateCallback)
        {
            this.updateCallback = updateCallback;
        }

        void LateUpdate()
        {
            updateCallback();
        }

        public static LateUpdateCallbackPublisher CreateInstance(Action callback)
        {
            GameObject instance = new GameObject();
            instance.name = "SceneLoaderHelper";
            instance.AddComponent<LateUpdateCallbackPublisher>().SetUpdateCallback(callback);
            // DontDestroyOnLoad keeps the helper object, and so the callback, alive while a
            // single-mode scene load replaces the current scene.
            DontDestroyOnLoad(instance);
            return instance.GetComponent<LateUpdateCallbackPublisher>();
        }
    }
}
