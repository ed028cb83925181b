/*
 * Defines a booster asset that can be bought, selected and spent, with its owned count, unlock
 * flag and selection flag held as reactive properties. Buying takes coins from the global
 * settings, adds the pack size to the count and saves the game. Selecting toggles the flag only
 * when the booster is unlocked and in stock; otherwise it clears the flag or opens the shop for
 * this item. Subclasses implement Activate, and Serialize, Deserialize and Reset cover only the
 * count and the unlock flag, keyed by asset name.
 */
using System;
using LandeLor;
using UniRx;
using UnityEngine;
using Match3Framework;
using SmartLocalizationExtension;

public abstract class BoosterItem : ScriptableObject, IShopItem {
    public BoolReactiveProperty bUnlocked;
    public BoolReactiveProperty bSelected;
    public IntReactiveProperty amount;
    public SpriteReactiveProperty sprite;
    public Sprite shopSprite;
    public LocalizedString shopDescription;
    public LocalizedString shopName;
    public int shopCost;
    public int shopAmount;

    public abstract float Activate(float delay);

    #region IShopItem implementation

    public Sprite GetShopSprite() {
        return shopSprite;
    }

    public string GetShopDescription() {
        return shopDescription;
    }

    public string GetShopName() {
        return shopName;
    }

    public int GetShopCost() {
        return shopCost;
    }

    public int GetShopAmount() {
        return shopAmount;
    }

    public bool BuyShopItem() {
        // Equal coins are enough: with 100 coins and a cost of 100 the purchase goes through and
        // leaves 0.
        if(MyGameSettings.Instance.coins.Value < shopCost) {
            return false;
        }
        
        MyGameSettings.Instance.coins.Value -= shopCost;
        amount.Value += shopAmount;
        SaveGameManager.Save();
        return true;
    }

    #endregion

    #region public

    public void Select() {
        if(!bUnlocked.Value) {
            bSelected.Value = false;
            return;
        }

        if(amount.Value <= 0) {
            Debug.Log(this + " amount <=0. Show Shop?");
            VM_Shop.Instance.ShowShopItemGUI(this);
        } else {
            // Toggling lets a second tap deselect; the selection flag is neither serialized nor
            // reset.
            bSelected.Value = !bSelected.Value;
        }
    }

    public BoosterItemSaveData Serialize() {
        return new BoosterItemSaveData{
            name = this.name,

            amount = amount.Value,

            bUnlocked = bUnlocked.Value,
        };
    }

    public void Deserialize(BoosterItemSaveData data) {
        amount.Value = data.amount;

        bUnlocked.Value = data.bUnlocked;
    }

    public void Reset() {
        amount.Value = default(int);

        bUnlocked.Value = default(bool);
    }

    #endregion
}

[Serializable]
public class BoosterItemSaveData {
    public string name;

    public int amount;

    public bool bUnlocked;
}
