/*
 * Represents one level: its 1-based global number, rating, lock state and highscore, plus the
 * button that selects it. A click sets current, makes sure level data is loaded and raises
 * OnLevelSelection. Serialize and Deserialize move rating and highscore to and from save data, and
 * a rating of 0 means locked.
 */
using Match3Framework;
using LandeLor;
using LandeLor.ReactiveUI;
using System;
using UnityEngine;
using UniRx;

[CreateAssetMenu(menuName = "Game/MVVM/VM_Level")]
public class VM_Level : ViewModel
{
    /// <summary>
    /// Level last selected by its button; VM_Episode reads it to choose where to scroll.
    /// </summary>
    public static VM_Level current;

    public IntReactiveProperty globalNum;
    public LevelDifficulty difficulty;

    [HideInInspector]
    public string levelFilename;
    public IntReactiveProperty rating;
    public BoolReactiveProperty isLocked;

    [HideInInspector]
    public IntReactiveProperty highscore;

    [HideInInspector]
    public ButtonEvent onButton;

    [HideInInspector]
    public VM_Episode episode;

    /// <summary>
    /// Cached level data, kept out of serialization.
    /// </summary>
    [HideInInspector, NonSerialized]
    public LevelData levelData;

    protected override void OnEnable()
    {
        base.OnEnable();
        if (onButton != null)
        {
            // Removed first, so enabling the asset again does not add a second copy.
            onButton.RemoveListener(OnButtonListener);
            onButton.AddListener(OnButtonListener);
        }
    }

    public override void OnPresent()
    {
        base.OnPresent();
    }

    private void OnButtonListener(UnityEngine.UI.Button but)
    {
        current = this;
        // Level data is loaded on the first click and on every click in dev builds; otherwise the
        // cached copy is handed back to the manager.
        if (levelData == null)
        {
            levelData = Config.Instance.match3Data.levelDataManager.LoadLevelData<LevelData>(this.levelFilename);
        }
        else if (Config.Instance.match3Data.bDevBuild)
        {
            levelData = Config.Instance.match3Data.levelDataManager.LoadLevelData<LevelData>(this.levelFilename);
        }
        else
        {
            Config.Instance.match3Data.levelDataManager.SetLevelData<LevelData>(levelData);
        }
        EventManager.TriggerEvent("OnLevelSelection");
    }

    public VM_Level Next
    {
        get
        {
            if (episode != null)
            {
                // Example: globalNum 14 with 10 earlier levels is local 3, so this asks for local
                // 4; GetLevel returns null after the last level.
                return episode.GetLevel(episode.GetLocalLevelNum(globalNum.Value) + 1);
            }
            return null;
        }
    }

    /// <summary>
    /// Acts only on a locked level, so an earned rating is never lowered to 1.
    /// </summary>
    public void Unlock()
    {
        if (isLocked.Value)
        {
            isLocked.Value = false;
            rating.Value = 1;
        }
    }

    public LevelStats_SaveData Serialize()
    {
        return new LevelStats_SaveData(rating.Value, highscore.Value);
    }

    public void Deserialize(LevelStats_SaveData saveData)
    {
        if (saveData != null)
        {
            rating.Value = saveData.rating;
            highscore.Value = saveData.highscore;
            // The lock state is not saved; it is rebuilt from the rating.
            isLocked.Value = rating.Value == 0;
        }
    }
}

[Serializable]
public class LevelStats_SaveData
{
    public int rating;
    public int highscore;

    public LevelStats_SaveData(int rating = 0, int highscore = 0)
    {
        this.rating = rating;
        this.highscore = highscore;
    }
}
