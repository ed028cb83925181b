/*
 * Relays the cheat panel's buttons as named game events or as a reload of the level scene, and
 * ignores them while input is disabled. OnEnable attaches one listener to each button. OnPresent
 * then keeps bInputEnabled in step with the HUD view model's flag, so the HUD decides when the
 * cheats may act.
 */
using LandeLor.ReactiveUI;
using UniRx;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using LandeLor;
using Match3Framework;

[CreateAssetMenu(menuName = "Game/MVVM/VM_LevelCheats")]
// VM_LevelCheats
public class VM_LevelCheats : ViewModel
{
	/// <summary>
	/// Must be assigned before OnPresent runs, because OnPresent subscribes to this view model's
	/// input flag.
	/// </summary>
	public VM_LevelHUD levelHUDVM;

    // input enabled ==============================	
    [HideInInspector] public BoolReactiveProperty bInputEnabled = new BoolReactiveProperty(true);

    // buttons
    [HideInInspector] public ButtonEvent onShuffle = new ButtonEvent();
    [HideInInspector] public ButtonEvent onRestart = new ButtonEvent();
    [HideInInspector] public ButtonEvent onWin3 = new ButtonEvent();
    [HideInInspector] public ButtonEvent onWin2 = new ButtonEvent();
    [HideInInspector] public ButtonEvent onWin1 = new ButtonEvent();
    [HideInInspector] public ButtonEvent onWinAndQuit = new ButtonEvent();
    [HideInInspector] public ButtonEvent onLose = new ButtonEvent();
    // ======================================================================

	protected override void OnEnable()
	{
		base.OnEnable();
        
        onShuffle.AddListener((b) =>
        {
            if(bInputEnabled.Value)
                EventManager.TriggerEvent("OnShuffleField");
        });
        onRestart.AddListener((b) =>
        {
            if(bInputEnabled.Value)
                Manager<SceneLoader>.Instance.LoadScene(Config.Instance.match3Data.levelScene.scenePath, LoadSceneMode.Single);
        });
        onWin1.AddListener((b) =>
        {
            if(bInputEnabled.Value)
                EventManager.TriggerEvent("CHEAT_WIN1");
        });
        onWin2.AddListener((b) =>
        {
            if(bInputEnabled.Value)
                EventManager.TriggerEvent("CHEAT_WIN2");
        });
        onWin3.AddListener((b) =>
        {
            if(bInputEnabled.Value)
                EventManager.TriggerEvent("CHEAT_WIN3");
        });
        onLose.AddListener((b) =>
        {
            if(bInputEnabled.Value)
                EventManager.TriggerEvent("CHEAT_LOSE");
        });
        onWinAndQuit.AddListener((b) =>
        {
            if(bInputEnabled.Value)
                EventManager.TriggerEvent("CHEAT_WIN_AND_QUIT");
        });
	}

	public override void OnPresent()
	{
		base.OnPresent();

        // AddToDisposables registers the subscription with this view model's disposables, so the
        // mirror of the HUD flag is tracked along with them.
        AddToDisposables(levelHUDVM.bInputEnabled.Subscribe((x) => {
            bInputEnabled.Value = x;
        }));
	}
}
