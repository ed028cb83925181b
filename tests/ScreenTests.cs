using System;
using System.Linq;
using Example;
using LandeLor;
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

    protected static void Play()
    {
        Host.Press("PlayButton");
        Host.Frames(60);
        Host.Settle();
    }

    protected void Restart()
    {
        PlayerLoop.Reset();
        Host.Start(saveFolder);
    }

    protected static void Press(string name, int n = 1) { Host.Press(name, n); Host.Settle(); }

    protected static bool Shown(string name) { return GameObject.Find(name) != null; }

    // The text of an object, or of the child of an object ("Level1/Rating").
    protected static string Text(string name)
    {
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
        typeof(VM_Title).GetField("bFirstTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, true);
        Manager<SceneLoader>.Instance.LoadScene(Scenes.Title);
        Host.Settle();
        Assert.Equal(1f, GameObject.Find("LoadingBar").GetComponent<Slider>().normalizedValue);

        Play();
        Assert.Equal("VM_Episode1", VM_Episode.current.name);
        Assert.Equal(new[] { 1, 500, 5 }, new[] { Settings.topLevel, Settings.coins.Value, Settings.lives.Value });
        Assert.False(Settings.bDailyRewardRequired);

        Settings.topLevel = 5;
        Settings.lastLoginDate = DateTime.Now.AddDays(-1);
        SaveGameManager.Save();
        Restart();
        Play();
        Assert.Equal("VM_Episode2", VM_Episode.current.name);
        Assert.True(Settings.bDailyRewardRequired);
        Assert.Equal("5", Text("Level1/Number"));
    }

    [Fact]
    public void MapLevelsChaptersAndTheLevelPanel()
    {
        Play();
        Assert.True(GameObject.Find("Level1").GetComponent<Button>().interactable);
        Assert.False(GameObject.Find("Level2").GetComponent<Button>().interactable);
        Assert.False(GameObject.Find("NextChapter").GetComponent<Button>().interactable);

        Press("Level1");
        Assert.Equal("1", Text("LevelNum"));
        Assert.Equal(3, GameObject.Find("Boosters").transform.childCount);
        Press("ClosePlayLevel");
        Assert.False(Shown("PlayLevelPanel"));

        Press("Cheat_unlockAllEpisodes");
        Assert.Equal("2", Text("Level4/Rating"));
        Press("NextChapter");
        Host.Frames(60);
        Host.Settle();
        Assert.Equal("VM_Episode2", VM_Episode.current.name);
        Press("Level1");
        Assert.Equal("5", Text("LevelNum"));
        Assert.Equal(new[] { "10", "15" }, GameObject.Find("Targets").GetComponentsInChildren<Text>().Select(t => t.text));
        Press("PlayLevel");
        Host.Frames(60);
        Host.Settle();
        Assert.Equal(Scenes.Level, SceneManager.GetActiveScene().path);
    }

    [Fact]
    public void BoostersSelectOrOpenTheItemShopWhereCoinsBuyThem()
    {
        Play();
        Settings.boosterItems[0].bUnlocked.Value = true;
        Settings.boosterItems[1].bUnlocked.Value = true;
        Press("Level1");
        Press("Booster");
        Host.Settle();
        Assert.True(Shown("ItemShop"));
        Assert.Equal("300", Text("itemCost"));
        Press("BuyItem");
        Assert.False(Shown("ItemShop"));
        Assert.Equal(200, Settings.coins.Value);
        Assert.Equal(3, Settings.boosterItems[0].amount.Value);
        Press("Booster");
        Assert.True(Settings.boosterItems[0].bSelected.Value);
        Press("Booster");
        Assert.False(Settings.boosterItems[0].bSelected.Value);

        Press("Booster", 2);
        Press("BuyItem");
        Assert.True(Shown("CoinsShop"));
        Assert.Equal(0, Settings.boosterItems[1].amount.Value);
        Restart();
        Play();
        Assert.Equal(new[] { 200, 3 }, new[] { Settings.coins.Value, Settings.boosterItems[0].amount.Value });
    }
}

