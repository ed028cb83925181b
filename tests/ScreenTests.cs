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
