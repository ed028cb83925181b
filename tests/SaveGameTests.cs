/*
 * Tests of saving and loading game data. Values set through SaveGameManager, or added by listeners
 * of the gather event, are written to a zipped JSON file named by the default slot's GUID. A later
 * load restores them and raises the spread event. A missing, old or unreadable file gives the
 * defaults instead, and queued save and load requests run one after another, each waiting for the
 * one before to report.
 */
using System.IO;
using Assets.SimpleZip;
using Example;
using LandeLor;
using LandeLor.Core.Data;
using UnityEngine;
using Xunit;

public class SaveGameTests : GameTest
{
    /// <summary>
    /// The slot file is the default slot asset's GUID inside saveFolder, the same path these tests
    /// write and read back.
    /// </summary>
    string SlotFile { get { return Path.Combine(saveFolder, Resources.Load<SaveGameSlot>("SaveGameSlot_Default").GUID); } }

    [Fact]
    public void SaveWritesZippedJsonThatANewStartLoads()
    {
        bool saved = false;
        // coins is set only when the save gathers data, so finding it in the file shows the gather
        // event ran during Save.
        EventManager.StartListening("SaveGame_GatherData", () => SaveGameManager.SetInt("coins", 42));
        SaveGameManager.SetString("name", "Anna");
        SaveGameManager.Save((ok) => saved = ok);
        Assert.True(saved);
        string json = Zip.Decompress(File.ReadAllText(SlotFile));
        Assert.Contains("\"coins\"", json);
        // The version may be written as 1 or 1.0; removing ".0" lets either form pass.
        Assert.Contains("\"version\":1", json.Replace(".0", ""));

        // After Restart, coins must come back through the spread event and name directly from the
        // stored data.
        Restart();
        bool loaded = false;
        int spreadCoins = -1;
        EventManager.StartListening("SaveGame_SpreadData", () => spreadCoins = SaveGameManager.GetInt("coins"));
        SaveGameManager.Load((ok) => loaded = ok);
        Assert.True(loaded);
        Assert.Equal(42, spreadCoins);
        Assert.Equal("Anna", SaveGameManager.GetString("name"));

        // DeleteData must remove both the slot file and the in-memory keys.
        SaveGameManager.DeleteData();
        Assert.False(File.Exists(SlotFile));
        Assert.False(SaveGameManager.HasKey("coins"));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("{\"version\":0.5}")]
    [InlineData("not a save")]
    public void MissingOldOrBrokenFilesGiveTheDefaults(string json)
    {
        // With null no file is written; the version 0.5 JSON is zipped as a real save would be;
        // "not a save" is written unzipped, so it cannot be decompressed.
        if (json != null) File.WriteAllText(SlotFile, json == "not a save" ? json : Zip.CompressToString(json));
        // coins set before loading must be gone afterwards, and the defaults event must have run.
        SaveGameManager.SetInt("coins", 7);
        bool defaults = false, loaded = true;
        EventManager.StartListening("SaveGame_SetDefaults", () => defaults = true);
        SaveGameManager.Load((ok) => loaded = ok);
        Assert.False(loaded);
        Assert.True(defaults);
        Assert.False(SaveGameManager.HasKey("coins"));
    }

    [Fact]
    public void OperationsQueuedInsideACallbackRunAfterIt()
    {
        var order = new System.Collections.Generic.List<string>();
        // The load is queued inside the save's callback, yet "save" is recorded first, so the load
        // runs only after that callback returns; time scale must also end at 1.
        SaveGameManager.Save((ok) => { SaveGameManager.Load((l) => order.Add("load")); order.Add("save"); });
        Assert.Equal(new[] { "save", "load" }, order);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void AFailedBinaryLoadClosesItsFile()
    {
        File.WriteAllText(Path.Combine(saveFolder, "binary"), "not a save");
        var data = new SaveGameDataSerializable();
        bool saved = false;
        // Loading unreadable text as binary must give null; the following JSON save to the same
        // name then succeeds only if the failed load let go of the file.
        PersistentDataManager.Instance.LoadPersistentData<SaveGameDataSerializable>("binary", SaveFormat.BINARY, (d) => data = d, false);
        Assert.Null(data);
        PersistentDataManager.Instance.SavePersistentData(new SaveGameDataSerializable(), "binary", SaveFormat.JSON, (ok) => saved = ok, false);
        Assert.True(saved);
    }

    [Fact]
    public void AnOperationWaitsUntilTheOneBeforeItCompletes()
    {
        var buffer = new SaveDataOperationBuffer();
        System.Action<bool> finishSave = null;
        bool saved = false, loaded = false;
        // The first operation keeps its completion callback without calling it, so the second,
        // which would finish at once, must wait until finishSave(true) runs.
        buffer.AddOperation(new SaveDataOperation((done) => finishSave = done, (ok) => saved = ok));
        buffer.AddOperation(new SaveDataOperation((done) => done(true), (ok) => loaded = ok));
        Assert.False(loaded);
        finishSave(true);
        Assert.True(saved);
        Assert.True(loaded);
    }
}
