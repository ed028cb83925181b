/*
 * Collects public actions and boolean queries for map-screen tutorials and events. They drive a
 * HelperCursor and a mask, unlock characters and items, grant chapter rewards, select levels, and
 * lift UI objects above others by adding a Canvas. Progress is read from and written to the
 * MyGameSettings singleton, and the character unlock and chapter reward methods save through
 * SaveGameManager afterwards. Left clicks are rebroadcast as OnMouseDown through EventManager.
 * Booster items on screen are found by searching ContextProviders whose context is a VM_Booster
 * wrapping the item.
 */
using UnityEngine;
using UnityEngine.UI;
using LandeLor;
using LandeLor.ReactiveUI;
using System.Collections.Generic;
using Match3Framework;
using UniRx;
using System;
using Match3Framework.Components;

public class MapEventsHelperObject : MonoBehaviour
{
    [SortingLayer]
    public int topSortingLayer;
    [SortingLayer]
    public int defaultSortingLayer;
    /// <summary>
    /// The sorting layer given to highlighted UI canvases.
    /// </summary>
    [SortingLayer]
    public int defaultGUISortingLayer;

    public HelperCursor helperCursor;
    public GameObject mask;

    public VM_Dialogue dialogueVM;
    public VM_Character characterVM;

    void Awake()
    {
        // Starts with the cursor hidden and the mask off, whatever their state in the scene.
        helperCursor.Hide();
        mask.SetActive(false);
    }

    void LateUpdate()
    {
        // Checked in LateUpdate, so the event fires after the Update calls of this frame's other
        // components.
        if (Input.GetMouseButtonDown(0))
        {
            EventManager.TriggerEvent("OnMouseDown");
        }
    }



    /////////////////////////////////////////////////////////
    /// Mask - - - - - - - - - - - - - - - - - - - - - - - 

    /// Назначает состояние активности сложной маске которая обычняо включается когда появляготся новый элемент что бы затемнить весь экран кроме элемента и запретить на него нажимать
    public void Mask_SetActive(bool value)
    {
        mask.SetActive(value);
    }



    /////////////////////////////////////////////////////////
    /// HelperCuror - - - - - - - - - - - - - - - - - - - - - - - 

    public void Cursor_PointAtGameObject(UnityEngine.Object gameObject, bool bRightSide)
    {
        // The object is cast to GameObject, and bRightSide picks which pointing animation
        // HelperCursor plays.
        helperCursor.PointAt((gameObject as GameObject).transform.position, bRightSide);
    }

    public void Cursor_PointAtBoosterItem(BoosterItem item, bool bRightSide)
    {
        // Nothing happens when no on-screen booster view wraps this item.
        var itemGameObject = FindBoosterItem(item);

        if (itemGameObject != null)
        {
            Cursor_PointAtGameObject(itemGameObject, bRightSide);
        }
    }

    public void Cursor_Hide()
    {
        helperCursor.Hide();
    }



    /////////////////////////////////////////////////////////
    /// Character Unlock - - - - - - - - - - - - - - - - - -

    public void UnlockAndShowCharacter(GameCharacter character)
    {
        // The flag is set before the reward GUI opens and the save runs, so the saved state
        // includes the unlock.
        character.bUnlocked = true;
        VM_Shop.Instance.ShowHeroRewardGUI(character);
        SaveGameManager.Save(null);
    }

    /// <summary>
    /// Adds random booster & bonus. Add coins
    /// </summary>
    public void AddRandomRewardAndShowIt()
    {
        // Only unlocked boosters are candidates. With none, no booster is granted and null is
        // passed to the GUI.
        List<BoosterItem> availableBoosterItems = new List<BoosterItem>();
        for (int i = 0; i < GenericCollectionSigleton<MyGameSettings>.Instance.boosterItems.Length; ++i)
        {
            if (GenericCollectionSigleton<MyGameSettings>.Instance.boosterItems[i].bUnlocked.Value == true)
            {
                availableBoosterItems.Add(GenericCollectionSigleton<MyGameSettings>.Instance.boosterItems[i]);
            }
        }

        // Integer Random.Range excludes its upper bound, so each candidate is equally likely; with
        // 3 candidates, index 0, 1 or 2 is chosen.
        BoosterItem receivedBoosterItem = availableBoosterItems.Count > 0 ? availableBoosterItems[UnityEngine.Random.Range(0, availableBoosterItems.Count)] : null;

        // Increase reward item by predefined amount
        if (receivedBoosterItem != null)
        {
            receivedBoosterItem.amount.Value += GenericCollectionSigleton<MyGameSettings>.Instance.boosterAmountChapterReward;
        }

        // Add random bonus
        List<BonusItem> availableBonusItems = new List<BonusItem>();
        for (int i = 0; i < GenericCollectionSigleton<MyGameSettings>.Instance.bonusItems.Length; ++i)
        {
            if (GenericCollectionSigleton<MyGameSettings>.Instance.bonusItems[i].bUnlocked.Value == true)
            {
                availableBonusItems.Add(GenericCollectionSigleton<MyGameSettings>.Instance.bonusItems[i]);
            }
        }

        // Same selection as for boosters, drawn from the unlocked bonus items.
        BonusItem receivedBonusItem = availableBonusItems.Count > 0 ? availableBonusItems[UnityEngine.Random.Range(0, availableBonusItems.Count)] : null;

        // Increase reward item by predefined amount
        if (receivedBonusItem != null)
        {
            receivedBonusItem.amount.Value += GenericCollectionSigleton<MyGameSettings>.Instance.bonusAmountChapterReward;
        }

        // Add coins if any
        GenericCollectionSigleton<MyGameSettings>.Instance.coins.Value += GenericCollectionSigleton<MyGameSettings>.Instance.coinsAmountChapterReward;
        // The coin reward is always added and shown, even when neither item list had candidates.
        // The GUI receives the configured amounts together with possibly null items.
        VM_Shop.Instance.ShowBoosterRewardGUI(receivedBoosterItem, GenericCollectionSigleton<MyGameSettings>.Instance.boosterAmountChapterReward, receivedBonusItem, GenericCollectionSigleton<MyGameSettings>.Instance.bonusAmountChapterReward, GenericCollectionSigleton<MyGameSettings>.Instance.coinsAmountChapterReward);
        SaveGameManager.Save(null);
    }

