/*
 * Queues scene loads and runs them one at a time, taking the head of loadOrder and removing it
 * only once that load has finished. An entry without a transition is loaded with
 * SceneManager.LoadScene and finished in the sceneLoaded handler; an entry with one is loaded
 * asynchronously under the transition, stepped once per LateUpdate by a temporary helper object
 * through the updateMethod field. Both paths end by firing load events, removing the head entry
 * and calling LoadNext, which fires unload events and starts the next entry.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using LandeLor;

namespace LandeLor
{
    [CreateAssetMenu(menuName = "LandeLor/Managers/SceneLoader")]
    public class SceneLoader : Manager<SceneLoader>
    {
        public ScenePicker firstScene;
        public ScenePicker startupSceneFailed;
        public SceneTransition defaultTransition;

        /// <summary>
        /// FIFO of pending loads; index 0 is the load in progress, and loadingData points at it
        /// while it runs.
        /// </summary>
        List<LoadingData> loadOrder;

        SceneTransition transition;

        AsyncOperation resourceUnloadTask;
        AsyncOperation sceneLoadTask;

        /// <summary>
        /// The current step of the asynchronous load; the helper's LateUpdate calls it each frame
        /// and each step sets the one that follows.
        /// </summary>
        Action updateMethod;
        Action loadingFinishedCallback;

        LateUpdateCallbackPublisher helper;
        string _currentScenePath;
        LoadingData loadingData;

        static SceneLoader GetInstance()
        {
            return Resources.FindObjectsOfTypeAll<SceneLoader>().FirstOrDefault() ?? Resources.Load("SceneLoader") as SceneLoader;
        }

        protected override void Init()
        {
            loadOrder = new List<LoadingData>();
            transition = defaultTransition;
        }

        public string CurrentScenePath
        {
            get
            {
                return SceneManager.GetActiveScene().path;
            }
        }

        public void SetTransition(SceneTransition transition)
        {            
            this.transition = transition;
        }

        public SceneTransition GetTransition()
        {
            return transition;
        }

        public void LoadScene(string scenePath, LoadSceneMode mode = LoadSceneMode.Single)
        {

            if(string.IsNullOrEmpty(scenePath))
            {
                return;
            }

            // An additive load is dropped when an open scene's name appears in the requested path
            // and that scene's path contains the requested path.
            if (mode != LoadSceneMode.Single)
            {
                for (int i = 0; i < SceneManager.sceneCount; ++i)
                {
                    if(scenePath.Contains(SceneManager.GetSceneAt(i).name))
                    {
                        if(SceneManager.GetSceneAt(i).path.Contains(scenePath))
                        {
                            Debug.Log(this + " scene is already loaded: " + scenePath);
                            return;
                        }
                    }
                }
            }
            else
            {
                _currentScenePath = scenePath; // This is the main scene we're loading not the additive ones.
            }


            // A scene already queued, including the one loading now, is not queued twice.
            for (int i = 0; i < loadOrder.Count; ++i)
            {
                if (loadOrder[i].scene == scenePath)
                {
                    return;
                }
            }

            AddToLoadOrder(new LoadingData(scenePath, mode));
        }

        public void LoadSceneAsync(string scenePath, LoadSceneMode mode = LoadSceneMode.Single, SceneTransition transition = null)
        {
            // Without a transition argument defaultTransition is used; no empty, duplicate or
            // already-loaded check runs here, and empty paths are dropped later by
            // BeginTransition.
            AddToLoadOrder(new LoadingData(scenePath, mode, (transition != null ? transition : defaultTransition)));
        }

        void AddToLoadOrder(LoadingData data)
        {
            loadOrder.Add(data);

            // Only a load added to an empty queue starts right away; otherwise the running load
            // calls LoadNext when it ends.
            if (loadOrder.Count == 1)
            {
                LoadNext();
            }
        }

        void LoadNext()
        {
            if (loadOrder.Count == 0)
            {
                return;
            }

            loadingData = loadOrder[0];
            if (loadingData.mode == LoadSceneMode.Single)
            {
                EventManager.TriggerEvent("OnMainSceneUnload");
            }
            else
            {
                EventManager.TriggerEvent("OnSceneUnload");
            }


            if (loadingData.transition != null)
            {
                BeginTransition(loadingData.transition);
            }
            else
            {
                if (loadingData.mode == LoadSceneMode.Single)
                {
                    EventManager.TriggerEvent("OnSceneCleanup");
                }
                // Without a transition the scene loads through SceneManager.LoadScene and
                // SceneLoaded finishes the entry.
                SceneManager.LoadScene(loadingData.scene, loadingData.mode);
                SceneManager.sceneLoaded += SceneLoaded;
            }
        }

        void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Unsubscribes first so the handler runs once per queued load rather than for every
            // later scene load.
            SceneManager.sceneLoaded -= SceneLoaded;
            loadOrder.RemoveAt(0);

            if (mode == LoadSceneMode.Single)
            {
                EventManager.TriggerEvent("OnMainSceneLoad");
                EventManager.TriggerEvent("OnMainSceneLoad", scene);
            }
            else
            {
                EventManager.TriggerEvent("OnSceneLoad");
                EventManager.TriggerEvent("OnSceneLoad", scene);
            }
            LoadNext();
        }

        void BeginTransition(SceneTransition transition)
        {
            // An empty scene entry is dropped from the queue, and LoadNext goes on with the next.
            if (string.IsNullOrEmpty(loadingData.scene))
            {
                Debug.LogError(this + " Scene not found: " + loadingData.scene);
                loadOrder.RemoveAt(0);
                LoadNext();
                return;
            }

            SetTransition(loadingData.transition);

            this.transition.BeginTransition(SetupLoading);
        }

        void LateUpdateCallback()
        {
            updateMethod();
        }

        void EmptyMethod()
        {
        }

        void SetupLoading()
        {
            // The helper survives the scene switch and drives updateMethod from LateUpdate until
            // FinalCleanUp destroys it.
            helper = LateUpdateCallbackPublisher.CreateInstance(LateUpdateCallback);
            loadingFinishedCallback = null;
            updateMethod = CollectGarbage;
        }

        void CollectGarbage()
        {
            // Time stays frozen from here until FinalCleanUp sets timeScale back to 1.
            Time.timeScale = 0;

            if(loadingData.mode == LoadSceneMode.Single)
            {
                GC.Collect();
            }            

            updateMethod = InitializeLoading;
        }

        void InitializeLoading()
        {
            sceneLoadTask = SceneManager.LoadSceneAsync(loadingData.scene, loadingData.mode);
            // Holding activation keeps the new scene from replacing the old one while the
            // transition plays; Unity then stops reporting progress at 0.9.
            sceneLoadTask.allowSceneActivation = false;
            updateMethod = UpdateLoading;
        }

        void UpdateLoading()
        {
            // Because a held load stops at 0.9, that value is reported as 1; e.g. 0.45 is passed
            // on as 0.45 and 0.9 as 1.
            transition.UpdateTransition(sceneLoadTask.progress == 0.9f ? 1 : sceneLoadTask.progress);

            // loadingFinishedCallback is cleared in SetupLoading, so the first frame at 0.9 or
            // more parks the loop on EmptyMethod and lets the transition decide when
            // LoadingFinished runs.
            if (loadingFinishedCallback == null && sceneLoadTask.progress >= 0.9f)
            {
                updateMethod = EmptyMethod;
                transition.FinishUpdateTransition(LoadingFinished);
            }
        }
        void LoadingFinished()
        {
            sceneLoadTask.allowSceneActivation = true;

            if(loadingData.mode == LoadSceneMode.Single)
            {
                if (loadingData.mode == LoadSceneMode.Single)
                {
                    EventManager.TriggerEvent("OnSceneCleanup");
                }
                updateMethod = CleanUp;
            }
            else
            {
                updateMethod = LoadComplete;
            }
        }

        void CleanUp()
        {
            // Polled each frame: the first call starts unloading unused assets, and later calls
            // wait for that to finish before moving on.
            if (resourceUnloadTask == null)
            {
                resourceUnloadTask = Resources.UnloadUnusedAssets();
            }
            else
            {
                if (resourceUnloadTask.isDone)
                {
                    resourceUnloadTask = null;
                    updateMethod = LoadComplete;
                }
            }
        }

        /// <summary>
        /// Waits one more frame before FinalCleanUp.
        /// </summary>
        void LoadComplete()
        {
            updateMethod = FinalCleanUp;
        }

        void FinalCleanUp()
        {
            if (loadingData.mode == LoadSceneMode.Single)
            {
                GC.Collect();
            }            
            transition.EndTransition();
            Time.timeScale = 1;
            updateMethod = EmptyMethod;
            DestroyImmediate(helper.gameObject);
            // A single-mode load fires both OnMainSceneLoad and OnSceneLoad, each once without and
            // once with the scene; an additive load fires only OnSceneLoad.
            if (loadingData.mode == LoadSceneMode.Single)
            {
                EventManager.TriggerEvent("OnMainSceneLoad");
                EventManager.TriggerEvent("OnMainSceneLoad", SceneManager.GetSceneByPath(loadingData.scene));
            }
            EventManager.TriggerEvent("OnSceneLoad");
            EventManager.TriggerEvent("OnSceneLoad", SceneManager.GetSceneByPath(loadingData.scene));
            // The head is removed only now, so loads queued meanwhile wait until this one is fully
            // done.
            loadOrder.RemoveAt(0);
            LoadNext();
        }
    }

    /// <summary>
    /// One queued request; a null transition selects the synchronous path in LoadNext.
    /// </summary>
    public class LoadingData
    {
        public string scene;
        public LoadSceneMode mode;
        public SceneTransition transition;

        public LoadingData(string scene, LoadSceneMode mode, SceneTransition transition = null)
        {
            this.scene = scene;
            this.mode = mode;
            this.transition = transition;
        }
    }
}
