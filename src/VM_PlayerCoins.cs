/*
 * Mirrors the saved coin total into a bound property and opens the shop's coin screen when the
 * counter is clicked.
 */
using UnityEngine;
using LandeLor;
using LandeLor.ReactiveUI;
using UniRx;
using UnityEngine.Events;

[CreateAssetMenu(menuName = "Game/MVVM/VM_PlayerCoins")]
public class VM_PlayerCoins : ViewModel
{
    [HideInInspector]
    public IntReactiveProperty numCoins;
    [HideInInspector]
    public ButtonEvent
        onNumCoins;

    protected override void OnEnable()
    {
        base.OnEnable();

        onNumCoins.AddListener(x =>
        {
            VM_Shop.Instance.ShowCoinsGUI();
        });
    }

    public override void OnPresent()
    {
        base.OnPresent();

        // Each presentation subscribes anew and hands the subscription to AddToDisposables.
        AddToDisposables(
            MyGameSettings.Instance.coins.Subscribe(x =>
                numCoins.Value = x
             ));
    }
}
