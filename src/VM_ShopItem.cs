/*
 * Base view model for a buyable shop entry. On enable it wires the buy button to the virtual Buy,
 * which does nothing here and which subclasses override.
 */
using LandeLor.ReactiveUI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Advertisements;

public abstract class VM_ShopItem : LandeLor.ReactiveUI.ViewModel
{
	public float							price;
	public string							units;

	[HideInInspector]
	public ButtonEvent						onBuy;

	protected override void OnEnable()
    {
		base.OnEnable();

		onBuy.AddListener( (x)=>{ Buy(); });
	}

	public override void OnPresent ()
	{
		base.OnPresent ();
	}

	public virtual void Buy()
	{

	}

	protected VM_ShopItem()
	{
	}
}
