// The player: starts the game on the engine stand-in, then plays it from standard input.
// Usage: dotnet run --project player -- [--assets DIR] [--data DIR]
using System;
using System.IO;
using UnityEngine;

static class Program
{
    // The repository root: the first folder, up from here or from the program, holding assets/ and Game.slnx.
    static string FindRoot()
    {
        foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "assets")) && File.Exists(Path.Combine(d.FullName, "Game.slnx")))
                    return d.FullName;
        return Directory.GetCurrentDirectory();
    }

    static void Main(string[] args)
    {
        string assets = null, data = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
            if (args[i] == "--assets") assets = args[i + 1];
            else if (args[i] == "--data") data = args[i + 1];
        var root = FindRoot();
        assets = Path.GetFullPath(assets ?? Path.Combine(root, "assets"));
        // Default data folder (saves, settings, download cache): .playerdata at the repository root.
        data = Path.GetFullPath(data ?? Path.Combine(root, ".playerdata"));
        Directory.CreateDirectory(data);
        Application.persistentDataPath = data;
        EngineHost.PaceMilliseconds = 1;
        Scenes.Register(assets);
        EngineHost.LoadScene("Loading");
        EngineHost.RunFor(1);
        Console.Write(Screen.Render());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            Commands.Apply(line);
            EngineHost.RunFor(1);
            Console.Write(Screen.Render());
        }
        // Work under way at the end (X's save, a story loading) finishes first: play on while the
        // loading overlay shows in the same scene, at most 10 seconds.
        if (Scenes.LoadingOverlay == null || !Scenes.LoadingOverlay.activeInHierarchy) return;
        var scene = EngineHost.CurrentScene;
        var until = DateTime.UtcNow.AddSeconds(10);
        while (EngineHost.CurrentScene == scene && Scenes.LoadingOverlay.activeInHierarchy && DateTime.UtcNow < until) EngineHost.Frame();
        Console.Write(Screen.Render());
    }
}
