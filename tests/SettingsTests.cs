/*
 * Checks that MyGameSettings is the collection held by the SettingsManager, and that values
 * changed and saved come back after a restart and a load.
 */
using LandeLor;
using UnityEngine;
using Xunit;

public class MyGameSettingsTests : GameTest
{
    [Fact]
    public void SettingsManagerStartsMyGameSettingsWhoseValuesSurviveASaveAndLoad()
    {
        var settings = MyGameSettings.Instance;
        Assert.Same(CollectionManager<SettingsManager>.Instance.GetCollection<MyGameSettings>(), settings);
        // 500 is the startCoins entry of the settings' dictionary.
        Assert.Equal(500, settings.dictionary["startCoins"]);
        settings.coins.Value = 321;
        settings.topLevel = 7;
        SaveGameManager.Save();

        Restart();
        // As the title's Play does: the settings start, then the save game loads into them.
        MyGameSettings.Instance.bEditorMode = false;
        // The load brings back the 321 coins and top level 7 saved before the restart.
        SaveGameManager.Load();
        Assert.Equal(321, MyGameSettings.Instance.coins.Value);
        Assert.Equal(7, MyGameSettings.Instance.topLevel);
    }
}
