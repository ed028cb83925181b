/*
 * Wraps one store product, identified by the serialized id, so callers can start a purchase and
 * read its localized price through the UnityIAPManager singleton. Buy stores a single callback and
 * subscribes both result listeners. Whichever result event first arrives for this product reports
 * true or false and unsubscribes both listeners, so each purchase attempt delivers one result.
 */
using UnityEngine.Events;
using UnityEngine.Purchasing;

using UnityEngine;
using LandeLor;
using System;

[CreateAssetMenu(menuName = "LandeLor/IAP/IAPProduct")]
public class IAPProduct : ScriptableObject
{
    [SerializeField]	string	id;
	[SerializeField]	ProductType	type;

	Action<bool> purchaseCallback;

	public string ID { get { return id; } }
	public ProductType TYPE { get { return type; } }

	/// <summary>
	/// Only one pending callback is held, so a second Buy before a result replaces the first
	/// callback.
	/// </summary>
	public void Buy( Action<bool> callback )
	{
		purchaseCallback	= callback;
		Manager<UnityIAPManager>.Instance.onPurchaseFailed.AddListener( OnPurchaseFailedListener );
		Manager<UnityIAPManager>.Instance.onPurchaseCompleted.AddListener( OnPurchaseCompletedListener );
		Manager<UnityIAPManager>.Instance.BuyProduct( Manager<UnityIAPManager>.Instance.GetProductWithID( ID ) );
	}

	private void OnPurchaseFailedListener( Product product )
	{
		// Events for other products are ignored, and both listeners stay in place until this
		// product's result arrives.
		if( Manager<UnityIAPManager>.Instance.AreProductsEqual( product, Manager<UnityIAPManager>.Instance.GetProductWithID( ID ) ) )
		{
			purchaseCallback.Invoke( false );
			Manager<UnityIAPManager>.Instance.onPurchaseFailed.RemoveListener( OnPurchaseFailedListener );
			Manager<UnityIAPManager>.Instance.onPurchaseCompleted.RemoveListener( OnPurchaseCompletedListener );
		}
	}

	private void OnPurchaseCompletedListener( Product product )
	{
		if( Manager<UnityIAPManager>.Instance.AreProductsEqual( product, Manager<UnityIAPManager>.Instance.GetProductWithID( ID ) ) )
		{
			purchaseCallback.Invoke( true );
			Manager<UnityIAPManager>.Instance.onPurchaseFailed.RemoveListener( OnPurchaseFailedListener );
			Manager<UnityIAPManager>.Instance.onPurchaseCompleted.RemoveListener( OnPurchaseCompletedListener );
		}
	}
    
	/// <summary>
	/// Returns false and leaves localizedPrice empty when the manager finds no product for ID;
	/// otherwise returns true with the store's localized price text.
	/// </summary>
	public bool GetLocalizedPriceString( out string localizedPrice )
	{
		localizedPrice = string.Empty;
		Product product = Manager<UnityIAPManager>.Instance.GetProductWithID( ID );
		if( product != null )
		{
			localizedPrice = product.metadata.localizedPriceString;
			return true;
		}
		else
			return false;
	}
    
}
