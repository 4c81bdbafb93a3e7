/*
 * Exercises single components outside the story flow: the sprite-part source and its state asset
 * built from one park JSON file, the preview renderer, both message-box kinds, the text glitch
 * effect, post-processing start-up, the API client against a local server, and the line-logging
 * file reader. Each test creates its objects either as assets whose members are set by name with
 * Scenes.Set, or as scene objects inside EngineHost.BuildScene. It then advances time with Frame,
 * RunFor or RunUntil. Results are checked against the ScreenText dump of the scene, the captured
 * Log, or the components' own properties.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using TMPro;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

public class ComponentTests : TestGame
{
    /// <summary>
    /// The same park JSON fills both the parts source (as its Metadata text asset) and the state
    /// asset (overwritten onto its fields), so keys, canvas size and the day/evening states in
    /// every test below come from this one file.
    /// </summary>
    static readonly string Park = File.ReadAllText(Path.Combine(Data, "backgrounds", "park.json"));

    /// <summary>
    /// The name goes on both the texture and the sprite. The tests show parts matched to sprites by
    /// name: a sprite named "trees" answers the key "park/trees.png".
    /// </summary>
    static Sprite Spr(string name)
    {
        var s = Sprite.Create(new Texture2D(64, 64) { name = name }, default, default);
        s.name = name;
        return s;
    }

    /// <summary>
    /// LoadAsset's callback sets the Metadata and Sprites members before the asset is handed back.
    /// The sprite list keeps the order given here, which the tests use to show that part order
    /// follows the metadata instead.
    /// </summary>
    static InUnitySpritePartsSource Source(params Sprite[] sprites) => EngineHost.LoadAsset<InUnitySpritePartsSource>(s =>
    {
        Scenes.Set(s, "Metadata", new TextAsset(Park));
        Scenes.Set(s, "Sprites", sprites.ToList());
    });

    /// <summary>
    /// The source is assigned before the JSON is overwritten onto the asset, so the states read
    /// from park.json can resolve their keys against that source.
    /// </summary>
    static PartialSpriteScrObj States(InUnitySpritePartsSource source) => EngineHost.LoadAsset<PartialSpriteScrObj>(p =>
    {
        Scenes.Set(p, "SpritePartsSource", source);
        JsonUtility.FromJsonOverwrite(Park, p);
    });

    /// <summary>
    /// With worldPositionStays false, the child keeps its local values instead of being moved to
    /// hold its world pose. It therefore sits at the parent's origin, and under a canvas its
    /// RectTransform size is set directly by the caller.
    /// </summary>
    static GameObject Child(string name, GameObject parent)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent.transform, false);
        return g;
    }

    [Fact]
    public void PartsSourceReadsMetadataAndItsMenusAndReload()
    {
        // GetAllParts yields the metadata order (trees, sky_evening, sky_day), not the order of
        // the sprite list. Keys() is compared only after sorting, so its order is not part of the
        // contract.
        var trees = Spr("trees");
        var src = Source(Spr("sky_day"), trees, Spr("sky_evening.png"));
        string[] keys = { "park/trees.png", "park/sky_evening.png", "park/sky_day.png" };
        Assert.Equal(keys, src.GetAllParts().Select(p => p.partInfo.Key));
        Assert.Equal(keys.Order(), src.Keys().Order());
        Assert.Same(trees, src.GetPart("park/trees.png").GetSprite());
        // A sprite named "sky_evening.png" does not match the key "park/sky_evening.png". A sprite
        // name that still carries its extension is therefore not a match, and GetSprite gives
        // null.
        Assert.Null(src.GetPart("park/sky_evening.png").GetSprite());
        Assert.Equal((1920, 1080), (src.GetCanvasWidth(), src.GetCanvasHeight()));

        // The menus: sprites of the asset's folder only, parts matched to them.
        var folderTrees = Spr("trees");
        // Only the source and the trees sprite share the Assets/Park folder. The sky_day sprite is
        // saved under Assets/Other so the folder rule can be seen to exclude it.
        AssetDatabase.CreateAsset(src, "Assets/Park/park.asset");
        AssetDatabase.CreateAsset(folderTrees, "Assets/Park/trees.asset");
        AssetDatabase.CreateAsset(Spr("sky_day"), "Assets/Other/sky_day.asset");
        src.AutoPopulateSprites();
        // AutoPopulateSprites alone does not rematch parts. ReEnumerateParts has to follow it
        // before GetPart sees the new sprites.
        src.ReEnumerateParts();
        Assert.Same(folderTrees, src.GetPart("park/trees.png").GetSprite());
        // The sprite list given at creation also held a sky_day sprite, yet the part is now empty.
        // Auto-population therefore replaces the list instead of adding to it.
        Assert.Null(src.GetPart("park/sky_day.png").GetSprite());

        // A domain reload rebuilds the lost lookup.
        Scenes.Set(src, "PartsDict", null);
        AssetDatabase.Refresh();
        // After the lookup is cleared and the refresh runs, the part resolves to the folder
        // sprite. The rebuild therefore works from the current sprite list, not the one set at
        // creation.
        Assert.Same(folderTrees, src.GetPart("park/trees.png").GetSprite());
    }

    [Fact]
    public void SpriteStatesAddUpdateAndForceRebuild()
    {
        var states = States(Source(Spr("sky_day"), Spr("trees")));
        Assert.Equal(new[] { "day", "evening" }, states.GetAllkeys());
        Assert.Equal(new[] { "park/sky_day.png", "park/trees.png" }, states.GetPartsForState("day").Select(p => p.partInfo.Key));
        // TryAddState refuses an existing name and leaves that state untouched: the count stays 2
        // and "day" keeps both of its keys, as the next two asserts check.
        Assert.False(states.TryAddState("day", "park/trees.png"));
        Assert.Equal(2, states.GetAllStates().Count());
        Assert.Equal(2, states.GetState("day").ActiveSpriteKeys.Length);
        Assert.True(states.AddOrUpdateState("day", "park/trees.png"));
        // AddOrUpdateState replaces the key list of an existing state rather than appending, so
        // "day" drops from two keys to one. For an unknown name such as "night" it adds a state,
        // giving three.
        Assert.Equal(new[] { "park/trees.png" }, states.GetState("day").ActiveSpriteKeys);
        Assert.True(states.AddOrUpdateState("night", "park/sky_evening.png"));
        Assert.Equal(3, states.GetAllStates().Count(s => states.HasState(s.StateName)));

        // The list edited (as the inspector does) counts after the forced rebuild.
        JsonUtility.FromJsonOverwrite("{\"AllStates\":[{\"StateName\":\"dusk\"}]}", states);
        // Overwriting the serialized list does not update the name lookup, so HasState misses
        // "dusk" until ReEnumerateParts rebuilds it. After the rebuild the list holds only "dusk";
        // day, evening and night are gone.
        Assert.False(states.HasState("dusk"));
        states.ReEnumerateParts();
        Assert.Equal(new[] { "dusk" }, states.GetAllkeys());
    }

    [Fact]
    public void RenderPreviewDrawsPartsScaledToItsPixelSize()
    {
        var states = States(Source(Spr("sky_day"), Spr("trees")));
        PartialSpriteManager psm = null;
        EngineHost.BuildScene(() =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            var canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            // The reference resolution is twice 1920x1080. The expected preview is half the
            // 1920x540 rect, giving 960x270.
            canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(3840, 2160);
            var g = Child("Park", canvas);
            ((RectTransform)g.transform).sizeDelta = new Vector2(1920, 540);
            psm = g.AddComponent<PartialSpriteManager>();
            psm.previewImage = g.AddComponent<RawImage>();
            psm.PartialSpriteSource = states;
        });
        // 960x270 pixels: the 1920x1080 metadata at a quarter.
        psm.RenderPreview("park/sky_day.png", "park/trees.png");
        // The parts are drawn at 480x270, the 1920x1080 metadata divided by 4 on both axes. The
        // trees part is accordingly placed at y 135 with height 135. That factor fits the
        // 270-pixel height, while the 960 width leaves room to spare, so the smaller ratio
        // governs.
        Assert.Contains("Park raw=1920x540 sky_day(0,0,480,270) trees(0,135,480,135)\n", ScreenText);
        Assert.Equal((960, 270), (psm.previewImage.texture.width, psm.previewImage.texture.height));
        // GetAllPartsKeys lists all three metadata parts, not only the two passed to
        // RenderPreview.
        Assert.Equal(3, psm.GetAllPartsKeys().Count());

        // Outside a canvas the screen is the reference; a part without sprite is skipped.
        psm.transform.SetParent(null, false);
        psm.RenderPreview("park/sky_evening.png", "park/trees.png");
        // Without a canvas the texture is 1920x540, so the factor is min(1920/1920, 540/1080) =
        // 0.5. Trees becomes (0,270,960,270), and sky_evening, which has no sprite, draws nothing.
        Assert.Contains("Park raw=1920x540 trees(0,270,960,270)\n", ScreenText);
        Assert.Equal(1920, psm.previewImage.texture.width);
        psm.gameObject.SetActive(false);
        // Deactivating the object leaves the RawImage without a texture.
        Assert.Null(psm.previewImage.texture);
    }

    [Fact]
    public void MessageBoxesShowHideFadeAndReportAfterTheFade()
    {
        MessageBox mb = null;
        MessageBoxSpriteController box = null;
        EngineHost.BuildScene(() =>
        {
            mb = new GameObject("MessageBox").AddComponent<MessageBox>();
            mb.RootGameObject = Child("Box", mb.gameObject);
            mb.tmpro = Child("Message", mb.RootGameObject).AddComponent<TextMeshProUGUI>();
            mb.okbtntmpro = Child("OK", mb.RootGameObject).AddComponent<TextMeshProUGUI>();
            mb.cancelbtntmpro = Child("Cancel", mb.RootGameObject).AddComponent<TextMeshProUGUI>();
            var g = new GameObject("Dialog");
            g.AddComponent<CanvasGroup>();
            g.AddComponent<TextMeshProUGUI>();
            box = g.AddComponent<MessageBoxSpriteController>();
            foreach (var name in new[] { "OKBtn", "CancelBtn" })
            {
                var b = Child(name, g);
                b.AddComponent<TextMeshProUGUI>().text = name;
                Scenes.Set(box, name, b.AddComponent<Button>());
            }
        });
        // Before Show nothing renders the Cancel label with a quoted text.
        Assert.DoesNotContain("Cancel \"", ScreenText);
        mb.Show("Saved");
        // Show sets only the message and fills the buttons with the default labels "OK" and
        // "Cancel". DisplayMessage, below, supplies its own labels instead.
        Assert.Contains("Message \"Saved\"\n    OK \"OK\"\n    Cancel \"Cancel\"", ScreenText);
        mb.Hide();
        Assert.False(mb.RootGameObject.activeSelf);
        // Hide both deactivates the root and empties the message text, so a later Show does not
        // start with stale text.
        Assert.Equal("", mb.tmpro.text);
        mb.DisplayMessage("Quit?", "Yes", "No");
        Assert.Contains("Message \"Quit?\"\n    OK \"Yes\"\n    Cancel \"No\"", ScreenText);

        var results = new List<MessageBoxResult>();
        box.OnResultCallback = results.Add;
        var group = box.GetComponent<CanvasGroup>();
        // With the second argument false, the cancel button is hidden.
        box.SetMessage("Save?", false);
        Assert.DoesNotContain("CancelBtn", ScreenText);
        // A null message keeps the earlier "Save?" text, so this call only switches the cancel
        // button back on.
        box.SetMessage(null, true);
        Assert.Contains("Dialog \"Save?\"\n  OKBtn \"OKBtn\"\n  CancelBtn", ScreenText);
        box.FadeOut();
        // 0.6 s is enough for either fade to reach its end value.
        EngineHost.RunFor(0.6f);
        Assert.Equal(0, group.alpha);
        box.FadeIn();
        EngineHost.RunFor(0.6f);
        Assert.Equal(1, group.alpha);

        Commands.Apply("click OKBtn");
        EngineHost.RunFor(0.4f);
        // The click starts the fade-out, and the callback fires only once the fade ends: nothing
        // is reported at 0.4 s, but OK is reported by 0.6 s with alpha at 0.
        Assert.Empty(results);
        EngineHost.RunFor(0.2f);
        Assert.Equal(0, group.alpha);
        Assert.Equal(new[] { MessageBoxResult.OK }, results);
        Commands.Apply("click CancelBtn");
        EngineHost.RunFor(0.6f);
        // Results arrive in click order; the Cancel click adds a second entry after its own fade.
        Assert.Equal(new[] { MessageBoxResult.OK, MessageBoxResult.Cancel }, results);
    }

    [Fact]
    public void TextGlitchJittersRecoloursAndSwapsLetters()
    {
        TMP_Text text = null;
        EngineHost.BuildScene(() =>
        {
            text = new GameObject("Title").AddComponent<TextMeshProUGUI>();
            text.color = new Color(0, 1, 0, 1);
            // The last character needs the fallback font, so the text has a second mesh. That is
            // the one reached through meshInfo[1] below.
            text.text = "GlitchЯ"; // Я: from the fallback font, in a sub-mesh of its own
            text.gameObject.AddComponent<TextGlitchScript>();
        });
        Color32[] palette = { Color.red, Color.black, Color.white, Color.gray };
        // A frame counts as glitched when the renderer shows the text's own mesh, the first vertex
        // has moved off x 0, and every vertex colour in both the main mesh and the fallback
        // sub-mesh comes from the palette. The starting green is not in the palette, so it fails
        // the check.
        bool Glitched() => text.canvasRenderer.mesh == text.mesh && text.mesh.vertices[0].x != 0
            && text.mesh.colors32.All(c => palette.Contains(c)) && text.textInfo.meshInfo[1].mesh.colors32.All(c => palette.Contains(c));
        // Requiring two materials proves the fallback sub-mesh exists while the glitch holds, so
        // the sub-mesh colour check is meaningful.
        RunUntil(() => Glitched() && text.textInfo.materialCount == 2);
        // The comparison ignores case, so only a letter actually replaced by a different one ends
        // the wait, not a case flip.
        RunUntil(() => text.text.ToLowerInvariant() != "glitchя");
        RunUntil(Glitched);
    }

    [Fact]
    public void PostProcessingTurnsOnVolumeAndChromaticAberration()
    {
        Volume volume = null;
        var profile = ScriptableObject.CreateInstance<VolumeProfile>();
        var aberration = profile.Add<ChromaticAberration>();
        // Both the volume and the effect start switched off. The single frame after the scene is
        // built must turn on both and set intensity to 1.
        aberration.active = false;
        EngineHost.BuildScene(() =>
        {
            var g = new GameObject("PostProcessing");
            volume = g.AddComponent<Volume>();
            volume.profile = profile;
            volume.enabled = false;
            g.AddComponent<PostProcessingManager>();
        });
        EngineHost.Frame();
        Assert.True(volume.enabled);
        Assert.True(aberration.active);
        Assert.Equal(1f, aberration.intensity.value);
    }

    [Fact]
    public void ApiManFetchesTokenAndChecksLogin()
    {
        // Port 0 lets the server take a free port, which server.Port then reports for the base
        // URI. The finally block stops the server even when an assert throws.
        var server = ApiServer.Start(0);
        try
        {
            var creds = ScriptableObject.CreateInstance<APICreds>();
            creds.baseUri = $"http://127.0.0.1:{server.Port}/api/";
            creds.TokenDto = new GameClientAccessTokenRequestDto();
            var api = new APIMan(creds);
            // Task.Run(...).Result blocks the test until the request finishes. With an empty DTO
            // the server answers Unauthorized, which is logged, and the login check fails too.
            Assert.False(Task.Run(api.FetchAccessToken).Result);
            Assert.True(Logged("Failed to get access token: Unauthorized"));
            Assert.False(Task.Run(api.IsLoginValid).Result);

            creds.TokenDto = new GameClientAccessTokenRequestDto { ClientName = "vn", ClientTokenString = "secret" };
            Assert.True(Task.Run(api.FetchAccessToken).Result);
            // The token is read from the private field by reflection and must be 32 lowercase hex
            // characters.
            var token = typeof(APIMan).GetField("currentAccessToken", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(api);
            Assert.Matches("^[0-9a-f]{32}$", (string)token);
            Assert.True(Task.Run(api.IsLoginValid).Result);
        }
        finally { server.Stop(); }
    }

    [Fact]
    public void TestFilesLogsEachLine()
    {
        EngineHost.BuildScene(() =>
            Scenes.Set(new GameObject("Files").AddComponent<TestFiles>(), "fileName", new TextAsset("first line\r\nsecond\n\nlast")));
        EngineHost.Frame();
        // Both "\r\n" and "\n" end a line, and the blank line between them is logged as an empty
        // entry. Only entries of type Log are compared.
        Assert.Equal(new[] { "first line", "second", "", "last" }, Log.Where(l => l.type == LogType.Log).Select(l => l.text));
    }
}
