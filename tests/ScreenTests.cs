/*
 * End-to-end tests of the example game's screens. Each test starts at the title and presses
 * buttons by object name through Host, waiting frames for animations and scene loads. It then
 * checks visible texts, button states and the values held in MyGameSettings. ScreenTest supplies
 * the shared steps: starting play, pressing and settling, winning a level with a cheat, and saving
 * then restarting to see what a new start restores. Tests that need a later day or a due prompt
 * move saved dates back before reopening, so time-based rewards, lives and prompts are reached
 * without waiting.
 */
using System;
using System.Linq;
using Example;
using LandeLor;
using LandeLor.ReactiveUI;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The screens around the levels, played through the example's title, map and shop scenes.
public abstract class ScreenTest : GameTest
{
    protected static MyGameSettings Settings { get { return MyGameSettings.Instance; } }

    /// <summary>
    /// Presses PlayButton, then waits 60 frames and settles so the map is up before the caller
    /// checks it.
    /// </summary>
    protected static void Play()
    {
        Host.Press("PlayButton");
        Host.Frames(60);
        Host.Settle();
    }

    /// <summary>
    /// Settles after the presses so that any panel they open is shown before the next check.
    /// </summary>
    protected static void Press(string name, int n = 1) { Host.Press(name, n); Host.Settle(); }

    // Plays the level of that map button (a click closes a tutorial line) and wins it with the
    // level cheat, back on the map (where its canvases start after a second, unless the player
    // does not stay).
    protected static void Win(string level, bool stay = true)
    {
        Press(level);
        Press("PlayLevel");
        Host.Frames(120);
        Host.Run("key Mouse0");
        // The 300 frames give the result screen time to appear before Continue is pressed.
        Press("Cheat_onWin3");
        Host.Frames(300);
        Press("Continue");
        // Without stay, the test goes on right after Continue, before the map's canvases start.
        if (!stay) return;
        Host.Frames(200);
        Host.Settle();
    }

    // Saves, closes and starts the game again, a day later as far as the save is concerned when
    // the test has aged one of its dates.
    protected void Reopen()
    {
        SaveGameManager.Save();
        Restart();
        // Extra frames after Play give panels due on this start time to appear.
        Play();
        Host.Frames(60);
        Host.Settle();
    }

    protected static bool Shown(string name) { return GameObject.Find(name) != null; }

    // The tutorials' dialogue and the helper cursor of the map or the level.
    protected static VM_Dialogue Dialogue { get { return Resources.Load<VM_Dialogue>("ViewModels/VM_Dialogue"); } }
    protected static GameObject Cursor
    {
        get
        {
            // On the map the cursor comes from MapEventsHelperObject; otherwise, as in a level,
            // from TutorialsHelperObject.
            var map = UnityEngine.Object.FindObjectOfType<MapEventsHelperObject>();
            return (map != null ? map.helperCursor : UnityEngine.Object.FindObjectOfType<TutorialsHelperObject>().helperCursor).gameObject;
        }
    }

    // The text of an object, or of the child of an object ("Level1/Rating").
    protected static string Text(string name)
    {
        // The first part is found anywhere and the second only under it, so a child name shared by
        // many buttons, such as Number, resolves to the right one.
        var part = name.Split('/');
        var t = GameObject.Find(part[0]).transform;
        return (part.Length > 1 ? t.Find(part[1]) : t).GetComponent<Text>().text;
    }
}