public class LivesAndShopTests : ScreenTest
{
    [Fact]
    public void LivesRefillOverTimeOrForCoinsElseTheCoinShopOpens()
    {
        Play();
        Press("Cheat_decreaseLives");
        Host.Frames(60);
        Assert.Equal("4", Text("NumLives"));
        Assert.StartsWith("29:", Text("TimeTillNextLife"));

        Settings.lastLifeTime = DateTime.Now.AddSeconds(-2 * Settings.lifeRefillTime - 5);
        Settings.lives.Value = 0;
        Host.Frames(60);
        Assert.Equal("2", Text("NumLives"));
        Assert.StartsWith("29:", Text("TimeTillNextLife"));

        Settings.lives.Value = 0;
        Press("Level1");
        Assert.False(Shown("PlayLevelPanel"));
        Press("RefillLives");
        Assert.Equal(new[] { 5, 300 }, new[] { Settings.lives.Value, Settings.coins.Value });
        Assert.Equal("--:--", Text("TimeTillNextLife"));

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
        Press("Level1");
        Press("PlayLevel");
        Host.Frames(60);
        Host.Settle();
        foreach (var c in new[] { "swipe 3 2 down", "press Exit", "press QuitConfirm", "press ReplayQuit", "frames 60" }) Host.Run(c);
        Host.Settle();
        Assert.Equal("4", Text("NumLives"));
        Assert.StartsWith("29:", Text("TimeTillNextLife"));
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
        Assert.Equal(new[] { "0.99 USD", "1.99 USD", "3.99 USD" }, new[] { "CoinsSmall", "CoinsMedium", "CoinsLarge" }.Select(p => Text(p + "/Price")));
        Press("BuyCoinsSmall");
        Assert.Equal(500, Settings.coins.Value);
        Assert.False(Shown("CollectedCoinsPanel"));
        Press("CloseCoinsShop");
        Assert.False(Shown("CoinsShop"));
    }

