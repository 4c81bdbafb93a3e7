/*
 * Checks the in-game phone. Scripts can open, close and lock it, and drags or the L/R keys change
 * its page and its dot row. A copy with one dock icon too many ends up trimmed. The status widgets
 * map battery level, signal strength, hours and seconds to colours, images and text. The phone's
 * state is read through Find on its components, and the page dots are read off ScreenText.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PhoneTests : TestGame
{
    const string NoNeed = "I don't need to use this right now.";
    static bool IsOpen => Find<PAnimationManager>().IsPhoneOpen;
    static string AnimState => Find<Animator>().CurrentState;
    /// <summary>
    /// One character per Dot image in screen order: 'O' for DotBig, 'o' otherwise. "Oo" therefore
    /// means the first of two pages is current.
    /// </summary>
    static string Dots => string.Concat(ScreenText.Split('\n').Where(l => l.Contains("image=Dot")).Select(l => l.Contains("DotBig") ? 'O' : 'o'));

    [Fact]
    public void ScriptOpensClosesAndRestrictsThePhone()
    {
        StartStory("phone_open");
        Assert.Equal("OpenAnimation", AnimState);
        Assert.True(IsOpen);
        Do("tap");
        Assert.Equal("CloseAnimation", AnimState);
        Assert.False(IsOpen);
        Do("tap");
        Do("click Phone");
        Assert.Contains("\"Not now.\"", ScreenText);
        // While the script restricts the phone, clicking it only shows "Not now." and no open
        // animation starts.
        Assert.Equal("CloseAnimation", AnimState);
        Do("tap");
        Do("click Messages");
        Assert.DoesNotContain(NoNeed, ScreenText);
        Commands.Apply("click Phone");
        Assert.Equal("OpenAnimation", AnimState);
        // The open animation starts at once, but IsOpen turns true only once it has run; 0.55 s is
        // enough.
        Assert.False(IsOpen);
        EngineHost.RunFor(0.55f);
        Assert.True(IsOpen);
        Do("click Messages");
        Assert.Contains(NoNeed, ScreenText);
        Do("click Underlay");
        Assert.False(IsOpen);
    }

    [Fact]
    public void DragsAndLRKeysChangeThePageAndItsDots()
    {
        StartStory();
        // A right-to-left drag of 400 pixels. With the phone closed it is ignored.
        Do("drag 900 500 500 500");
        Assert.Equal("Oo", Dots); // closed: no swipe
        Do("click Phone");
        Do("drag 900 500 500 500");
        Assert.Equal("oO", Dots);
        Do("key R");
        Assert.Equal("Oo", Dots);
        Do("key L");
        Assert.Equal("oO", Dots);
        Do("drag 500 500 900 500");
        Assert.Equal("Oo", Dots);

        // A phone whose dock holds more icons than its list of apps: one icon an app.
        var off = new GameObject("Off");
        off.SetActive(false);
        // The copy is made under an inactive parent. Its components therefore start only when
        // "Off" is activated, after the extra dock icon has been added.
        var phone = Object.Instantiate(Find<PPageManager>().gameObject, off.transform);
        var dock = phone.GetComponentsInChildren<Transform>(true).First(t => t.name == "Dock");
        Object.Instantiate(dock.GetChild(0).gameObject, dock);
        off.SetActive(true);
        EngineHost.Frame();
        // The dock began with one more child than this. After activation and one frame it holds
        // two, one per app.
        Assert.Equal(2, dock.childCount);
    }

    [Fact]
    public void StatusWidgetsShowBatterySignalDateAndClock()
    {
        StartStory();
        var battery = Find<InGamePhoneBatteryMgr>();
        var fill = battery.GetComponentInChildren<Image>();
        Color high = new Color32(113, 161, 85, 255), low = new Color32(224, 153, 61, 255), veryLow = new Color32(191, 63, 62, 255);
        // Each pair sits on either side of a threshold. 0.265 is still high while 0.26 is low, and
        // 0.165 is still low while 0.16 is very low, so the colour changes between each pair of
        // levels.
        foreach (var (level, color) in new[] { (0.265f, high), (0.26f, low), (0.165f, low), (0.16f, veryLow) })
        {
            battery.BatteryLevel = level;
            Assert.Equal((level, color), (battery.GetComponent<Slider>().value, fill.color));
        }
        var signal = Find<PSignalManager>();
        signal.SignalStrength = 0;
        Assert.Contains("\"No signal\"", ScreenText);
        // At strength 0 the text "No signal" replaces the bars image. Strengths 1 to 4 choose
        // Signal1 to Signal4 and remove that text.
        Assert.DoesNotContain("image=Signal", ScreenText);
        for (int i = 1; i <= 4; i++)
        {
            signal.SignalStrength = i;
            Assert.Contains($"Bars image=Signal{i}\n", ScreenText);
            Assert.DoesNotContain("No signal", ScreenText);
        }
        Find<PDateManager>().TimeInHours = 47;
        // 86400 + 13 × 3600 + 5 × 60 + 59 = 133559 seconds. The whole day is dropped and the 59
        // seconds are cut off, not rounded, so both clocks show 13:05.
        Find<PClockManager>().CurrentTimeInSeconds = 86400 + 13 * 3600 + 5 * 60 + 59;
        Assert.Contains("Date \"Fri 02 Jan\"", ScreenText);
        Assert.Contains("Clock \"13:05\"", ScreenText);
        Assert.Contains("LockClock \"13:05\"", ScreenText);
    }
}