public class TitleAndMapTests : ScreenTest
{
    [Fact]
    public void TitleLoadsThenPlayOpensTheFurthestChapterAndHandlesTheDailyLogin()
    {
        // bFirstTime is a private static of VM_Title, set to true by reflection so the title runs
        // as on a first start.
        typeof(VM_Title).GetField("bFirstTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, true);
        Manager<SceneLoader>.Instance.LoadScene(Scenes.Title);
        Host.Settle();
        // The loading bar must be full once the title has settled.
        Assert.Equal(1f, GameObject.Find("LoadingBar").GetComponent<Slider>().normalizedValue);

        Play();
        Assert.Equal("VM_Episode1", VM_Episode.current.name);
        // A new save starts at top level 1 with 500 coins and 5 lives, with no daily reward due.
        Assert.Equal(new[] { 1, 500, 5 }, new[] { Settings.topLevel, Settings.coins.Value, Settings.lives.Value });
        Assert.False(Settings.bDailyRewardRequired);

        // Top level 5 lies in the second chapter, and a last login a day old makes the daily
        // reward due; saving before Restart carries both into the new start.
        Settings.topLevel = 5;
        Settings.lastLoginDate = DateTime.Now.AddDays(-1);
        SaveGameManager.Save();
        Restart();
        Play();
        Assert.Equal("VM_Episode2", VM_Episode.current.name);
        Assert.True(Settings.bDailyRewardRequired);
        // Button Level1 of the second chapter shows 5, so level numbers run on across chapters.
        Assert.Equal("5", Text("Level1/Number"));
    }

    [Fact]
    public void MapLevelsChaptersAndTheLevelPanel()
    {
        Play();
        // At the start only level 1 is open and the next chapter is locked.
        Assert.True(GameObject.Find("Level1").GetComponent<Button>().interactable);
        Assert.False(GameObject.Find("Level2").GetComponent<Button>().interactable);
        Assert.False(GameObject.Find("NextChapter").GetComponent<Button>().interactable);

        Press("Level1");
        Assert.Equal("1", Text("LevelNum"));
        Assert.Equal(3, GameObject.Find("Boosters").transform.childCount);
        Press("ClosePlayLevel");
        Assert.False(Shown("PlayLevelPanel"));

        // Unlocking all episodes must give level 4 a rating of 2 and open the next chapter.
        Press("Cheat_unlockAllEpisodes");
        Assert.Equal("2", Text("Level4/Rating"));
        Press("NextChapter");
        Host.Frames(60);
        Host.Settle();
        Assert.Equal("VM_Episode2", VM_Episode.current.name);
        Press("Level1");
        // The first button of chapter two is level 5, with two targets, 10 and 15.
        Assert.Equal("5", Text("LevelNum"));
        Assert.Equal(new[] { "10", "15" }, GameObject.Find("Targets").GetComponentsInChildren<Text>().Select(t => t.text));
        Press("PlayLevel");
        Host.Frames(60);
        Host.Settle();
        Assert.Equal(Scenes.Level, SceneManager.GetActiveScene().path);
    }
}

public class LivesAndShopTests : ScreenTest
{
    [Fact]
    public void LivesRefillOverTimeOrForCoinsElseTheCoinShopOpens()
    {
        Play();
        // Losing one of five lives starts the refill timer, whose text starts at 29 minutes.
        Press("Cheat_decreaseLives");
        Host.Frames(60);
        Assert.Equal("4", Text("NumLives"));
        Assert.StartsWith("29:", Text("TimeTillNextLife"));

        // With lastLifeTime two refill periods and five seconds ago and no lives, two lives are
        // due and the next period has just begun: 2 lives and a timer again at 29.
        Settings.lastLifeTime = DateTime.Now.AddSeconds(-2 * Settings.lifeRefillTime - 5);
        Settings.lives.Value = 0;
        Host.Frames(60);
        Assert.Equal("2", Text("NumLives"));
        Assert.StartsWith("29:", Text("TimeTillNextLife"));

        // With no lives, Level1 must not open the level panel; RefillLives then fills to 5 for 200
        // coins, from 500 to 300, and the timer shows --:-- when full.
        Settings.lives.Value = 0;
        Press("Level1");
        Assert.False(Shown("PlayLevelPanel"));
        Press("RefillLives");
        Assert.Equal(new[] { 5, 300 }, new[] { Settings.lives.Value, Settings.coins.Value });
        Assert.Equal("--:--", Text("TimeTillNextLife"));

        // With 100 coins the refill cannot be paid: the coin shop opens and lives stay at 1.
        Settings.lives.Value = 1;
        Settings.coins.Value = 100;
        Press("RefillLives");
        Assert.True(Shown("CoinsShop"));
        Assert.Equal(1, Settings.lives.Value);
    }

