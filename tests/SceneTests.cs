/*
 * Runs short scene scripts and checks what they leave on screen. It covers typed dialogue, name
 * fading and the history panel, background cross-fades, characters and their order, audio, choice
 * menus, timed alerts, auto and skip modes, and resetting the choice box. Each test starts a named
 * script, then moves it on with taps and clicks through Do or Commands.Apply plus explicit time
 * steps. It reads the results from ScreenText, Said, Log or the systems' singleton instances.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class SceneTests : TestGame
{
    [Fact]
    public void SayTypesFadesTheNameAndKeepsTheHistory()
    {
        StartStory("scene_say");
        Assert.Contains("Name \"Hana\"\n", ScreenText);
        Commands.Apply("tap");
        EngineHost.Frame();
        // One frame after the tap, only the first two characters have been typed. A second later
        // the line is complete.
        Assert.Equal("a ", Said);
        EngineHost.RunFor(1);
        Assert.Equal("a quiet line", Said);
        // The unnamed line fades the name root out to alpha 0.
        Assert.Equal(0, DialogueSystem.instance.dialogueContainer.nameRoot.GetComponent<CanvasGroup>().alpha);
        Do("tap");
        // This line continues the previous one: " more" is appended instead of replacing it.
        Assert.Equal("a quiet line more", Said);
        Do("tap");
        Assert.Contains("Name \"Hana\" color=(1.00,0.00,0.00,1.00)", ScreenText);
        Do("tap");
        Assert.DoesNotContain("\"red\"", ScreenText);
        Do("click History");
        // The history puts each entry on its own line and prefixes the speaker's name where there
        // is one. The appended " more" follows a blank line.
        Assert.Contains("HistoryText \"\\nHana: \"hello there\"\\na quiet line\\n\\n more\\nHana: \"red\"\"", ScreenText);
        Do("click Close");
        Assert.DoesNotContain("Close", ScreenText);
        Do("tap");
        Do("click History");
        Assert.Contains("Text \"red\"", ScreenText);
        Assert.Contains("Close \"Close\"", ScreenText);
        Assert.DoesNotContain("HistoryText", ScreenText);
    }

    [Fact]
    public void BackgroundFadesInOverTheOldOneFromItsParts()
    {
        // The state callback sets the last background before the script runs, so the day
        // background is already drawn when the script's change arrives.
        StartStory("scene_bg", s => s.LastBackground = ("park", "day"));
        const string day = "Background(Clone) raw=1920x1080 sky_day(0,0,1920,1080) trees(0,540,1920,540)\n";
        Assert.Contains(day, ScreenText);
        Commands.Apply("tap");
        EngineHost.RunFor(0.25f);
        // 0.25 s into the change, the new evening background is drawn at alpha 0.75 on top of the
        // unchanged day one.
        Assert.Contains(day + "    Background(Clone) alpha=0.75 raw=1920x1080 sky_evening(0,0,1920,1080) trees(0,540,1920,540)", ScreenText);
        EngineHost.RunFor(1);
        // Once the fade ends, the old background is removed and only one remains.
        Assert.Single(Regex.Matches(ScreenText, "Background"));
        Assert.Contains("sky_evening", ScreenText);
    }

    /// <summary>
    /// Sibling index is the draw order among the characters' siblings: a higher index draws on top.
    /// </summary>
    static int Index(string name) => CharacterSystem.instance.CharacterPool[name].transform.GetSiblingIndex();

    [Fact]
    public void CharactersShowMoveResizeReorderAndHide()
    {
        StartStory("scene_chars");
        // The test content holds one character; a second one shares its sprite.
        var cs = CharacterSystem.instance;
        cs.AvailableCharacters.Add(new CharacterDefinition { CharacterName = "aki", PartialSprite = cs.AvailableCharacters[0].PartialSprite });
        Do("tap");
        Assert.Contains("Character(Clone) pos=(-300,0) raw=600x900 body(0,0,600,900) face_neutral(200,100,200,150)", ScreenText);
        Assert.Equal(1, Index("hana"));
        Do("tap");
        Assert.Equal(1, Index("aki"));
        Do("tap");
        Assert.Equal(0, Index("aki"));
        Assert.Contains("Character(Clone) pos=(0,100) scale=(2,2) raw=300x450", ScreenText);
        // An unknown character name logs two separate messages.
        Assert.True(Logged("Character bo not found"));
        Assert.True(Logged("Character bo Does not exist"));
        Commands.Apply("tap");
        EngineHost.RunFor(0.25f);
        // The message is checked at 0.25 s, while the fade is still running.
        Assert.Contains("Character(Clone) alpha=0.25 pos=(300,0)", ScreenText); // the old one fades out meanwhile
        EngineHost.RunFor(1);
        Assert.Single(Regex.Matches(ScreenText, "Character"));
        Assert.Contains("Character(Clone) pos=(200,0) raw=600x900 body(0,0,600,900) face_neutral", ScreenText);
    }

    [Fact]
    public void AudioPlaysAndStops()
    {
        StartStory("scene_audio");
        Assert.Contains("audio=birds", ScreenText);
        Do("tap");
        Assert.False(Find<AudioSource>().isPlaying);
        // Stopping the music and asking for an unknown clip both happen on this tap; the unknown
        // clip is only logged.
        Assert.True(Logged("Could not find the requested audio clip nope"));
    }

    [Fact]
    public void ChoiceFadesInBlocksTapsAndJumpsToTheClickedLabel()
    {
        StartStory("scene_choice");
        // A choice whose data key is missing is logged when the script reaches it.
        Assert.True(Logged("ChoiceData with key nope was not found"));
        Commands.Apply("tap");
        EngineHost.RunFor(0.05f);
        Assert.Contains("Label alpha=0.19 \"Go left\"", ScreenText);
        // The labels fade in one after another: at 0.05 s the first is at alpha 0.19 and the
        // second is not shown yet.
        Assert.DoesNotContain("Go right", ScreenText);
        // A tap while the menu is fading in completes the fade instead of advancing the story.
        Do("tap");
        Assert.Matches("Arrow image=Arrow\\s+Label \"Go left\"\\s+Label \"Go right\"\n", ScreenText);
        Assert.DoesNotContain("Drop", ScreenText);
        Assert.Empty(Said);
        Do("click Go right");
        Assert.Equal("went right", Said);
        // A newly constructed ChoiceManager reports the menu hidden, so isVisible does not depend
        // on the instance.
        Assert.False(new ChoiceManager().isVisible);
        Do("tap");
        Assert.Equal("after", Said);
        Do("tap");
        // Reaching the choice again shows one "Go left", so the earlier menu's entries were not
        // kept.
        Assert.Single(Regex.Matches(ScreenText, "Go left"));
    }

    [Fact]
    public void AlertRemovesItselfAfterItsTimeout()
    {
        StartStory("scene_alert");
        Assert.Contains("Alert(Clone) \"Hi\"", ScreenText);
        EngineHost.RunFor(1.5f);
        Assert.DoesNotContain("\"Hi\"", ScreenText);
        // "Hi" is gone by 1.5 s while "Bye" is still shown; "Bye" lasts less than 2 s more.
        Assert.Contains("Alert(Clone) \"Bye\"", ScreenText);
        EngineHost.RunFor(2);
        Assert.DoesNotContain("Bye", ScreenText);
    }

    [Fact]
    public void AutoRunsUntilClickedAgainAndSkipUntilAChoice()
    {
        StartStory("scene_auto");
        Do("click Auto");
        // Auto runs on its own up to line "6" and stops there; clicking Auto again does not
        // advance it further.
        Assert.Equal("6", Said);
        Do("click Auto");
        Assert.Equal("6", Said);
        Commands.Apply("click Auto");
        Do("tap");
        Assert.Equal("7", Said);
        Do("click Skip");
        // Skip runs ahead to "9" and stops where a choice waits, whose "Stop" label is then on
        // screen.
        Assert.Equal("9", Said);
        Assert.Contains("\"Stop\"", ScreenText);
    }

    [Fact]
    public void ChoiceManagerResetHidesAndClearsTheMenu()
    {
        StartStory("scene_choice");
        Do("tap");
        var cm = new ChoiceManager();
        var list = ChoiceSystem.instance.choiceMenuContainer.choiceList.transform;
        Assert.True(cm.isVisible);
        cm.ResetChoiceBox();
        Assert.False(cm.isVisible);
        // ResetChoiceBox hides the menu at once, but the two entries stay until the next frame
        // removes them.
        Assert.Equal(2, list.childCount);
        EngineHost.Frame();
        Assert.Equal(0, list.childCount);
    }
}
