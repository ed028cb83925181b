using System;
using System.IO;
using System.Reflection;
using LandeLor;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game afresh, as the example does, in its own save folder.
public abstract class GameTest : IDisposable
{
    protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "match3-tests", Guid.NewGuid().ToString("N"));
    protected readonly StringWriter output = new StringWriter();

    protected GameTest()
    {
        PlayerLoop.Reset();
        Debug.output = null;
        Debug.errors.Clear();
        Host.Out = output;
        Application.systemLanguage = SystemLanguage.English;
        ClearSingletons();
        Host.Start(saveFolder);
    }

    // A new start, as Unity's domain reload gives it: the framework's singletons are cleared.
    protected static void ClearSingletons()
    {
        foreach (var t in typeof(EventManager).Assembly.GetTypes())
            for (var b = t.BaseType; b != null && !b.ContainsGenericParameters; b = b.BaseType)
                if (b.IsGenericType && (b.GetGenericTypeDefinition() == typeof(Manager<>) || b.GetGenericTypeDefinition() == typeof(GenericCollectionSigleton<>)))
                    b.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
    }
}
