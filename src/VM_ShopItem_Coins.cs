/*
 * Shop entry that sells a coin pack as an in-app purchase. When presented, it shows the store's
 * localized price, or the configured price with two decimals and units. A successful purchase adds
 * the coins, saves, and opens the collected-coins panel.
 */
using LandeLor.ReactiveUI;
using LandeLor;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

[CreateAssetMenu(menuName="Game/MVVM/VM_ShopItem_Coins")]
public class VM_ShopItem_Coins : VM_ShopItem
{
	public IntReactiveProperty				coins				= new IntReactiveProperty();
	[HideInInspector]
	public StringReactiveProperty			realPrice			= new StringReactiveProperty();

	public IAPProduct 		product;

	public override void OnPresent ()
	{
		base.OnPresent ();

		string localizedPrice = string.Empty;
		if( product.GetLocalizedPriceString(out localizedPrice ) )
		{
			realPrice.Value = localizedPrice;
		}
		else
		{
			realPrice.Value = price.ToString("F2") + " " + units;
		}

	}

    public override void Buy()
    {
		base.Buy();

		product.Buy( (x)=>{
			if(x)
			{
				GenericCollectionSigleton<MyGameSettings>.Instance.coins.Value += coins.Value;

				SaveGameManager.Save();

				VM_Shop.Instance.ShowCollectedCoinsGUI( coins.Value );
			}
		});
    }
}