    [Fact]
    public void QuittingALevelAfterAMoveCostsALifeShownOnTheMapAndSaved()
    {
        Play();
        SkipLevelTutorial();
        Press("Level1");
        Press("PlayLevel");
        Host.Frames(60);
        Host.Settle();
        // The swipe makes one move, then Exit, QuitConfirm and ReplayQuit leave the level;
        // quitting after that move must cost a life.
        foreach (var c in new[] { "swipe 4 3 down", "press Exit", "press QuitConfirm", "press ReplayQuit", "frames 60" }) Host.Run(c);
        Host.Settle();
        Assert.Equal("4", Text("NumLives"));
        Assert.StartsWith("29:", Text("TimeTillNextLife"));
        // No explicit Save comes before Restart, so the lost life must already be stored.
        Restart();
        Play();
        Assert.Equal("4", Text("NumLives"));
    }

    [Fact]
    public void OutOfMovesWithTooFewCoinsOpensTheCoinShopInTheLevel()
    {
        Play();
        SkipLevelTutorial();
        Press("CoinsButton");
        Press("CloseCoinsShop");
        Press("Level1");
        Press("PlayLevel");
        Host.Frames(60);
        Host.Settle();
        // One move left: the swipe uses it, then BuyMoves with only 500 coins must open the coin
        // shop, with moves at 0 and coins still 500.
        VM_LevelHUD.Instance.moves.Value = 1;
        Host.Run("swipe 4 3 down");
        Press("BuyMoves");
        Assert.True(Shown("CoinsShop"));
        Assert.Equal(new[] { 0, 500 }, new[] { VM_LevelHUD.Instance.moves.Value, Settings.coins.Value });
    }

    [Fact]
    public void CoinsShowOpenTheShopWhereACoinPackIsNotPaidWithoutAStore()
    {
        Play();
        Assert.Equal("500", Text("NumCoins"));
        Press("CoinsButton");
        Assert.True(Shown("CoinsShop"));
        // Each coin pack shows its price in its Price child.
        Assert.Equal(new[] { "0.99 USD", "1.99 USD", "3.99 USD" }, new[] { "CoinsSmall", "CoinsMedium", "CoinsLarge" }.Select(p => Text(p + "/Price")));
        // Without an approved purchase, buying gives no coins and no collected-coins panel.
        Press("BuyCoinsSmall");
        Assert.Equal(500, Settings.coins.Value);
        Assert.False(Shown("CollectedCoinsPanel"));
        Press("CloseCoinsShop");
        Assert.False(Shown("CoinsShop"));
    }

