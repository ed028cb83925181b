using System.Reflection;
using LandeLor;
using UnityEngine;
using Xunit;

// MyGameSettings waits on other parts of the game; a collection of the test's own stands in for it.
public class TestSettings : GenericCollectionSigleton<TestSettings>
{
    public int difficulty = 3;
    public int inits;

    static TestSettings GetCollection() { return CollectionManager<SettingsManager>.Instance.GetCollection<TestSettings>(); }

    public override void Init() { base.Init(); inits++; }
}

public class SettingsTests : GameTest
{
    [Fact]
    public void SettingsManagerStartsItsCollectionsOnce()
    {
        var settings = ScriptableObject.CreateInstance<TestSettings>();
        var manager = Resources.Load<SettingsManager>("SettingsManager");
        typeof(CollectionManager<SettingsManager>).GetField("collections", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(manager, new GenericCollection[] { settings });

        Assert.Same(settings, GenericCollectionSigleton<TestSettings>.Instance);
        Assert.Same(settings, GenericCollectionSigleton<TestSettings>.Instance);
        Assert.Equal(1, settings.inits);
        Assert.Equal(3, settings.dictionary["difficulty"]);
    }
}

public class MyGameSettingsTests : GameTest
{
    [Fact]
    public void SettingsManagerStartsMyGameSettingsWhoseValuesSurviveASaveAndLoad()
    {
        var settings = MyGameSettings.Instance;
        Assert.Same(CollectionManager<SettingsManager>.Instance.GetCollection<MyGameSettings>(), settings);
        Assert.Equal(500, settings.dictionary["startCoins"]);
        settings.coins.Value = 321;
        settings.topLevel = 7;
        SaveGameManager.Save();

        PlayerLoop.Reset();
        Example.Host.Start(saveFolder);
        // As the title's Play does: the settings start, then the save game loads into them.
        MyGameSettings.Instance.bEditorMode = false;
        SaveGameManager.Load();
        Assert.Equal(321, MyGameSettings.Instance.coins.Value);
        Assert.Equal(7, MyGameSettings.Instance.topLevel);
    }
}
