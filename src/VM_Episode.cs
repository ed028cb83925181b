/*
 * Holds one episode's level view models and works out episode order and level numbering across all
 * episodes. The static List loads every episode asset from Resources and sorts it by the number in
 * its name. Previos, Next, Index and GetPreviousLevelsCount all come from positions in that list,
 * so global level numbers depend on its order. When presented, an episode binds its level VMs to
 * the scene's level buttons, scrolls the map to the current level and sets the previous/next
 * button states. Static helpers unlock, reset and load episodes, and Serialize/Deserialize move
 * level progress to and from save data.
 */
using Match3Framework;
using LandeLor.ReactiveUI;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using LandeLor;
using System.Linq;
using System;
using UnityEngine.UI;
using DG.Tweening;

[CreateAssetMenu(menuName = "Game/MVVM/VM_Episode")]
public class VM_Episode : ViewModel
{
    /// <summary>
    /// Episode most recently passed to LoadEpisode; static, so every episode asset shares it.
    /// </summary>
    public static VM_Episode current = null;

    private static List<VM_Episode> _list;
    public static List<VM_Episode> List
    {
        get
        {
            // Outside play mode in the editor the list is rebuilt on each access, so added or
            // renamed assets show up at once; in play mode it is built once and then cached.
            if (Application.isEditor && !Application.isPlaying)
            {
                _list = Resources.LoadAll<VM_Episode>("Data/ViewModel/Episodes/").ToList();
                _list.Sort((x, y) =>
                {
                    // Assumes every asset name is "VM_Episode" followed by an integer, since
                    // int.Parse throws otherwise. Comparing numbers puts VM_Episode2 before
                    // VM_Episode10, which a string sort would not.
                    int xNum = int.Parse(x.name.Substring("VM_Episode".Length));
                    int yNum = int.Parse(y.name.Substring("VM_Episode".Length));
                    if (xNum < yNum)
                        return -1;
                    else if (xNum > yNum)
                        return 1;
                    else
                        return 0;
                });
            }
            else if (_list == null)
            {
                Debug.Log("rebuilding list");
                _list = Resources.LoadAll<VM_Episode>("Data/ViewModel/Episodes/").ToList();
                _list.Sort((x, y) =>
                {
                    // Same numeric name ordering as the editor branch.
                    int xNum = int.Parse(x.name.Substring("VM_Episode".Length));
                    int yNum = int.Parse(y.name.Substring("VM_Episode".Length));
                    if (xNum < yNum)
                        return -1;
                    else if (xNum > yNum)
                        return 1;
                    else
                        return 0;
                });
            }
            return _list;
        }
    }

    public ScenePicker scene;

    [HideInInspector]
    public BoolReactiveProperty bNextEpisodeAvailable;
    [HideInInspector]
    public ButtonEvent onNextEpisode;

    [HideInInspector]
    public BoolReactiveProperty bPrevEpisodeAvailable;
    [HideInInspector]
    public ButtonEvent onPrevEpisode;

    [ShowOnlyAttribute]
    public int numLevels;

    [HideInInspector]
    public GameObjectReactiveProperty content;

    [HideInInspector]
    public GameObjectReactiveProperty scrollRect;

    [SerializeField, HideInInspector] private List<VM_Level> levelVMs;

    /// <summary>
    /// Scans episodes in list order for the one holding the 1-based levelNum; when no episode
    /// matches, it falls back to the last one in the list.
    /// </summary>
    public static VM_Episode GetEpisodeFromLevel(int levelNum)
    {
        int i = 0;
        for (; i < List.Count; i++)
        {
            for (int j = 0; j < List[i].numLevels; j++)
            {
                // GetActualLevelNum is 0-based, so adding 1 compares against the 1-based levelNum.
                if ((List[i].GetActualLevelNum(j) + 1) == levelNum)
                {
                    return List[i];
                }
            }
        }

        // After a full scan without a match, i equals List.Count, so this is the last episode.
        return List[i - 1];
    }

