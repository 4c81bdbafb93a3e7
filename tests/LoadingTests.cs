/*
 * Drives the Loading scene end to end. It covers an Addressables content update that clears a
 * stale cache, replaces the catalog and reports download progress before opening Game. It also
 * checks that an unreadable save leaves the scene on an error message, and that saving with X and
 * starting again resumes the story where it stopped. Progress is sampled every step of RunUntil,
 * and the resume test restarts the whole host between the two runs.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;

public class LoadingTests : TestGame
{
    [Fact]
    public void StartClearsCacheAppliesCatalogUpdateShowsDownloadThenOpensGame()
    {
        var dir = Path.Combine(PersistentPath, "content");
        var cache = Path.Combine(PersistentPath, "AddressablesCache");
        Directory.CreateDirectory(dir);
        Directory.CreateDirectory(Path.Combine(cache, "essentials"));
        // 300000 bytes is 300000 / 1048576 ≈ 0.286 MB, the total shown in the progress rows. The
        // cache copy is the same size, so only clearing the cache explains a fresh download.
        File.WriteAllBytes(Path.Combine(dir, "big.bin"), new byte[300000]);
        File.WriteAllBytes(Path.Combine(cache, "essentials", "big.bin"), new byte[300000]); // stale, must be cleared
        File.WriteAllText(Path.Combine(dir, "catalog.json"), "new");
        File.WriteAllText(Path.Combine(cache, "essentials.catalog.json"), "old");
        Addressables.SetLabelFolder("essentials", dir);
        EngineHost.LoadScene("Loading");
        var l = Find<LoadingSceneController>();
        var slider = Find<Slider>();
        var seen = new List<string>();
        RunUntil(() =>
        {
            // One row per polled step: phase, byte counter, percent text and slider value.
            // Identical rows repeat across steps, so they are deduplicated below.
            seen.Add($"{l.PhaseTmpro.text}|{l.BytesTextTmpro.text}|{l.Percent0100Tmpro.text}|{slider.value:F2}");
            return EngineHost.CurrentScene == "Game";
        });
        // Rows rise by 65536 bytes each. The percents equal 1 + 97 × bytes / 300000; for example
        // 65536 / 300000 × 97 + 1 = 22.19. The slider holds the same value as a 0–1 fraction.
        Assert.Equal(new[] {
            "Getting update info|0.000 / 0.000 MB|0.00%|0.00",
            "Downloading|0.000 / 0.286 MB|1.00%|0.01",
            "Downloading|0.062 / 0.286 MB|22.19%|0.22",
            "Downloading|0.125 / 0.286 MB|43.38%|0.43",
            "Downloading|0.188 / 0.286 MB|64.57%|0.65",
            "Downloading|0.250 / 0.286 MB|85.76%|0.86" },
            seen.Distinct().SkipWhile(s => !s.StartsWith("Getting")).Take(6));
        // The old cached catalog has been overwritten by the new one.
        Assert.Equal("new", File.ReadAllText(Path.Combine(cache, "essentials.catalog.json")));
        Assert.True(GameManager.instance.isLoaded);
    }

    [Fact]
    public void UnreadableSaveShowsLoadingFailedAndStays()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(GameState.DefaultSavePath));
        File.WriteAllText(GameState.DefaultSavePath, "garbage");
        EngineHost.LoadScene("Loading");
        RunUntil(() => ScreenText.Contains("\"Loading failed.\""));
        // The two extra seconds show that the second message replaces the first and that no scene
        // change follows.
        EngineHost.RunFor(2);
        Assert.Contains("\"Error loading game data.\"", ScreenText);
        Assert.Equal("Loading", EngineHost.CurrentScene);
    }

    [Fact]
    public void XSavesAndANewStartResumesAtTheSameLineWithBackgroundAndChoices()
    {
        StartStory("phone_save");
        var clock = Stopwatch.StartNew();
        Do("tap"); // SleepAsync(60000) then Say: runs at once
        // Staying under 30 s shows that the 60-second sleep was not waited out in real time.
        Assert.True(clock.ElapsedMilliseconds < 30000);
        Assert.Equal("second", Said);
        Do("click X");
        RunUntil(() => EngineHost.CurrentScene == "HomeScreen");
        Assert.True(File.Exists(GameState.DefaultSavePath));

        // Reset throws away the running game. The only link to the second run is the save file
        // written by X.
        EngineHost.Reset();
        EngineHost.LoadScene("Loading");
        RunUntil(() => EngineHost.CurrentScene == "Game" && Said == "second");
        var s = GameManager.instance.State;
        // The resumed state names the script and the last background, and the background is drawn
        // from it, as sky_evening on screen shows.
        Assert.Equal(("phone_save", ("park", "evening")), (s.CurrentScript, s.LastBackground));
        Assert.Contains("sky_evening", ScreenText);
        EngineHost.RunFor(1);
        Do("tap");
        Do("click Go on");
        // The choice offered at the saved line still works after resuming, and "Go on" continues
        // to the following line.
        Assert.Equal("third", Said);
    }
}