    /// <summary>
    /// Adds coins with no save, unlike the reward methods.
    /// </summary>
    public void AddCoins(int coins)
    {
        GenericCollectionSigleton<MyGameSettings>.Instance.coins.Value += coins;
    }

    public void ShowLevelSelectionGUI(int level)
    {
        // Maps the global level to its episode-local index and sets the current level. It then
        // loads "Level_<n>" as that level's data and fires OnLevelSelection, so listeners can rely
        // on both being ready.
        VM_Episode episodeVM = VM_Episode.GetEpisodeFromLevel(level);
        VM_Level.current = episodeVM.GetLevel(episodeVM.GetLocalLevelNum(level));
        VM_Level.current.levelData = Config.Instance.match3Data.levelDataManager.LoadLevelData<LevelData>("Level_" + level);
        EventManager.TriggerEvent("OnLevelSelection");
    }

    public void LockCharacter(GameCharacter character)
    {
        characterVM.LockCharacter(character);
    }

    public void UnlockCharacter()
    {
        characterVM.UnlockCharacter();
    }

    // Отмечаем награду как забранную
    public void MarkRewardAsTaken()
    {
        // The key uses the current top level, the same key IsRewardRequired checks, so after this
        // call that query returns false for this top level.
        TutorialsManager.Instance.MarkAsCompleted("Reward_" + GenericCollectionSigleton<MyGameSettings>.Instance.topLevel);
    }



    /////////////////////////////////////////////////////////
    /// GUI - - - - - - - - - - - - - - - - - - - - - - - - 

    public void HideGUIElement(GameObject element)
    {
        if (element != null)
        {
            element.SetActive(false);
        }
    }

    public void ShowGUIElement(GameObject element)
    {
        if (element != null)
        {
            element.SetActive(true);
        }
    }

    public void FindAndPointAtLevel(int level)
    {
        // Points at the right side of the first button whose VM_Level global number equals level.
        // If no button matches, it logs an error.
        LevelButtonController[] levelButtonControllers = FindObjectsOfType<LevelButtonController>();
        for (int i = 0; i < levelButtonControllers.Length; ++i)
        {
            VM_Level vm = ContextProvider.GetContext(levelButtonControllers[i].gameObject.transform) as VM_Level;
            if (vm.globalNum.Value == level)
            {
                Cursor_PointAtGameObject(levelButtonControllers[i].gameObject, true);
                return;
            }
        }

        Debug.LogError(this + " FindHighlightAndPointAtLevel level controller not found");
    }

    public void MoveScrollCanvasToZero()
    {
        VM_Episode.current.MoveContentToZero();
    }

    public void SetGUIImage(GameObject item, Sprite sprite)
    {
        // Does nothing when the object, its Image or the sprite is missing.
        if (item == null || item.GetComponent<Image>() == null || sprite == null)
        {
            return;
        }

        item.GetComponent<Image>().sprite = sprite;
    }

    public void UnlockGameCharacter(GameCharacter character)
    {
        // Sets only the flag, with no reward GUI and no save, unlike UnlockAndShowCharacter.
        character.bUnlocked = true;
    }

    public void UnlockBonusItem(BonusItem item)
    {
        // The amount is set to 3, replacing any existing count rather than adding to it.
        item.bUnlocked.Value = true;
        item.amount.Value = 3;
    }

    public void UnlockBoosterItem(BoosterItem item)
    {
        // Like bonus items, the count is set to 3, not increased.
        item.bUnlocked.Value = true;
        item.amount.Value = 3;
    }



    /////////////////////////////////////////////////////////
    /// GUI - - - - - - - - - - - - - - - - - - - - - - - -