    /// <summary>
    /// Unlocks every level in every episode and lifts each rating to at least 2, above the 1 an
    /// unlocked but unplayed level gets, so OnPresent treats each episode's last level as
    /// completed.
    /// </summary>
    internal static void UnlockAllEpisodes()
    {
        for (int i = 0; i < List.Count; i++)
        {
            for (int j = 0; j < List[i].levelVMs.Count; j++)
            {
                List[i].levelVMs[j].Unlock();
                List[i].levelVMs[j].rating.Value = Mathf.Max(2, List[i].levelVMs[j].rating.Value);
            }

            List[i].bNextEpisodeAvailable.Value = List[i].Next != null;
            List[i].bPrevEpisodeAvailable.Value = List[i].Previos != null;
        }
    }

    public static void LoadEpisode(VM_Episode episode)
    {
        if (episode == null)
        {
            Debug.LogError("Can't load a null Episode!");
            return;
        }

        // current already points at the new episode while the scene load runs.
        current = episode;
        Manager<SceneLoader>.Instance.LoadSceneAsync(episode.scene.scenePath, UnityEngine.SceneManagement.LoadSceneMode.Single, null);
    }

    internal static void ResetAllEpisodes()
    {
        for (int i = 0; i < List.Count; i++)
        {
            List[i].Reset();
        }
    }

    public VM_Episode Previos
    {
        get
        {
            // Neighbours come from positions in List, so they follow the numeric name order.
            if (List.IndexOf(this) > 0)
                return List[List.IndexOf(this) - 1];
            else
                return null;
        }
    }

    public VM_Episode Next
    {
        get
        {
            if (List.IndexOf(this) < List.Count - 1)
                return List[List.IndexOf(this) + 1];
            else
                return null;
        }
    }

    /// <summary>
    /// Cached level VM asset: the first VM_Level already loaded in memory, otherwise the one at the
    /// Resources path. Unity's overloaded bool check also retries when the cached object has been
    /// destroyed.
    /// </summary>
    static VM_Level _levelVMAsset;
    public static VM_Level LevelVMAsset
    {
        get
        {
            if (!_levelVMAsset)
            {
                _levelVMAsset = Resources.FindObjectsOfTypeAll<VM_Level>().FirstOrDefault();
                if (!_levelVMAsset)
                {
                    _levelVMAsset = Resources.Load("Data/ViewModel/VM_Level") as VM_Level;
                }
            }
            return _levelVMAsset;
        }
    }

    public int Index
    {
        get { return List.IndexOf(this); }
    }

    /// <summary>
    /// Level contexts are bound before OnLevelVMBinding is raised, so listeners of that event find
    /// every button already bound.
    /// </summary>
    public override void OnPresent()
    {
        base.OnPresent();
        BindVMsToEpisodeObjects();

        EventManager.TriggerEvent("OnLevelVMBinding");
        MoveContentToCurrentLevel();

        this.bPrevEpisodeAvailable.Value = Previos != null;
        int indexOfThis = List.IndexOf(this);
        // A last-level rating above 1 means that level was played, not just unlocked; the Count
        // check is the same condition as Next != null.
        bool bNonFirstLevelUnlocked = List.Count > indexOfThis + 1 && levelVMs[levelVMs.Count - 1].rating.Value > 1;
        // Next is available when a next episode exists and either topLevel is past this episode's
        // last level or that level is rated above 1. Example: last globalNum 20 and topLevel 21
        // give true even with rating 1.
        this.bNextEpisodeAvailable.Value = Next != null && 
            (levelVMs[levelVMs.Count - 1].globalNum.Value < GenericCollectionSigleton<MyGameSettings>.Instance.topLevel || bNonFirstLevelUnlocked);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Clearing before adding keeps exactly one listener even when the asset is enabled again.
        onNextEpisode.RemoveAllListeners();
        onNextEpisode.AddListener(OnNextEpisodeListener);

        onPrevEpisode.RemoveAllListeners();
        onPrevEpisode.AddListener(OnPrevEpisodeListener);
    }

