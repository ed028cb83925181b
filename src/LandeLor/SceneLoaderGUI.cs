/*
 * Base class for loading-screen hooks with empty defaults; OnLoadingFinished passes control on by
 * calling its callback immediately.
 */
using System;
using UnityEngine;
using LandeLor;

namespace LandeLor
{
    public class SceneLoaderGUI : MonoBehaviour
    {
        public virtual void OnUpdateLoading(float status)
        {
        }

        public virtual void OnLoadingFinished(Action callback)
        {
            callback();
        }

        public virtual void OnCleanUp()
        {
        }
    }
}
