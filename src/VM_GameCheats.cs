/*
 * Debug cheat panel view model. OnEnable wires each button event to an action that changes episode
 * progress, items, coins or lives stored in the episodes and the MyGameSettings singleton.
 * Progress changes go through VM_Episode helpers and then SaveGameManager.Save. Where an episode
 * is reloaded, the load happens in the save callback, so the scene opens only after saving
 * finishes. Each handler is cleared before it is added, so enabling the asset again leaves one
 * listener per event.
 */
using Match3Framework;
using LandeLor;
using LandeLor.ReactiveUI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

[CreateAssetMenu(menuName = "Game/MVVM/VM_GameCheats")]
public class VM_GameCheats : ViewModel
{
    [HideInInspector]
    public ButtonEvent onClearSaveData;

    [HideInInspector]
    public ButtonEvent unlockAllEpisodes;

    [HideInInspector]
    public ButtonEvent unlockNextLevel;

    [HideInInspector]
    public ButtonEvent unlockEpisode;

    [HideInInspector]
    public ButtonEvent getBoosters;

    [HideInInspector]
    public ButtonEvent getBonuses;

    [HideInInspector]
    public ButtonEvent getCoins;

    [HideInInspector]
    public ButtonEvent getLives;

    [HideInInspector]
    public ButtonEvent decreaseLives;

    [HideInInspector]
    public ButtonEvent onStartCleanWithLevel;

    [HideInInspector]
    public IntReactiveProperty startLevel;

    [HideInInspector]
    public ButtonEvent testStuff;

    protected override void OnEnable()
    {
        base.OnEnable();
        testStuff.RemoveAllListeners();
        // Resets progress in memory only; nothing is saved here.
        testStuff.AddListener((x) =>
        {
            VM_Episode.ResetAllEpisodes();
        });

        onStartCleanWithLevel.RemoveAllListeners();
        // Starts a fresh save at the 1-based startLevel. Defaults are applied first, then earlier
        // episodes are fully rated, then the levels before startLevel in its episode, and finally
        // startLevel itself is unlocked. Values of 0 or below do nothing.
        onStartCleanWithLevel.AddListener((x) =>
        {
            if (startLevel.Value > 0)
            {
                SaveGameManager.SetDefaults();
                VM_Episode topEpisode = VM_Episode.GetEpisodeFromLevel(startLevel.Value);
                int topEpisodeIndex = VM_Episode.List.IndexOf(topEpisode);
                // Every episode before the target one is fully unlocked with rating 4.
                for (int i = 0; i < topEpisodeIndex; i++)
                {
                    VM_Episode currentEpisode = VM_Episode.List[i];
                    for (int j = 0; j < currentEpisode.numLevels; j++)
                    {
                        currentEpisode.GetLevel(j).Unlock();
                        currentEpisode.GetLevel(j).rating.Value = 4;
                    }
                }

                // Example with 10 levels per episode and startLevel 14: the second episode covers
                // 0-based 10..19. Locals 0 to 2 get rating 4, local 3 is unlocked and the loop
                // stops.
                for (int i = 0; i < topEpisode.numLevels; i++)
                {
                    if (topEpisode.GetActualLevelNum(i) < startLevel.Value - 1)
                    {
                        topEpisode.GetLevel(i).Unlock();
                        topEpisode.GetLevel(i).rating.Value = 4;
                    }

                    if (topEpisode.GetActualLevelNum(i) == startLevel.Value - 1)
                    {
                        topEpisode.GetLevel(i).Unlock();
                        break;
                    }
                }

                // topLevel becomes startLevel when it lies inside the episode. Otherwise, for
                // example when a startLevel past every episode made GetEpisodeFromLevel fall back
                // to the last one, it is capped at that episode's last 1-based level number,
                // earlier levels plus numLevels.
                if (topEpisode.GetLocalLevelNum(startLevel.Value) < topEpisode.numLevels)
                {
                    GenericCollectionSigleton<MyGameSettings>.Instance.topLevel = startLevel.Value; 
                }
                else
                {
                    GenericCollectionSigleton<MyGameSettings>.Instance.topLevel = topEpisode.GetActualLevelNum(topEpisode.numLevels - 1 + 1);
                }

                SaveGameManager.Save((y) =>
                {
                    VM_Episode.LoadEpisode(topEpisode);
                });
            }
        });

        onClearSaveData.RemoveAllListeners();
        onClearSaveData.AddListener((x) =>
        {
            SaveGameManager.DeleteData();
        });

        unlockAllEpisodes.RemoveAllListeners();
        unlockAllEpisodes.AddListener((x) =>
        {
            VM_Episode.UnlockAllEpisodes();
            
            SaveGameManager.Save((xx) =>
            {
                
            });
        });

        unlockEpisode.RemoveAllListeners();
        unlockEpisode.AddListener((x) =>
        {
            // Needs VM_Episode.current to be set. Every level is unlocked, all but the last get
            // rating 4, and topLevel is raised to at least the last level's 1-based number,
            // because GetActualLevelNum(i + 1) is level i's 1-based number.
            for (int i = 0; i < VM_Episode.current.numLevels; i++)
            {
                VM_Episode.current.GetLevel(i).Unlock();
                if (i < VM_Episode.current.numLevels - 1)
                {
                    VM_Episode.current.GetLevel(i).rating.Value = 4;
                }
                if (GenericCollectionSigleton<MyGameSettings>.Instance.topLevel < VM_Episode.current.GetActualLevelNum(i + 1))
                {
                    GenericCollectionSigleton<MyGameSettings>.Instance.topLevel = VM_Episode.current.GetActualLevelNum(i + 1);
                }
            }

            SaveGameManager.Save((y) =>
            {
                VM_Episode.LoadEpisode(VM_Episode.current);
            });
        });

        unlockNextLevel.RemoveAllListeners();
        unlockNextLevel.AddListener((x) => 
        {
            // Runs only while the next-episode button is off, and passes false so it never unlocks
            // the next episode.
            if (!VM_Episode.current.bNextEpisodeAvailable.Value)
                VM_Episode.current.UnlockNextLevel(false);
        });

        getBoosters.RemoveAllListeners();
        getBoosters.AddListener((x) =>
        {
            // Adds 10 to each booster's amount; bonuses below get the same, and coins get 10000.
            for (int i = 0; i < GenericCollectionSigleton<MyGameSettings>.Instance.boosterItems.Length; i++)
            {
                var amount = GenericCollectionSigleton<MyGameSettings>.Instance.boosterItems[i].amount;
                amount.Value = amount.Value + 10;
            }
        });
        getBonuses.RemoveAllListeners();
        getBonuses.AddListener((x) =>
        {
            for (int i = 0; i < GenericCollectionSigleton<MyGameSettings>.Instance.bonusItems.Length; i++)
            {
                var amount = GenericCollectionSigleton<MyGameSettings>.Instance.bonusItems[i].amount;
                amount.Value = amount.Value + 10;
            }
        });
        getCoins.RemoveAllListeners();
        getCoins.AddListener((x) =>
        {
            var amount = GenericCollectionSigleton<MyGameSettings>.Instance.coins;
            amount.Value = amount.Value + 10000;
        });

        getLives.RemoveAllListeners();
        getLives.AddListener((x) =>
        {
            GenericCollectionSigleton<MyGameSettings>.Instance.RefillLives();
        });

        decreaseLives.RemoveAllListeners();
        decreaseLives.AddListener((x) =>
        {
            GenericCollectionSigleton<MyGameSettings>.Instance.DecreaseLives();
        });
    }

    public override void OnPresent()
    {
        base.OnPresent();
    }
}