    public void ShowDailyReward()
    {
        GenericCollectionSigleton<MyGameSettings>.Instance.ShowDailyReward();
    }

    public void ShowRateUsPanel()
    {
        GenericCollectionSigleton<MyGameSettings>.Instance.ShowRateUsMessage();
    }



    /////////////////////////////////////////////////////////
    /// Monitoring - - - - - - - - - - - - - - - - - - - - 

    public bool CurrentLevelIs(int num)
    {
        // Returns false while no level is selected.
        if (VM_Level.current == null)
        {
            return false;
        }

        return VM_Level.current.globalNum.Value == num;
    }

    public bool GameCharacterIs(GameCharacter character)
    {
        return GenericCollectionSigleton<MyGameSettings>.Instance.gameCharacter == character;
    }

    public bool GameCharacterIsNotUnlocked(GameCharacter character)
    {
        return !character.bUnlocked;
    }

    public bool TopLevelIs(int num)
    {
        return GenericCollectionSigleton<MyGameSettings>.Instance.topLevel == num;
    }

    public bool TopLevelIsBiggerThan(int num)
    {
        return GenericCollectionSigleton<MyGameSettings>.Instance.topLevel > num;
    }

    public bool IsRewardRequired()
    {
        // There is no reward below top level 20. From 20 on, a reward is due when topLevel - 1 is
        // a multiple of 20 and its Reward_ key is not marked complete. For example, 21, 41 and 61
        // qualify, while 20 and 40 do not.
        if (GenericCollectionSigleton<MyGameSettings>.Instance.topLevel < 20)
        {
            return false;
        }

        if ((GenericCollectionSigleton<MyGameSettings>.Instance.topLevel - 1) / 20f == Mathf.Floor((GenericCollectionSigleton<MyGameSettings>.Instance.topLevel - 1) / 20f))
        {
            if (!TutorialsManager.Instance.IsCompleted("Reward_" + GenericCollectionSigleton<MyGameSettings>.Instance.topLevel))
            {
                return true;
            }
            return false;
        }

        return false;
    }

    public bool IsOutOfLives()
    {
        // Zero or negative lives count as out of lives.
        return GenericCollectionSigleton<MyGameSettings>.Instance.lives.Value <= 0;
    }

    public bool BonusItemIsNotUnlocked(BonusItem item)
    {
        return !item.bUnlocked.Value;
    }

    public bool BoosterItemIsNotUnlocked(BoosterItem item)
    {
        return !item.bUnlocked.Value;
    }

    public bool IsNewDayRewardRequired()
    {
        return GenericCollectionSigleton<MyGameSettings>.Instance.bDailyRewardRequired;
    }

    public bool IsRateUsRequired()
    {
        return GenericCollectionSigleton<MyGameSettings>.Instance.bRateUsRequired;
    }



    /////////////////////////////////////////////////////////
    /// Highlight & Dehighlight attached Canvases & GraphicRaycasters - - - - - - - - - - - - - - - - - - - - 

    public void HighlightUIGameObject(UnityEngine.Object gameObject)
    {
        // A Canvas with overrideSorting draws this object at order 99 on the GUI layer, above its
        // parent canvas. The added GraphicRaycaster keeps it receiving clicks.
        Canvas canvas = (gameObject as GameObject).AddComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingLayerID = defaultGUISortingLayer;
        canvas.sortingOrder = 99;
        (gameObject as GameObject).AddComponent<GraphicRaycaster>();
    }

    public void DehighlightUIGameObject(UnityEngine.Object gameObject)
    {
        // Removes the raycaster before the Canvas it depends on. Destroy takes effect at the end
        // of the frame.
        GraphicRaycaster graphicRaycaster = (gameObject as GameObject).GetComponent<GraphicRaycaster>();
        if (graphicRaycaster != null)
        {
            Destroy(graphicRaycaster);
        }

        Canvas canvas = (gameObject as GameObject).GetComponent<Canvas>();
        if (canvas != null)
        {
            Destroy(canvas);
        }
    }

    public void HighlightBoosterItem(BoosterItem item)
    {
        var itemGameObject = FindBoosterItem(item);

        if (itemGameObject != null)
        {
            HighlightUIGameObject(itemGameObject);
        }
    }

    public void DehighlightBoosterItem(BoosterItem item)
    {
        var itemGameObject = FindBoosterItem(item);

        if (itemGameObject != null)
        {
            DehighlightUIGameObject(itemGameObject);
        }
    }

    private GameObject FindBoosterItem(BoosterItem item)
    {
        // Scans every active ContextProvider on each call and returns the first whose VM_Booster
        // wraps this item, or null.
        ContextProvider[] contextProviders = FindObjectsOfType<ContextProvider>();
        for (int i = 0; i < contextProviders.Length; ++i)
        {
            if (contextProviders[i].context is VM_Booster && (contextProviders[i].context as VM_Booster).data == item)
            {
                return contextProviders[i].gameObject;
            }
        }

        return null;
    }
}
