/*
 * Drives the map screen's HUD. It wires buttons for rewarded video ads, language cycling, rating
 * and support, and on each presentation it logs the episode screen, clears booster selections and
 * raises OnEnterMap. Rewarded videos stop at two, based on the saved count: the first pays
 * videoReward1 and the second pays videoReward2, with a mask shown while an ad plays. A level
 * selection event opens the play-level panel with the current level data when lives remain, and
 * the lives panel otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LandeLor;
using EventType = LandeLor.EventType;
using LandeLor.ReactiveUI;
using UniRx;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using Match3Framework;

[CreateAssetMenu(menuName = "Game/MVVM/VM_MapHUD")]
public class VM_MapHUD : ViewModel
{
    //start Model
    [HideInInspector]
    public ButtonEvent
        onFacebook,
        onRateApp;
    [HideInInspector]
    public BoolReactiveProperty bVideoAdsAvailable;
    //end Model
    [HideInInspector]
    public ButtonEvent
        onVideo;
    [HideInInspector]
    public ButtonEvent
        onLanguage,
        onSupport;
    [HideInInspector]
    public BoolReactiveProperty bUnityEditor;
    [HideInInspector]
    public GameObjectReactiveProperty playLevelPanel;
    [HideInInspector]
    public GameObjectReactiveProperty livesPanel;
    public VM_PlayLevel playLevelVM;
    [SerializeField]
    string rewardedVideoPlacementID;

    ShowOptions adsShowOptions;
    [HideInInspector]
    public GameObjectReactiveProperty mask;

    protected override void OnEnable()
    {
        base.OnEnable();

        bUnityEditor.Value = Application.isEditor;

        adsShowOptions = new ShowOptions();
        // The callback hides the mask that onVideo showed whatever the result, so a skipped or
        // failed ad also releases it; only Finished grants coins.
        adsShowOptions.resultCallback = result =>
        {
            mask.Value.SetActive(false);
            if (result == ShowResult.Finished)
            {
                Debug.Log("Video completed - Offer a reward to the player");
                MyGameSettings.Instance.videoRewards++;
                // videoRewards is incremented first, so the first completed video pays
                // videoReward1 and the second pays videoReward2.
                int reward = MyGameSettings.Instance.videoRewards == 1 ? MyGameSettings.Instance.videoReward1 : MyGameSettings.Instance.videoReward2;

                MyGameSettings.Instance.coins.Value += reward;
                // After two rewards the availability flag turns off; OnPresent recomputes it the
                // same way from the saved count.
                if (MyGameSettings.Instance.videoRewards >= 2)
                    bVideoAdsAvailable.Value = false;
                SaveGameManager.Save();
                VM_Shop.Instance.ShowCollectedCoinsGUI(reward);
            }
            else if (result == ShowResult.Skipped)
            {
                Debug.LogWarning("Video was skipped - Do NOT reward the player");
            }
            else if (result == ShowResult.Failed)
            {
                Debug.LogError("Video failed to show");
            }
        };

        onVideo.AddListener(x =>
        {
            // If no ad is ready the click does nothing and the mask stays hidden.
            if (Advertisement.IsReady())
            {
                mask.Value.SetActive(true);
                Advertisement.Show(rewardedVideoPlacementID, adsShowOptions);
            }
        });


        onLanguage.AddListener(x =>
        {
            LocalizationManager.Instance.CycleLanguages();
        });

        onRateApp.AddListener(x =>
        {
            MyGameSettings.Instance.RateApp();
        });

        onSupport.AddListener(x =>
        {
            Application.OpenURL("http://game.example");
        });
    }

    public override void OnPresent()
    {
        base.OnPresent();

        // Screen analytics run only when the current scene path does not contain "Level".
        if (!SceneLoader.Instance.CurrentScenePath.Contains("Level"))
        {
            MyGameSettings.Instance.GoogleAnalytics.LogScreen(VM_Episode.current.name);
            UnityEngine.Analytics.Analytics.CustomEvent("LogScreen", new Dictionary<string, object>
            {
                {"screen_name",  "Episode " + VM_Episode.current.name}
            });
        }

        // Level selection arrives as a global event rather than through a button on this view
        // model.
        EventManager.StartListening("OnLevelSelection", OnLevelSelectionListener, EventType.GlobalEvent, true);

        //start Model
        bVideoAdsAvailable.Value = MyGameSettings.Instance.videoRewards < 2 ? true : false;
        // Deselects every booster item each time the map is presented.
        for (int i = 0; i < MyGameSettings.Instance.boosterItems.Length; i++)
        {
            if (MyGameSettings.Instance.boosterItems[i].bSelected.Value)
                MyGameSettings.Instance.boosterItems[i].bSelected.Value = false;
        }
        //end Model

        EventManager.TriggerEvent("OnEnterMap");
    }

    public override void OnHide()
    {
        base.OnHide();
    }

    void OnLevelSelectionListener()
    {
        // With zero lives the player is sent to the lives panel instead of the level panel.
        if (MyGameSettings.Instance.lives.Value > 0)
        {
            // Data is handed over before the panel is activated; VM_PlayLevel.OnPresent fills its
            // targets only when data is set.
            playLevelVM.SetData<LevelData>(Config.Instance.match3Data.levelDataManager.GetLevelData<LevelData>());
            playLevelPanel.Value.SetActive(true);
        }
        else
            livesPanel.Value.SetActive(true);
    }
}