    [Fact]
    public void APaidCoinPackGivesItsCoins()
    {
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
        Press("VideoButton");
        Assert.Equal(500, Settings.coins.Value);
        Assert.False(Shown("CollectedCoinsPanel"));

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

    [Fact]
    public void DailyRewardRunsSevenDaysAndPaysWhatItShows()
    {
        Play();
        Settings.topLevel = 2;
        int coins = Settings.coins.Value;
        for (int day = 1; day <= 8; day++)
        {
            Settings.lastLoginDate = DateTime.Now.AddDays(-1);
            Settings.HandleLastLoginDate();
            Assert.True(Settings.bDailyRewardRequired);
            Settings.ShowDailyReward();
            Host.Settle();
            Assert.Equal(day == 8 ? 1 : day, Settings.chainDay);
            var today = VM_Shop.Instance.DayToVM[Settings.chainDay];
            Assert.True(GameObject.Find("Day" + Settings.chainDay).transform.Find("Today").gameObject.activeSelf);
            int items = Settings.boosterItems.Concat<IShopItem>(Settings.bonusItems).Sum(i => i is BoosterItem b ? b.amount.Value : ((BonusItem)i).amount.Value);
            Press("CollectDailyBonus");
            Assert.True(Shown("RewardBoosterPanel"));
            Assert.Equal(coins += today.coins, Settings.coins.Value);
            Assert.Equal(today.coins > 0 ? 0 : 1, Settings.boosterItems.Concat<IShopItem>(Settings.bonusItems).Sum(i => i is BoosterItem b ? b.amount.Value : ((BonusItem)i).amount.Value) - items);
            Press("ContinueReward");
            if (day == 1) Array.ForEach(Settings.boosterItems, b => b.bUnlocked.Value = true);
        }
        Settings.lastLoginDate = DateTime.Now.AddDays(-3);
        Settings.HandleLastLoginDate();
        Settings.ShowDailyReward();
        Assert.Equal(1, Settings.chainDay);
    }

    [Fact]
    public void ChapterRewardEveryTwentyLevelsAndRateUs()
    {
        Play();
        var go = new GameObject("MapEvents");
        go.SetActive(false);
        var helper = go.AddComponent<MapEventsHelperObject>();
        helper.helperCursor = new GameObject("Cursor").AddComponent<HelperCursor>();
        helper.mask = new GameObject("TutorialMask");
        go.SetActive(true);
        Settings.boosterItems[2].bUnlocked.Value = true;
        Settings.topLevel = 20;
        Assert.False(helper.IsRewardRequired());
        Settings.topLevel = 21;
        Assert.True(helper.IsRewardRequired());
        helper.AddRandomRewardAndShowIt();
        Host.Settle();
        helper.MarkRewardAsTaken();
        Assert.False(helper.IsRewardRequired());
        Assert.Equal(1000, Settings.coins.Value);
        Assert.Equal(2, Settings.boosterItems[2].amount.Value);
        Assert.Equal("x 500", Text("coinsAmount"));
        Assert.Equal("x 2", Text("charboostsAmount"));
        Assert.False(Shown("bonuses"));

        Settings.rateUsNextDate = DateTime.Now;
        Settings.HandleRateUsDate();
        Assert.True(Settings.bRateUsRequired);
        Settings.ShowRateUsMessage();
        Host.Settle();
        Press("RateUsCancel");
        Assert.False(Settings.bRateUsHasBeenShown);
        Settings.ShowRateUsMessage();
        Host.Settle();
        Press("RateUsConfirm");
        Assert.Equal("market://details?id=com.VelnoVo.JellyNova", Application.openedURLs.Last());
        Settings.rateUsNextDate = DateTime.Now;
        Settings.HandleRateUsDate();
        Assert.False(Settings.bRateUsRequired);
    }
}

public class MapSettingsTests : ScreenTest
{
    [Fact]
    public void SoundMusicAndLanguageButtons()
    {
        Play();
        Press("SoundButton");
        Press("MusicButton");
        Assert.Equal(new[] { 0f, 0f }, new[] { Manager<AudioManager>.Instance.audioVolume.Value, Manager<AudioManager>.Instance.musicVolume.Value });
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
        Assert.Equal("***", Text("CharacterName"));
        Assert.False(GameObject.Find("UpgradeCharacter").GetComponent<Button>().interactable);
        Press("PrevCharacter");
        Assert.Equal("Max", Settings.gameCharacter.CharacterName);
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
        Assert.Equal(new[] { 10500, 10, 10, 4 }, new[] { Settings.coins.Value, Settings.boosterItems[2].amount.Value, Settings.bonusItems[1].amount.Value, Settings.lives.Value });
        Assert.False(VM_Episode.List[0].GetLevel(1).isLocked.Value);
        Press("Cheat_getLives");
        Press("Cheat_unlockAllEpisodes");
        Restart();
        Play();
        Assert.Equal(new[] { 10500, 10, 10, 5, 2 }, new[] { Settings.coins.Value, Settings.boosterItems[2].amount.Value, Settings.bonusItems[1].amount.Value, Settings.lives.Value, VM_Episode.List[1].GetLevel(1).rating.Value });

        GameObject.Find("StartLevel").GetComponent<InputField>().text = "6";
        Press("Cheat_onStartCleanWithLevel");
        Host.Frames(60);
        Host.Settle();
        Assert.Equal("VM_Episode2", VM_Episode.current.name);
        Assert.Equal(new[] { 6, 500, 4, 1, 0 }, new[] { Settings.topLevel, Settings.coins.Value, VM_Episode.List[1].GetLevel(0).rating.Value, VM_Episode.List[1].GetLevel(1).rating.Value, Settings.boosterItems[2].amount.Value });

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
