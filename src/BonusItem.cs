/*
 * Player-usable bonus items kept as ScriptableObjects with reactive state. Select either puts the
 * board into a targeting mode or, when none are left, opens the shop. WaitForInput then polls each
 * frame for a click on a cell and hands that cell to the subclass's Activate. Buying deducts coins
 * and saves, and Serialize and Deserialize copy the unlock flag and the amount to and from
 * BonusItemSaveData.
 */
using UnityEngine;
using UniRx;
using LandeLor;
using Match3Framework.Core;
using Match3Framework;

[System.Serializable]
public class BonusItemSaveData
{
    public bool bUnlocked;
    public string name;
    public int amount;


}

public abstract class BonusItem : ScriptableObject, IShopItem
{
    public BoolReactiveProperty bUnlocked;
    public IntReactiveProperty amount;
    public BoolReactiveProperty bSelected;
    public SpriteReactiveProperty sprite;
    public SpriteReactiveProperty spriteSelected;

    public Sprite shopSprite;
    public SmartLocalizationExtension.LocalizedString shopDescription;    
    public SmartLocalizationExtension.LocalizedString shopName;
    public int shopCost;
    public int shopAmount;

    protected abstract void Activate(ActiveCell cell);

    public Sprite GetShopSprite()
    {
        return shopSprite;
    }

    public string GetShopDescription()
    {
        return shopDescription;
    }

    public string GetShopName()
    {
        return shopName;
    }

    public int GetShopCost()
    {
        return shopCost;
    }
    public int GetShopAmount()
    {
        return shopAmount;
    }

    public bool BuyShopItem()
    {
        // With 100 coins, shopCost 30 and shopAmount 3, coins drop to 70 and amount rises by 3;
        // with fewer coins than shopCost, nothing changes and false is returned.
        if (LandeLor.GenericCollectionSigleton<MyGameSettings>.Instance.coins.Value< shopCost)
            return false;
        LandeLor.GenericCollectionSigleton<MyGameSettings>.Instance.coins.Value -= shopCost;
        amount.Value += shopAmount;
        SaveGameManager.Save(null);
        return true;
    }

    public void Select()
    {
        // A locked item ignores selection entirely and does not open the shop.
        if (bUnlocked.Value == false)
            return;
        if (amount.Value > 0)
        {
            Debug.Log(this + " selected");
            bSelected.Value = true;
            // Input and systems stay disabled until Deselect, which BonusItem_ClusterBomb and
            // BonusItem_UFO call from Activate.
            FieldController.Instance.DisableInput();
            FieldController.Instance.DisableSystems();
            LandeLor.EventManager.TriggerEvent("OnBonusItemSelected");
            FieldController.Instance.onUpdate += WaitForInput;
        }
        else
        {
            Debug.Log(this + " amount<=0. Show shop? ");
            VM_Shop.Instance.ShowShopItemGUI(this);
        }
    }

    public void Deselect()
    {
        bSelected.Value = false;
        FieldController.Instance.EnableInput();
        FieldController.Instance.EnableSystems();
        // Removing WaitForInput has no effect when it is not subscribed.
        FieldController.Instance.onUpdate -= WaitForInput;
    }

    virtual protected void WaitForInput()
    {
        if (Input.GetMouseButtonDown(0) == true)
        {
            // The mouse position goes to world space and then into the field's local space, where
            // GetActiveCell looks up the cell; a click off the board gives null and the item keeps
            // waiting.
            ActiveCell activatedCell = FieldController.Instance.GetField().GetActiveCell(
                FieldController.Instance.GetField().ParentTransform.InverseTransformPoint(
                            Camera.main.ScreenToWorldPoint(Input.mousePosition)));
            if (activatedCell != null)
            {
                //Do activation
                FieldController.Instance.onUpdate -= WaitForInput;
                bSelected.Value = false;
                Activate(activatedCell);
            }
        }        
    }

    public BonusItemSaveData Serialize()
    {
        // name is the asset name; Deserialize does not read it.
        return new BonusItemSaveData() { name = this.name, amount = this.amount.Value,
            bUnlocked = this.bUnlocked.Value };
    }

    public void Deserialize(BonusItemSaveData data)
    {
        this.amount.Value = data.amount;
        this.bUnlocked.Value = data.bUnlocked;
    }

    public void Reset()
    {
        // bSelected is left unchanged.
        amount.Value = 0;
        bUnlocked.Value = false;
    }
}
