using System;
using System.Collections.Generic;
using LandeLor;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game afresh, as the example does, in its own save folder.
public abstract class GameTest : IDisposable
{
    protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "match3-tests", Guid.NewGuid().ToString("N"));
    protected readonly StringWriter output = new StringWriter();
    protected readonly List<string> heard = new List<string>();

    // Records each of these events when it is triggered.
    protected void Hear(params string[] names)
    {
        foreach (var n in names) EventManager.StartListening(n, () => heard.Add(n), LandeLor.EventType.GlobalEvent);
    }

    protected static void Run(params string[] commands) { foreach (var c in commands) Host.Run(c); }

    // The game closed and started again on the same save folder.
    protected void Restart()
    {
        PlayerLoop.Reset();
        Host.Start(saveFolder);
    }

    // The level tutorials (their do-once nodes: the swap in level 1, the bonus hint in level 3) have
    // run on this save, so a level starts without them.
    protected static void SkipLevelTutorial()
    {
        if (GameObject.Find("PlayButton") != null) Host.Run("press PlayButton");
        SaveGameManager.SetBool("8e2a6f10-4c3d-4f7a-b1e9-0d5c7a9e3b03", true);
        SaveGameManager.SetBool("9f4e2b61-7c3a-4d8e-a1b5-3e6f7a8b9c05", true);
    }

    protected GameTest()
    {
        PlayerLoop.Reset();
        Debug.output = null;
        Debug.errors.Clear();
        Host.Out = output;
        Application.systemLanguage = SystemLanguage.English;
        Host.Start(saveFolder);
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
    }
}