    // The shop scene binds its views later than five frames after it loads (its canvas held off):
    // the coin shop and a reward wait until they are bound.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AShopPanelWaitsForTheShopSceneToBind(bool reward)
    {
        Play();
        // BuildShop is a private static of Scenes; the registration below builds the shop scene,
        // then finds ShopCanvas and deactivates it so its views cannot bind yet.
        var build = typeof(Scenes).GetMethod("BuildShop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        GameObject canvas = null;
        SceneManager.Register(Scenes.Shop, s => { build.Invoke(null, null); (canvas = GameObject.Find("ShopCanvas")).SetActive(false); });
        try
        {
            // reward shows a booster reward for the second booster item with amount 2; otherwise
            // the coin shop is opened.
            if (reward) VM_Shop.Instance.ShowBoosterRewardGUI(Settings.boosterItems[1], 2, null, 0, 0);
            else Press("CoinsButton");
            Host.Frames(20);
        }
        finally { SceneManager.Register(Scenes.Shop, s => build.Invoke(null, null)); }
        // Activating the canvas after 20 frames lets the views bind late; the requested panel must
        // still appear within 10 frames, with no logged error.
        canvas.SetActive(true);
        Host.Frames(10);
        Assert.True(Shown(reward ? "RewardBoosterPanel" : "CoinsShop"));
        // The reward panel shows stars but not bonuses, with "x 2" as its amount.
        if (reward) Assert.Equal((true, false, "x 2"), (Shown("stars"), Shown("bonuses"), Text("starsAmount")));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void APaidCoinPackGivesItsCoins()
    {
        // Only one purchase is approved: the first BuyCoinsMedium gives 1200 coins, from 500 to
        // 1700, and the second gives none.
        UnityPurchasing.ApproveNextPurchase();
        Play();
        Press("CoinsButton");
        Press("BuyCoinsMedium");
        Assert.Equal(1700, Settings.coins.Value);
        Assert.Equal("1200", Text("CollectedCoins"));
        Press("BuyCoinsMedium");
        Assert.Equal(1700, Settings.coins.Value);
    }

    [Fact]
    public void RewardedVideosPayTwiceADay()
    {
        Play();
        // A video that is not finished pays nothing.
        Press("VideoButton");
        Assert.Equal(500, Settings.coins.Value);
        Assert.False(Shown("CollectedCoinsPanel"));

        // The first finished video pays 50 and the second 100, from 500 to 650; after two the
        // button is disabled, also after Restart, where a third finished video pays nothing.
        Advertisement.FinishNextVideo();
        Press("VideoButton");
        Assert.Equal(550, Settings.coins.Value);
        Assert.Equal("50", Text("CollectedCoins"));
        Advertisement.FinishNextVideo();
        Press("VideoButton");
        Assert.Equal(650, Settings.coins.Value);
        Assert.False(GameObject.Find("VideoButton").GetComponent<Button>().interactable);

        Restart();
        Play();
        Assert.False(GameObject.Find("VideoButton").GetComponent<Button>().interactable);
        Advertisement.FinishNextVideo();
        Press("VideoButton");
        Assert.Equal(650, Settings.coins.Value);
    }
}

public class MapSettingsTests : ScreenTest
{
    [Fact]
    public void SoundMusicAndLanguageButtons()
    {
        Play();
        // The sound and music buttons set both volumes to 0, and a Restart must keep them at 0.
        Press("SoundButton");
        Press("MusicButton");
        Assert.Equal(new[] { 0f, 0f }, new[] { Manager<AudioManager>.Instance.audioVolume.Value, Manager<AudioManager>.Instance.musicVolume.Value });
        // The language button switches between English and German.
        Press("LanguageButton");
        Assert.Equal("de", SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        Press("LanguageButton");
        Assert.Equal("en", SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        Restart();
        Play();
        Assert.Equal(new[] { 0f, 0f }, new[] { Manager<AudioManager>.Instance.audioVolume.Value, Manager<AudioManager>.Instance.musicVolume.Value });
    }

    [Fact]
    public void CharactersBrowseAndUpgradeForCoins()
    {
        Play();
        Press("CharacterButton");
        Assert.Equal("Max", Text("CharacterName"));
        Press("NextCharacter");
        // The second character is locked: its name shows as *** and it cannot be upgraded.
        Assert.Equal("***", Text("CharacterName"));
        Assert.False(GameObject.Find("UpgradeCharacter").GetComponent<Button>().interactable);
        Press("PrevCharacter");
        Assert.Equal("Max", Settings.gameCharacter.CharacterName);
        // The first upgrade costs 220, leaving 280 of 500 at level 2; the next costs 240 and
        // leaves 40 at level 3, so the third press opens the coin shop instead.
        Assert.Equal("220", Text("UpgradeCost"));
        Press("UpgradeCharacter");
        Assert.Equal(new[] { 280, 2 }, new[] { Settings.coins.Value, Settings.gameCharacter.curLevelNum });
        Assert.Equal("240", Text("UpgradeCost"));
        Press("UpgradeCharacter");
        Press("UpgradeCharacter");
        Assert.True(Shown("CoinsShop"));
        Assert.Equal(3, Settings.gameCharacter.curLevelNum);
    }

    [Fact]
    public void CheatsChangeTheGameAndAreSaved()
    {
        Play();
        foreach (var c in new[] { "getCoins", "getBoosters", "getBonuses", "unlockNextLevel", "decreaseLives" }) Press("Cheat_" + c);
        // From 500 coins the coins cheat gives 10500, the third booster and second bonus reach 10,
        // and decreaseLives leaves 4 lives.
        Assert.Equal(new[] { 10500, 10, 10, 4 }, new[] { Settings.coins.Value, Settings.boosterItems[2].amount.Value, Settings.bonusItems[1].amount.Value, Settings.lives.Value });
        Assert.False(VM_Episode.List[0].GetLevel(1).isLocked.Value);
        // getLives restores 5 lives and unlockAllEpisodes rates chapter two's second level 2; all
        // of it must survive Restart.
        Press("Cheat_getLives");
        Press("Cheat_unlockAllEpisodes");
        Restart();
        Play();
        Assert.Equal(new[] { 10500, 10, 10, 5, 2 }, new[] { Settings.coins.Value, Settings.boosterItems[2].amount.Value, Settings.bonusItems[1].amount.Value, Settings.lives.Value, VM_Episode.List[1].GetLevel(1).rating.Value });

        // A clean start at level 6 moves to chapter two at top level 6 with 500 coins and no
        // boosters, its first level rated 4 and its second 1.
        GameObject.Find("StartLevel").GetComponent<InputField>().text = "6";
        Press("Cheat_onStartCleanWithLevel");
        Host.Frames(60);
        Host.Settle();
        Assert.Equal("VM_Episode2", VM_Episode.current.name);
        Assert.Equal(new[] { 6, 500, 4, 1, 0 }, new[] { Settings.topLevel, Settings.coins.Value, VM_Episode.List[1].GetLevel(0).rating.Value, VM_Episode.List[1].GetLevel(1).rating.Value, Settings.boosterItems[2].amount.Value });

        // After clearing the save data and restarting, play is back at top level 1 with 500 coins;
        // unlocking the episode then gives top level 4, with the third level rated 4 and the
        // fourth 1.
        Press("Cheat_onClearSaveData");
        Restart();
        Play();
        Assert.Equal(new[] { 1, 500 }, new[] { Settings.topLevel, Settings.coins.Value });
        Press("Cheat_unlockEpisode");
        Host.Frames(60);
        Host.Settle();
        Assert.Equal(new[] { 4, 4, 1 }, new[] { Settings.topLevel, VM_Episode.List[0].GetLevel(2).rating.Value, VM_Episode.List[0].GetLevel(3).rating.Value });
    }
}

// The map's unlock and reward canvases (Assets/Resources/Tutorials/Map*) as a player meets them.
public class MapCanvasTests : ScreenTest
{
    static GameObject View<T>(Func<T, bool> match) where T : ViewModel
    {
        // Finds the object whose ContextProvider holds a view model of type T that matches; when
        // none does, Array.Find returns null and reading gameObject throws, failing the test.
        return Array.Find(UnityEngine.Object.FindObjectsOfType<ContextProvider>(), p => p.context is T vm && match(vm)).gameObject;
    }

    [Fact]
    public void AtTopLevelTwoABoosterIsUnlockedPointedAtOnItsPanelAndSpentAtTheLevelStart()
    {
        Play();
        var booster = Settings.boosterItems[0];
        Assert.False(booster.bUnlocked.Value);
        // Winning level 1 raises the top level to 2; the level panel opens on level 2 with the
        // single target 40, and the first booster has 3 in stock.
        Win("Level1");
        Assert.Equal("2", Text("LevelNum"));
        Assert.Equal(new[] { "40" }, GameObject.Find("Targets").GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.Equal(3, booster.amount.Value);
        var button = View<VM_Booster>(vm => vm.data == booster);
        // A Canvas with sorting order 99 on the button, the cursor at its position and the
        // dialogue's message mark it as pointed at; selecting it must remove that Canvas and hide
        // the cursor and dialogue.
        Assert.Equal(99, button.GetComponent<Canvas>().sortingOrder);
        Assert.Equal(button.transform.position, Cursor.transform.position);
        Assert.Equal("You have a new booster! Tap it to take it into the level.", Dialogue.message.Value);

        Press("Booster");
        Assert.True(booster.bSelected.Value);
        Assert.Null(button.GetComponent<Canvas>());
        Assert.False(Cursor.activeSelf || Dialogue.dialogueGO.Value.activeSelf);
        Press("PlayLevel");
        Host.Frames(300);
        // Playing the level spends one booster, from 3 to 2.
        Assert.Equal(2, booster.amount.Value);
    }

    [Fact]
    public void ABoosterWithNoneInStockOpensTheItemShopWhichSellsForCoins()
    {
        Play();
        Win("Level1");
        var booster = Settings.boosterItems[0];
        Press("Booster");
        Press("PlayLevel");
        Host.Frames(300);
        // After two restarts and an exit, the booster stock must be 0.
        foreach (var c in new[] { "Cheat_onRestart", "Cheat_onRestart", "Exit" }) { Press(c); Host.Frames(300); }
        Host.Settle();
        Assert.Equal(0, booster.amount.Value);
        // Two character upgrades spend coins until fewer than 300 are left.
        Press("CharacterButton");
        Press("UpgradeCharacter");
        Press("UpgradeCharacter");
        Press("CloseCharacters");
        Assert.True(Settings.coins.Value < 300);

        Press("Level2");
        Press("Booster");
        Assert.True(Shown("ItemShop"));
        Assert.Equal("300", Text("itemCost"));
        // Buying with too few coins opens the coin shop and gives nothing; after the coins cheat
        // the same purchase costs 300 and gives 3.
        Press("BuyItem");
        Assert.True(Shown("CoinsShop"));
        Assert.Equal(0, booster.amount.Value);
        Press("CloseCoinsShop");
        Press("Cheat_getCoins");
        int coins = Settings.coins.Value;
        Press("Booster");
        Press("BuyItem");
        Assert.False(Shown("ItemShop"));
        Assert.Equal(new[] { coins - 300, 3 }, new[] { Settings.coins.Value, booster.amount.Value });
    }

    // Level 3 opened at once after level 2 (no map canvas runs at top level 3). The bonus hint of
    // level 3 also shows that the hint counts only once shown: level 1, played before, does not use it up.
    [Fact]
    public void FromTopLevelTwoTheUfoIsUnlockedAndLevelThreeShowsItForUse()
    {
        Play();
        Win("Level1");
        // Without staying, level 3 is opened before the map's canvases run.
        Win("Level2", false);
        var ufo = Settings.bonusItems[0];
        Assert.Equal(3, ufo.amount.Value);
        Press("Level3");
        Press("PlayLevel");
        Host.Frames(120);
        var button = View<VM_BonusItem>(vm => vm.data == ufo);
        Assert.Equal(99, button.GetComponent<Canvas>().sortingOrder);
        Assert.Equal(button.transform.position, Cursor.transform.position);
        // While the hint shows, level input is off; the click closes the hint and turns input back
        // on.
        Assert.False(VM_LevelHUD.Instance.bInputEnabled.Value);
        Assert.Equal("These are your bonus items. Tap one during a level to use it.", Dialogue.message.Value);

        Host.Key(KeyCode.Mouse0);
        Host.Settle();
        Assert.Null(button.GetComponent<Canvas>());
        Assert.True(VM_LevelHUD.Instance.bInputEnabled.Value);
        Host.Run("press SelectBonus");
        Host.Run("tap 5 5");
        // Using the UFO takes one of the three and leaves 20 moves.
        Assert.Equal(new[] { 2, 20 }, new[] { ufo.amount.Value, VM_LevelHUD.Instance.moves.Value });
    }

    // Level 2 opened at once after level 1, before the map's canvases start: the booster they would
    // have unlocked is unlocked on the next visit, with the UFO.
    [Fact]
    public void AnUnlockMissedByGoingOnAtOnceIsMadeOnALaterVisit()
    {
        Play();
        Win("Level1", false);
        var booster = Settings.boosterItems[0];
        // The booster is still locked because the map's canvases did not start.
        Assert.False(booster.bUnlocked.Value);
        Win("Level2");
        // The next visit makes both unlocks: 3 boosters and 3 UFOs.
        Assert.Equal(new[] { 3, 3 }, new[] { booster.amount.Value, Settings.bonusItems[0].amount.Value });
        Assert.Equal("2", Text("LevelNum"));
        Assert.Equal("You have a new booster! Tap it to take it into the level.", Dialogue.message.Value);
    }

    [Fact]
    public void AtTopLevelFourASecondCharacterIsUnlockedShownThenSelectedAndPlayed()
    {
        Play();
        // Winning levels 1 to 3 raises the top level to 4, which unlocks the female character and
        // shows its reward panel.
        foreach (var level in new[] { "Level1", "Level2", "Level3" }) Win(level);
        var female = Resources.Load<GameCharacter>("Data/Characters/GameCharacter_Female");
        Assert.True(female.bUnlocked);
        Assert.True(Shown("RewardHeroPanel"));
        Press("ContinueHero");
        Press("CharacterButton");
        Press("NextCharacter");
        Assert.Equal(female.CharacterName, Text("CharacterName"));
        Press("CloseCharacters");
        Press("Level4");
        Press("PlayLevel");
        Host.Frames(60);
        // Browsing to the character and closing selects it, and the level started next uses it.
        Assert.Same(female, VM_Character.Instance.Character);
    }

    // A save whose last login is a day old: the map shows the day's reward; day after day the
    // chain runs seven days and starts again, and a longer pause starts it again too.
    [Fact]
    public void DailyRewardOnADayOldSaveRunsSevenDaysAndPaysWhatItShows()
    {
        Play();
        Win("Level1");
        Press("Booster");
        Press("ClosePlayLevel");
        int coins = Settings.coins.Value;
        // Eight one-day-old logins: chainDay runs from 1 to 7, and the eighth goes back to 1.
        for (int day = 1; day <= 8; day++)
        {
            Settings.lastLoginDate = DateTime.Now.AddDays(-1);
            Reopen();
            Assert.Equal(day == 8 ? 1 : day, Settings.chainDay);
            var today = VM_Shop.Instance.DayToVM[Settings.chainDay];
            Assert.True(GameObject.Find("Day" + Settings.chainDay).transform.Find("Today").gameObject.activeSelf);
            // Total stock of all booster and bonus items before collecting.
            int items = Settings.boosterItems.Concat<IShopItem>(Settings.bonusItems).Sum(i => i is BoosterItem b ? b.amount.Value : ((BonusItem)i).amount.Value);
            Press("CollectDailyBonus");
            Assert.True(Shown("RewardBoosterPanel"));
            Assert.Equal(coins += today.coins, Settings.coins.Value);
            // Each day pays either coins or one item: with coins the item total is unchanged,
            // without coins it rises by exactly one.
            Assert.Equal(today.coins > 0 ? 0 : 1, Settings.boosterItems.Concat<IShopItem>(Settings.bonusItems).Sum(i => i is BoosterItem b ? b.amount.Value : ((BonusItem)i).amount.Value) - items);
            Press("ContinueReward");
        }
        // A three-day gap restarts the chain at day 1 and shows the daily panel again.
        Settings.lastLoginDate = DateTime.Now.AddDays(-3);
        Reopen();
        Assert.Equal(1, Settings.chainDay);
        Assert.True(Shown("DailyBonusPanel"));
    }

    // A save on the day the prompt is due: cancel asks again in three days, rating ends it.
    [Fact]
    public void RateUsPromptOnTheDayItIsDue()
    {
        Play();
        Host.Frames(60);
        // A date of now makes the prompt due on the next start.
        Settings.rateUsNextDate = DateTime.Now;
        Reopen();
        Assert.True(Shown("RateUsPanel"));
        Press("RateUsCancel");
        Assert.False(Shown("RateUsPanel"));
        // After cancelling, the next start must not ask, since the new date is three days ahead.
        Reopen();
        Assert.False(Shown("RateUsPanel"));

        Settings.rateUsNextDate = DateTime.Now;
        Reopen();
        Press("RateUsConfirm");
        // Confirming opens one store URL; after that, a due date no longer brings the prompt.
        Assert.StartsWith("market://details?id=", Assert.Single(Application.openedURLs));
        Settings.rateUsNextDate = DateTime.Now;
        Reopen();
        Assert.False(Shown("RateUsPanel"));
    }

    // A player who does not open the game on the prompt's day is asked on the next visit.
    [Fact]
    public void RateUsPromptComesOnTheNextVisitAfterItsDay()
    {
        Play();
        Host.Frames(60);
        // A date two days past still brings the prompt on this visit.
        Settings.rateUsNextDate = DateTime.Now.AddDays(-2);
        Reopen();
        Assert.True(Shown("RateUsPanel"));
    }

    // Each level won from a new save, on to the last: each character is shown once unlocked.
    [Fact]
    public void WinningTheLevelsUnlocksEveryItemAndCharacterByTheLast()
    {
        Play();
        SkipLevelTutorial();
        // Levels 1 to 4 are the first chapter's buttons; from level 5 the chapter is switched
        // once, and buttons Level1 to Level16 stand for levels 5 to 20.
        for (int level = 1; level <= 20; level++)
        {
            if (level == 5) Press("NextChapter");
            // The cheat wins and leaves each level at once; any character reward panel is closed
            // so the next press reaches the map.
            Run("press Level" + (level <= 4 ? level : level - 4), "press PlayLevel", "press Cheat_onWinAndQuit", "frames 90");
            if (Shown("RewardHeroPanel")) Press("ContinueHero");
        }
        // Twenty wins from top level 1 give top level 21.
        Assert.Equal(21, Settings.topLevel);
        Assert.All(Settings.boosterItems, b => Assert.True(b.bUnlocked.Value));
        Assert.All(Settings.bonusItems, b => Assert.True(b.bUnlocked.Value));
        Assert.All(Settings.gameCharacters, c => Assert.True(c.bUnlocked));
    }

    [Fact]
    public void ChapterRewardIsPaidOnceAtTopLevelTwentyOne()
    {
        Play();
        // The clean start at level 20 puts level 20 on button Level16 of the second chapter.
        Host.Run("type StartLevel 20");
        Press("Cheat_onStartCleanWithLevel");
        Host.Frames(120);
        Host.Settle();
        Assert.Equal("20", Text("Level16/Number"));
        Press("Level16");
        Press("PlayLevel");
        Host.Frames(120);
        Press("Cheat_onWin3");
        Host.Frames(300);
        Press("Continue");
        int coins = Settings.coins.Value;
        // No reward panel shows right after Continue; it follows the character panels.
        Assert.False(Shown("RewardBoosterPanel"));
        Host.Frames(100);
        // The characters due by this top level, skipped by the cheat, are shown first.
        while (Shown("RewardHeroPanel")) Press("ContinueHero");
        Assert.Equal(21, Settings.topLevel);
        Assert.True(Shown("RewardBoosterPanel"));
        // The chapter reward is 500 coins, paid once: after Reopen it is neither shown nor paid
        // again.
        Assert.Equal("x 500", Text("coinsAmount"));
        Assert.Equal(coins + 500, Settings.coins.Value);
        Press("ContinueReward");
        Reopen();
        Assert.False(Shown("RewardBoosterPanel"));
        Assert.Equal(coins + 500, Settings.coins.Value);
    }
}
