using UnityEngine;

/// <summary>
/// What the shop shows and sells: boosters and bonus items.
/// </summary>
public interface IShopItem
{
	Sprite GetShopSprite();
	string GetShopDescription();
	string GetShopName();
	int GetShopCost();
	int GetShopAmount();
	bool BuyShopItem();
}
