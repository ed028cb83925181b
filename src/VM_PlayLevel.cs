/*
 * Presents the panel shown before a level starts. It shows the level number, one target view model
 * for each gather objective with a positive amount, and one booster view model per booster item.
 * Data arrives through SetData before OnPresent reads it. The play button loads the match-3 level
 * scene only when a current level and data both exist, and the close button raises a global event.
 */
using UnityEngine;
using System.Collections.Generic;
using LandeLor;
using LandeLor.ReactiveUI;
using UniRx;
using UnityEngine.UI;
using Match3Framework;
using UnityEngine.SceneManagement;

[CreateAssetMenu(menuName = "Game/MVVM/VM_PlayLevel")]
public class VM_PlayLevel : ViewModel
{
    [HideInInspector]
    public ButtonEvent
        onClosePanel;
    public IntReactiveProperty levelNum;
    public StringReactiveProperty levelName;
    [SerializeField]
    VM_LevelTarget levelTargetVM_prefab;
    /// <summary>
    /// Static, so one set of target view models (four, or as many as the largest level presented)
    /// is shared by all instances and reused on every presentation.
    /// </summary>
    static ReactiveProperty<ViewModel[]> _levelTargetVMs_cached;
    /// <summary>
    /// Built lazily on first access; the null-coalescing assignment keeps later reads on the same
    /// shared array.
    /// </summary>
    ReactiveProperty<ViewModel[]> LevelTargetVMs_cached { get { return _levelTargetVMs_cached ?? (_levelTargetVMs_cached = BuildViewModelArray<VM_LevelTarget>(levelTargetVM_prefab, 4)); } }
    public ReactiveProperty<ViewModel[]> levelTargetVMs { get; private set; }
    [SerializeField]
    VM_Booster boosterVM_prefab;
    public ReactiveProperty<ViewModel[]> boosterVMs { get; private set; }
    [HideInInspector]
    public ButtonEvent
        onPlayLevel;
    public LevelData data;

    protected override void OnEnable()
    {
        base.OnEnable();

        // Starts empty; OnPresent assigns a fresh array, so bound views see a change.
        levelTargetVMs = new ReactiveProperty<ViewModel[]>();
        boosterVMs = BuildViewModelArray<VM_Booster>(boosterVM_prefab, 3);

        onPlayLevel.AddListener(x =>
        {
            //start Model
            if (VM_Level.current != null && data != null)
            {
                SceneLoader.Instance.LoadSceneAsync(Config.Instance.match3Data.levelScene.scenePath, LoadSceneMode.Single);
                //end Model
            }
        });
        onClosePanel.AddListener(x =>
        {
            EventManager.TriggerEvent("OnClosePlayLevelPanel");
        });
    }

    public override void OnPresent()
    {
        base.OnPresent();

        if (VM_Level.current != null && data != null)
        {
            levelNum.Value = VM_Level.current.globalNum.Value;
            //start Model
            List<ViewModel> list = new List<ViewModel>();
            // A level with more objectsToGather than the cached array holds gets a larger one.
            if (data.objectsToGather.Count > LevelTargetVMs_cached.Value.Length)
                _levelTargetVMs_cached = BuildViewModelArray<VM_LevelTarget>(levelTargetVM_prefab, data.objectsToGather.Count);
            // Each cached target is reconfigured from objectsToGather[i], and targets with a zero
            // amount are left out, so amounts 5, 0, 3 give the view two targets.
            for (int i = 0; i < data.objectsToGather.Count; ++i)
            {
                (LevelTargetVMs_cached.Value[i] as VM_LevelTarget).bIgnoreFieldAmountTracking = true;
                (LevelTargetVMs_cached.Value[i] as VM_LevelTarget).SetData(data.objectsToGather[i]);
                if ((LevelTargetVMs_cached.Value[i] as VM_LevelTarget).amount.Value > 0)
                    list.Add(LevelTargetVMs_cached.Value[i]);
            }
            levelTargetVMs.Value = list.ToArray();

            for (int i = 0; i < MyGameSettings.Instance.boosterItems.Length; i++)
            {
                (boosterVMs.Value[i] as VM_Booster).SetData(MyGameSettings.Instance.GetBoosterItem(i));
            }
            //end Model
        }

        // The open event fires even when no level or data is set.
        EventManager.TriggerEvent("OnOpenPlayLevelPanel");
    }

    /// <summary>
    /// The cast uses as, so data that is not LevelData becomes null and OnPresent then skips the
    /// level setup.
    /// </summary>
    public override void SetData<T>(T data)
    {
        this.data = data as LevelData;
    }
}
