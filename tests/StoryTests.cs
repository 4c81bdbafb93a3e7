/*
 * Covers script loading and the line runner. It checks goto jumps, starting the named script or
 * the startup script, restoring the background, and advancing by taps, keys, line moves and
 * reload. It also checks parsing of each argument kind under a comma-decimal culture, and that bad
 * lines and unknown labels are logged while the story goes on. StartStory takes the script name
 * and an optional edit of the state before the start, and returns that state for later checks.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class StoryTests : TestGame
{
    const string Long = "This line is long enough to keep typing for a while.";

    [Fact]
    public void GotoContinuesAtItsLabelAsAChoiceDoes()
    {
        StartStory();
        Assert.Equal("one", Said);
        Do("tap");
        Assert.Equal("two", Said);
        Do("tap");
        Assert.Equal("three", Said);
        Do("tap");
        Assert.Equal("four", Said);
    }

    [Fact]
    public void LoadRunsTheNamedScriptElseStartupAndRestoresTheBackground()
    {
        StartStory(null); // no CurrentScript: "startup"
        Assert.Equal("one", Said);
        // A CurrentLine of 99, past the six cached lines, still shows the first line. The saved
        // evening background is drawn from LastBackground.
        var state = StartStory("story_advance", s => { s.LastBackground = ("park", "evening"); s.CurrentLine = 99; });
        Assert.Equal("first", Said);
        Assert.Equal(6, FindStory().GetCurrentScriptLinesCache.Count);
        Assert.Equal(1, state.Labels["mid"]);
        Assert.Contains("sky_evening", ScreenText);
        StartStory("nope");
        Assert.True(Logged("Startup script 'nope' not found!"));
    }

    [Fact]
    public void TapAndKeysAdvanceHurryMoveAndReload()
    {
        var state = StartStory("story_advance");
        Commands.Apply("tap");
        EngineHost.Frame();
        // Each tap while a line is typing moves it further along ("Th", then "This line is"),
        // until the third tap shows it whole.
        Assert.Equal("Th", Said);
        Commands.Apply("tap");
        EngineHost.Frame();
        Assert.Equal("This line is", Said);
        Commands.Apply("tap");
        EngineHost.Frame();
        Assert.Equal(Long, Said);
        Do("key Space");
        // Space adds the next part of the same line, " +", and the following tap does not change
        // the text.
        Assert.Equal(Long + " +", Said);
        Do("tap");
        Assert.Equal(Long + " +", Said);
        Do("tap");
        Assert.Equal("end", Said);
        Do("key LeftArrow");
        Do("key LeftArrow");
        Do("key RightArrow");
        Assert.Equal(5, state.CurrentLine);
        Commands.Apply("key R");
        RunUntil(() => state.CurrentLine == 6);
        Assert.Equal(6, FindStory().GetCurrentScriptLinesCache.Count);
        EngineHost.RunFor(1);
        Do("tap"); // past the end: nothing more runs
        Assert.Equal("end", Said);
        Assert.DoesNotContain(Log, l => l.type is LogType.Error or LogType.Exception); // the label line was skipped, not parsed
    }

    [Fact]
    public void ArgumentsOfEveryKindReachTheirCommand()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // numbers in scripts don't follow the culture
        StartStory("story_args");
        Assert.Contains("Name \"Hana\" color=(1.00,0.00,0.00,1.00)", ScreenText);
        Assert.Equal("hi", Said);
        Do("tap");
        // The quoted argument keeps its escaped quotes, the comma and parentheses inside the
        // quotes, and the escaped line break.
        Assert.Equal("say \"hi, (you)\"\n\"bye\"", Said);
        Assert.Contains("Character(Clone) pos=(100,-50)", ScreenText);
        Assert.Contains("Alert(Clone) \"True\"", ScreenText);
        Assert.Contains("Alert(Clone) \"a, b\"", ScreenText);
        EngineHost.RunFor(0.75f);
        Assert.DoesNotContain("True", ScreenText);
        Assert.Contains("a, b", ScreenText);
        EngineHost.RunFor(0.5f);
        // The two alerts have different timeouts: "True" is gone by 0.75 s, while "a, b" lasts
        // past that and is gone by 1.25 s.
        Assert.DoesNotContain("a, b", ScreenText);
    }

    [Fact]
    public void BadLinesAndUnknownLabelsAreLoggedAndTheStoryGoesOn()
    {
        StartStory("story_bad");
        Do("tap");
        Assert.Equal("a", Said);
        // The unparsable line, the unknown command and the missing goto label are each logged. The
        // next tap still reaches "b".
        Assert.True(Logged("Parse error at no command here"));
        Assert.True(Logged("Unknown command Nothing"));
        Assert.True(Logged("Destination label nowhere was not found."));
        Do("tap");
        Assert.Equal("b", Said);
    }
}