    /// <summary>
    /// Returns a 0-based global index. Example: with 10 levels in earlier episodes, local 3 gives
    /// 13, which is level 14 in 1-based numbering.
    /// </summary>
    public int GetActualLevelNum(int localNum)
    {
        return GetPreviousLevelsCount() + localNum;
    }

    /// <summary>
    /// Inverse of GetActualLevelNum, but it takes a 1-based number: 14 with 10 earlier levels gives
    /// local 3. Results outside 0..numLevels-1 mean the level belongs to another episode.
    /// </summary>
    public int GetLocalLevelNum(int actualNum)
    {
        return (actualNum - 1) - GetPreviousLevelsCount();
    }

    /// <summary>
    /// Returns null when localNum is at or past the number of level VMs.
    /// </summary>
    public VM_Level GetLevel(int localNum)
    {
        if (localNum < this.levelVMs.Count)
        {
            return levelVMs[localNum];
        }
        return null;
    }

    /// <summary>
    /// Sums numLevels of every earlier episode by walking Previos back to the first; each step runs
    /// an IndexOf on List.
    /// </summary>
    public int GetPreviousLevelsCount()
    {
        int levelNum = 0;
        VM_Episode prevousEpisode = Previos;
        while (prevousEpisode != null)
        {
            levelNum += prevousEpisode.numLevels;
            prevousEpisode = prevousEpisode.Previos;
        }
        return levelNum;
    }

    public void BindVMsToEpisodeObjects()
    {
        // Buttons are matched by horizontal order: the i-th leftmost button gets the i-th level
        // VM, so the scene needs at least numLevels buttons.
        var list = LevelButtonController.GetControllersXSorted();

        for (int i = 0; i < this.numLevels; i++)
        {
            list[i].GetComponent<ContextProvider>().context = this.levelVMs[i];
        }
    }

    private void MoveContentToCurrentLevel()
    {
        // Level to scroll to: topLevel by default, or the last clicked level when one is set.
        // Example: topLevel 14 with 10 earlier levels gives index 3. Levels from other episodes
        // are clamped to this episode's first or last button.
        int localCurrentLevelIndex = GenericCollectionSigleton<MyGameSettings>.Instance.topLevel - 1 - GetPreviousLevelsCount();
        if (VM_Level.current != null)
        {
            localCurrentLevelIndex = VM_Level.current.globalNum.Value - 1 - GetPreviousLevelsCount();
        }
        localCurrentLevelIndex = Mathf.Clamp(localCurrentLevelIndex, 0, this.numLevels - 1);

        var list = LevelButtonController.GetControllersXSorted();
        // The scroll position is the button's x in content space divided by the width of content's
        // first child, clamped to 0..1.
        var fullWidth = content.Value.transform.GetChild(0)
            .GetComponent<RectTransform>().rect.width;
        float targetPosX = content.Value.GetComponent<RectTransform>()
            .InverseTransformPoint(list[localCurrentLevelIndex].transform.position).x;
        scrollRect.Value.GetComponent<ScrollRect>().horizontalNormalizedPosition = Mathf.Clamp(targetPosX / fullWidth, 0f, 1f);
    }

    public void MoveContentToZero()
    {
        // When the scroll rect is not bound yet, the reset waits about five frames' worth of time
        // through a DOTween interval and then reads scrollRect again.
        if(scrollRect.Value == null)
        {
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(Time.deltaTime * 5.0f)
                .OnComplete(() =>
                {
                    MoveContentToZeroPrivate();
                });
        }
        else
        {
            MoveContentToZeroPrivate();
        }
    }

    private void MoveContentToZeroPrivate()
    {
        scrollRect.Value.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
    }

    /// <summary>
    /// True when the 1-based topLevel falls at or before this episode's last level. Example: with
    /// 10 earlier levels and numLevels 10, 20 gives true and 21 gives false; earlier levels also
    /// give true, since the index has no lower bound.
    /// </summary>
    internal bool Contains(int topLevel)
    {
        int localCurrentLevelIndex = topLevel - 1 - GetPreviousLevelsCount();
        return localCurrentLevelIndex < numLevels;
    }

