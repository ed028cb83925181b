/*
 * Shows the player's lives, the refill price and a countdown to the next life, and refills lives
 * for coins. In play mode it creates a hidden, persistent object whose SimpleTicker calls back on
 * every physics step. Each callback advances lives over time and refreshes the countdown text.
 */
using UnityEngine;
using UnityEngine.UI;
using LandeLor;
using LandeLor.ReactiveUI;
using UniRx;
using UnityEngine.Events;

[CreateAssetMenu(menuName = "Game/MVVM/VM_PlayerLives")]
public class VM_PlayerLives : ViewModel
{
    [HideInInspector]
    public IntReactiveProperty numLives;
    [HideInInspector]
    public StringReactiveProperty timeTillNextLife;
    [HideInInspector]
    public ButtonEvent
        onNumLives,
        onRefillLives;
    [HideInInspector]
    public BoolReactiveProperty bCanBuy;
    [HideInInspector]
    public IntReactiveProperty refillLivesPrice;
    [HideInInspector]
    public GameObjectReactiveProperty panel;
    public SoundType soundType_refill;

    protected override void OnEnable()
    {
        base.OnEnable();

        // Guarded so that no ticker object is created when the asset is enabled outside play mode.
        if (Application.isPlaying)
        {

            onRefillLives.AddListener(RefillLivesListener);

            GameObject go = new GameObject();
            go.hideFlags = HideFlags.HideInHierarchy;
            DontDestroyOnLoad(go);
            go.AddComponent<SimpleTicker>();
            go.GetComponent<SimpleTicker>().onFixedUpdate = OnFixedUpdate;
        }
    }

    public override void OnPresent()
    {
        base.OnPresent();

        refillLivesPrice.Value = MyGameSettings.Instance.fullLivesPrice;

        AddToDisposables(
            MyGameSettings.Instance.lives.Subscribe(x =>
                {
                    numLives.Value = x;
                    // Refill is offered only while lives are below livesMax: 3 of 5 allows buying,
                    // and 5 of 5 does not.
                    bCanBuy.Value = x < MyGameSettings.Instance.livesMax;
                }
             ));
    }

    void OnFixedUpdate()
    {
        MyGameSettings.Instance.UpdateLivesWithTime();
        timeTillNextLife.Value = MyGameSettings.Instance.GetStringTimeTillNextLife();
    }

    void RefillLivesListener(Button but)
    {
        // Without enough coins the shop's coin screen opens instead, and nothing is deducted.
        if (MyGameSettings.Instance.coins.Value >= MyGameSettings.Instance.fullLivesPrice)
        {
            MyGameSettings.Instance.coins.Value -= MyGameSettings.Instance.fullLivesPrice;
            soundType_refill.Play();
            MyGameSettings.Instance.RefillLives();
        }
        else
            VM_Shop.Instance.ShowCoinsGUI();
    }
}

/// <summary>
/// Forwards each physics step to onFixedUpdate, which must be assigned before the first FixedUpdate
/// runs.
/// </summary>
public class SimpleTicker : MonoBehaviour
{
    public float time;
    public System.Action onFixedUpdate;
    void FixedUpdate()
    {
        onFixedUpdate();
    }
}
