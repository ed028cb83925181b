/*
 * Starts the tutorial node canvases found in loaded scenes and records their completion in the
 * save data. On each OnSceneLoad event every tutorial canvas of the scene that is not already
 * running is activated, and each OnMainSceneLoad replaces the running list and the priority
 * buffer, so a main scene load must have happened before scene loads are handled. IsCompleted and
 * MarkAsCompleted read and write a save bool and save at once, while AddToPriorityChain and
 * PriorityChainElementComplete run callbacks one at a time through PriorityChainBuffer, lowest
 * priority number first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using LandeLor;
using NodeEditorFramework;
using NodeBasedTutorial;

namespace LandeLor
{
    [CreateAssetMenu(menuName = "LandeLor/Managers/TutorialsManager")]
    public class TutorialsManager : Manager<TutorialsManager>
    {
        public bool bIgnoreSaveData = false;

        List<TutorialNodeCanvas> runningTutorials;
        
        PriorityChainBuffer priorityChainBuffer;

        void OnEnable()
        {
        }

        static TutorialsManager GetInstance()
        {
            return Resources.FindObjectsOfTypeAll<TutorialsManager>().FirstOrDefault() ?? Resources.Load("TutorialsManager") as TutorialsManager;
        }

        protected override void Init()
        {
            // Any save gather, spread or reset turns bIgnoreSaveData back off, so it only holds
            // until the save data is next touched.
            EventManager.StartListening("SaveGame_SetDefaults", () => { bIgnoreSaveData = false; });
            EventManager.StartListening("SaveGame_GatherData", () => { bIgnoreSaveData = false; });
            EventManager.StartListening("SaveGame_SpreadData", () => { bIgnoreSaveData = false; });           
            EventManager.StartListening("OnSceneLoad", OnSceneLoadListener, EventType.GlobalEvent);
            EventManager.StartListening("OnSceneUnload", OnSceneUnloadListener);
            EventManager.StartListening("OnMainSceneLoad", OnMainSceneLoadListener);
            EventManager.StartListening("OnMainSceneUnload", OnMainSceneUnloadListener);
        }

        List<TutorialNodeCanvas> GetTutorialsFromScene()
        {
            // Keyed by saveName so a canvas referenced by several scene saves is collected once;
            // the first one found wins.
            Dictionary<string, TutorialNodeCanvas> tutorialCanvases = new Dictionary<string, TutorialNodeCanvas>();
            NodeCanvasSceneSave[] sceneSaves = FindObjectsOfType<NodeCanvasSceneSave>();
            for (int i = 0; i < sceneSaves.Length; ++i)
            {
                if (sceneSaves[i].savedNodeCanvas != null && sceneSaves[i].savedNodeCanvas is TutorialNodeCanvas && !tutorialCanvases.ContainsKey(sceneSaves[i].savedNodeCanvas.saveName))
                {
                    tutorialCanvases.Add(sceneSaves[i].savedNodeCanvas.saveName, sceneSaves[i].savedNodeCanvas as TutorialNodeCanvas);
                }
            }

            return tutorialCanvases.Values.ToList();
        }

        internal bool IsCompleted(string key)
        {
            Log("IsCompleted? " + key);
            // While save data is ignored every tutorial counts as not completed, so it can run
            // again.
            if (bIgnoreSaveData)
            {
                Log("bIgnoreSaveData");
                return false;
            }

            Log("key exists. IsCompleted: " + SaveGameManager.GetBool(key));
            return SaveGameManager.GetBool(key);
        }

        internal void MarkAsCompleted(string key)
        {
            Log("MarkAsCompleted: " + key);
            if (bIgnoreSaveData)
            {
                Log("bIgnoreSaveData");
                return;
            }
            // Each completion is written and saved straight away, queuing a Save in
            // SaveGameManager.
            SaveGameManager.SetBool(key, true);
            Log("Saving...");
            SaveGameManager.Save();
        }

        internal void AddToPriorityChain(int priority, Action executionCallback)
        {
            priorityChainBuffer.AddOperation(priority, executionCallback);
        }

        internal void PriorityChainElementComplete()
        {
            // Runs the next element immediately; the chain only advances through this call or
            // another ExecuteNext.
            priorityChainBuffer.ExecuteNext();
        }

        void OnSceneLoadListener()
        {
            List<TutorialNodeCanvas> tutorialCanvases = GetTutorialsFromScene();
            for (int i = 0; i < tutorialCanvases.Count; ++i)
            {
                // Already-running canvases are skipped, so a later additive scene load does not
                // activate them twice.
                if (!runningTutorials.Contains(tutorialCanvases[i]))
                {
                    tutorialCanvases[i].Activate();
                    runningTutorials.Add(tutorialCanvases[i]);
                }
            }
        }

        void OnSceneUnloadListener()
        {
        }

        void OnMainSceneLoadListener()
        {
            runningTutorials = new List<TutorialNodeCanvas>();
            priorityChainBuffer = new PriorityChainBuffer();
        }

        void OnMainSceneUnloadListener()
        {
        }
    }

    /// <summary>
    /// Runs callbacks one at a time, grouped by integer priority: lower numbers first, and first
    /// in, first out within one priority. For example A at priority 2 followed by B and C at
    /// priority 1, added in the same frame, run as B, C, A, provided each leads to another
    /// ExecuteNext.
    /// </summary>
    public class PriorityChainBuffer
    {
        Dictionary<int, List<System.Action>> chain;
        // Set from the chain's start until ExecuteNext finds nothing left to run.
        bool bRunning;

        public PriorityChainBuffer()
        {
            Debug.Log(this + " Resetting");
            chain = new Dictionary<int, List<System.Action>>();
        }

        public void AddOperation(int priority, System.Action executionCallback)
        {
            Debug.Log(this + " AddOperation call");
            List<System.Action> priorityQueue = null;
            if (!chain.TryGetValue(priority, out priorityQueue))
            {
                Debug.Log(this + " adding key " + priority);
                chain.Add(priority, new List<System.Action>());
                priorityQueue = chain[priority];
            }

            priorityQueue.Add(executionCallback);

            // Starts automatically only when no callback is pending or running, and then waits
            // one frame's delta before running.
            if (!bRunning)
            {
                bRunning = true;
                ExecuteNextDelayed();
            }
        }

        public void ExecuteNextDelayed()
        {
            Debug.Log(this + " ExecuteNextDelayed()");
            // The delay lets callbacks added in the same frame queue up before the first one is
            // chosen by priority.
            DG.Tweening.DOTween.Sequence()
                .AppendInterval(Time.deltaTime)
                .OnComplete(ExecuteNext);
        }

        public void ExecuteNext()
        {
            Debug.Log(this + " ExecuteNext()");
            // Linear scan for the smallest key, so the next run comes from the lowest priority
            // present.
            int lowest = int.MaxValue;
            List<System.Action> priorityQueue = null;
            foreach (var item in chain)
            {
                if (item.Key < lowest)
                {
                    lowest = item.Key;
                    priorityQueue = item.Value;
                }
            }

            if (priorityQueue != null)
            {
                Debug.Log(this + " NextElement found, executing");
                System.Action opElement = priorityQueue[0];
                priorityQueue.RemoveAt(0);
                // A priority's entry is removed once its list is empty, so the chain stops when
                // no entry is left.
                if (chain[lowest].Count <= 0)
                {
                    chain.Remove(lowest);
                }
                // The element is removed before it runs, so an ExecuteNext it triggers
                // synchronously sees only the rest of the chain; until something calls ExecuteNext
                // again bRunning stays set and AddOperation only queues.
                opElement();
            }
            else
            {
                bRunning = false;
                Debug.Log(this + " NextElement not found");
            }

        }
    }
}