    /// <summary>
    /// Unlocks the first locked level in order, giving it rating 1 and highscore 0, and returns
    /// true. When no level is locked it returns false and, if asked, unlocks the first level of the
    /// next episode.
    /// </summary>
    internal bool UnlockNextLevel(bool bUnlockNextEpisode = true)
    {
        for (int i = 0; i < levelVMs.Count; i++)
        {
            if (levelVMs[i].isLocked.Value)
            {
                levelVMs[i].isLocked.Value = false;
                levelVMs[i].rating.Value = 1;
                levelVMs[i].highscore.Value = 0;
                return true;
            }
        }
        if (bUnlockNextEpisode)
        {
            UnlockEpisode(Next);
        }
        return false;
    }

    void UnlockEpisode(VM_Episode episode)
    {
        if (episode != null)
        {
            UnlockLevel(episode.levelVMs[0]);
        }
    }

    /// <summary>
    /// Unlike VM_Level.Unlock, this sets rating to 1 even on a level that was already unlocked.
    /// </summary>
    void UnlockLevel(VM_Level levelVM)
    {
        levelVM.isLocked.Value = false;
        levelVM.rating.Value = 1;
    }

    public void UnlockNext()
    {
        if (Next != null)
        {
            UnlockEpisode(Next);
        }
    }

    /// <summary>
    /// Locks and zeroes every level. Only the episode whose first level has global index 0 unlocks
    /// it again, so after ResetAllEpisodes global level 1 is the only unlocked level.
    /// </summary>
    void Reset()
    {
        for (int i = 0; i < levelVMs.Count; i++)
        {
            levelVMs[i].rating.Value = 0;
            levelVMs[i].highscore.Value = 0;
            levelVMs[i].isLocked.Value = true;
        }

        if (GetActualLevelNum(0) == 0)
        {
            levelVMs[0].Unlock();
        }
    }

    private void OnPrevEpisodeListener(Button but)
    {
        Debug.Log("OnPrevEpisodeListener");

        if (Previos != null)
        {
            LoadEpisode(this.Previos);
        }
    }

    private void OnNextEpisodeListener(Button but)
    {
        Debug.Log("OnNextEpisodeListener");

        if (Next != null)
        {
            LoadEpisode(Next);
        }
    }

    /// <summary>
    /// One entry per level VM in list order; Deserialize matches entries by that order.
    /// </summary>
    public EpisodeStats_SaveData Serialize()
    {
        EpisodeStats_SaveData result = new EpisodeStats_SaveData();
        result.levelStats = new List<LevelStats_SaveData>();
        for (int i = 0; i < levelVMs.Count; i++)
        {
            result.levelStats.Add(levelVMs[i].Serialize());
        }
        return result;
    }

    public void Deserialize(EpisodeStats_SaveData saveData)
    {
        if (saveData != null)
        {
            // Entries are matched by index: extra save entries are ignored, and levels without an
            // entry keep their current state.
            for (int i = 0; i < levelVMs.Count; i++)
            {
                if (i < saveData.levelStats.Count)
                {
                    levelVMs[i].Deserialize(saveData.levelStats[i]);
                }
            }
        }
        else
        {
            // A missing save resets all episodes, not just this one.
            Debug.LogError(this + " saveData is null. Resetting progress");
            VM_Episode.ResetAllEpisodes();
        }

        // Whatever was loaded, the episode holding level 1 ends with its first level unlocked,
        // with rating 1 and highscore 0 if it had been locked.
        if (this == GetEpisodeFromLevel(1))
        {
            if (levelVMs[0].isLocked.Value)
            {
                levelVMs[0].rating.Value = 1;
                levelVMs[0].highscore.Value = 0;
                levelVMs[0].isLocked.Value = false;
            }
        }
    }
}

/// <summary>
/// Save form of an episode: level stats in the same order as the episode's level VMs.
/// </summary>
[Serializable]
public class EpisodeStats_SaveData
{
    public List<LevelStats_SaveData> levelStats;
}
