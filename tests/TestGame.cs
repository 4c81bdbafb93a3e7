// The tests' harness: builds the player's scenes on the test content in tests/data, gives input as
// the player does, runs frames and collects the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class TestGame : IDisposable
{
    public static readonly string Data = FindData();
    public static readonly string PersistentPath = Path.Combine(Path.GetTempPath(), "vn-tests-" + Environment.ProcessId);
    protected readonly List<(string text, LogType type)> Log = new();

    static string FindData()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, "tests", "data")))
                return Path.Combine(d.FullName, "tests", "data");
        throw new DirectoryNotFoundException("tests/data");
    }

    protected TestGame()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Application.persistentDataPath = PersistentPath;
        if (Directory.Exists(PersistentPath)) Directory.Delete(PersistentPath, true);
        Directory.CreateDirectory(PersistentPath);
        EngineHost.Reset();
        EngineHost.PaceMilliseconds = 1;
        Application.logMessageReceived += OnLog;
        Scenes.Register(Data);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        EngineHost.Reset();
    }

    void OnLog(string text, string stack, LogType type) => Log.Add((text, type));

    protected bool Logged(string part, LogType type = LogType.Error) =>
        Log.Exists(l => l.type == type && l.text.Contains(part));

    // Opens the Game scene as the Loading scene leaves it: a loaded GameManager whose state names the script.
    protected GameState StartStory(string script = "startup", Action<GameState> setup = null)
    {
        EngineHost.BuildScene(() => new GameObject("GameManager").AddComponent<GameManager>());
        var gm = GameManager.instance;
        gm.State = new GameState { CurrentScript = script };
        setup?.Invoke(gm.State);
        gm.isLoaded = true;
        EngineHost.LoadScene("Game");
        RunUntil(() => FindStory().GetCurrentScriptLinesCache.Count > 0 || Logged("not found"));
        EngineHost.RunFor(1);
        return gm.State;
    }

    protected static T Find<T>() where T : Component
    {
        foreach (var root in EngineHost.RootObjects)
            if (root.GetComponentInChildren<T>() is T found) return found;
        return null;
    }

    protected static StoryManager FindStory() => Find<StoryManager>();

    // Runs frames until the condition holds (tasks on the thread pool finish meanwhile), at most 50 game seconds.
    protected static void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 3000 && !done(); i++) EngineHost.Frame();
        Assert.True(done(), "the condition never held");
    }

    // A player command, then one game second, as the player runs them.
    protected static void Do(string command)
    {
        Commands.Apply(command);
        EngineHost.RunFor(1);
    }

    protected static string Said => DialogueSystem.instance.dialogueContainer.dialogueText.text;
    protected static string ScreenText => Screen.Render();
}
