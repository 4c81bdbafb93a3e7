// The game's three scenes, built in code from the real classes with their serialized fields set as
// a scene file would set them. Prefabs are templates under the inactive root "Prefabs".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

/// <summary>
/// Each Build method creates one scene's whole hierarchy from nothing when EngineHost loads that
/// scene by the name registered for it. Register must run first, because it sets the assets folder
/// that Files and the label folder depend on.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Set only by Register; Files combines it with subfolder names, so no scene can be built
    /// before Register has run.
    /// </summary>
    static string assets;
    // The Game scene's loading overlay: while it shows, the game is loading or saving.
    public static GameObject LoadingOverlay;

    public static void Register(string assetsDir)
    {
        assets = assetsDir;
        // The "essentials" label resolves to the assets folder; BuildLoading's
        // EssentialsLabelReference uses the same string, so the two must match.
        Addressables.SetLabelFolder("essentials", assetsDir);
        // These names are the keys EngineHost loads by: Program loads "Loading", and the
        // AssetReference values "Game" and "HomeScreen" below name the other two.
        EngineHost.RegisterScene("Loading", BuildLoading);
        EngineHost.RegisterScene("Game", BuildGame);
        EngineHost.RegisterScene("HomeScreen", BuildHomeScreen);
    }

    // Sets a field (or a [field: SerializeField] property) by name, private ones too.
    public static void Set(object target, string field, object value)
    {
        // DeclaredOnly together with the BaseType walk searches each class in the chain on its
        // own. This finds private fields declared in a base class, which a lookup on the derived
        // type alone would miss.
        const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var fi = t.GetField(field, f);
            // At each level a field wins over a property of the same name, and the nearest type
            // wins over its base types.
            if (fi != null) { fi.SetValue(target, value); return; }
            var p = t.GetProperty(field, f);
            if (p != null) { p.SetValue(target, value); return; }
        }
        // Reached only when no type in the chain has the name, so a misspelt or renamed field
        // stops the scene build here instead of leaving the field unset.
        throw new MissingFieldException(target.GetType().Name, field);
    }

    /// <summary>
    /// Parenting with worldPositionStays false keeps the new object's local values as created. The
    /// size is set only when w is positive, so Go("Tap", canvas, 1920, 1080) fills the canvas while
    /// Go("Name", dialogue) keeps its default size.
    /// </summary>
    static GameObject Go(string name, GameObject parent, float w = 0, float h = 0)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform, false);
        if (w > 0) ((RectTransform)g.transform).sizeDelta = new Vector2(w, h);
        return g;
    }

    static TextMeshProUGUI Text(string name, GameObject parent, string text = "")
    {
        // The text sits on its own new child object; the default empty text keeps it off Screen's
        // output until something fills it.
        var t = Go(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    // A button whose own object shows its label.
    static Button Btn(string name, GameObject parent, string label = null)
    {
        // The label goes on the button's own object, so Commands.Find matches it through
        // GetComponentInChildren, which also checks the object itself. When label is null, only
        // the object name can match.
        var g = Go(name, parent);
        if (label != null) g.AddComponent<TextMeshProUGUI>().text = label;
        return g.AddComponent<Button>();
    }

    /// <summary>
    /// Both the texture and the sprite carry the name. Screen prints sprite names and the texture
    /// names of raw draws, and Commands matches buttons by sprite name.
    /// </summary>
    static Sprite Blank(string name, int w = 64, int h = 64)
    {
        var s = Sprite.Create(new Texture2D(w, h) { name = name }, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    static GameObject Canvas(string name = "Canvas")
    {
        // With no parent the canvas is a root object, so Screen.Render and Commands.Click reach it
        // through EngineHost.RootObjects.
        var c = Go(name, null, 1920, 1080);
        c.AddComponent<Canvas>();
        c.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
        return c;
    }

    /// <summary>
    /// Files are sorted by path so every list built from them has a fixed order. A missing
    /// subfolder gives an empty list instead of an error, so for example no audio folder means no
    /// audio clips.
    /// </summary>
    static IEnumerable<string> Files(string sub) =>
        Directory.Exists(Path.Combine(assets, sub)) ? Directory.GetFiles(Path.Combine(assets, sub)).OrderBy(x => x) : new string[0];

    /// <summary>
    /// For example "assets/characters/a.json" gives "a", which becomes the background, character,
    /// clip or script name.
    /// </summary>
    static string Name(string file) => Path.GetFileNameWithoutExtension(file);

    public static void BuildLoading()
    {
        // GameManager's Awake keeps the first instance across scene loads and destroys later
        // copies, so building this scene again leaves one manager.
        new GameObject("GameManager").AddComponent<GameManager>();
        var canvas = Canvas();
        var root = Go("Loading", canvas);
        var lsc = root.AddComponent<LoadingSceneController>();
        // Fields filled through Set are found by reflection, so renaming one in the game classes
        // fails here at runtime with MissingFieldException instead of at compile time.
        Set(lsc, "CanvasGroupToFade", root.AddComponent<CanvasGroup>());
        lsc.LargeTitleTmpro = Text("Title", root);
        lsc.PhaseTmpro = Text("Phase", root);
        var sliderRoot = Go("SliderRoot", root);
        Set(lsc, "SliderRootGameObject", sliderRoot);
        Set(lsc, "LoadingSlider", Go("Slider", sliderRoot).AddComponent<Slider>());
        var info = Go("Info", root);
        Set(lsc, "DetailedInfoRootGameObject", info);
        lsc.DetailsTmpro = Text("Details", info);
        lsc.BytesTextTmpro = Text("Bytes", info);
        lsc.Percent0100Tmpro = Text("Percent", info);
        // The message box is a sibling of the Loading root, not its child. The CanvasGroup fade on
        // that root does not multiply into the box's alpha in Screen's walk.
        var mbObj = Go("MessageBox", canvas);
        var mb = mbObj.AddComponent<MessageBox>();
        mb.RootGameObject = Go("Box", mbObj);
        mb.tmpro = Text("Message", mb.RootGameObject);
        // Btn returns the Button; GetComponent then fetches the label Btn put on the same object,
        // which is why these two calls pass a label.
        mb.okbtntmpro = Btn("OK", mb.RootGameObject, "OK").GetComponent<TextMeshProUGUI>();
        mb.cancelbtntmpro = Btn("Cancel", mb.RootGameObject, "Cancel").GetComponent<TextMeshProUGUI>();
        lsc.messageBox = mb;
        Set(lsc, "EssentialsLabelReference", new AssetLabelReference { labelString = "essentials" });
        // "Game" is the scene registered by Register, so the loading controller can move on to
        // BuildGame.
        Set(lsc, "SceneToLoadAfterDone", new AssetReference("Game"));
    }

    // The project holds no home screen code: the scene is empty.
    public static void BuildHomeScreen() { }

    // One background or character JSON file: its parts source and its states.
    [Serializable] class PartsFile { public List<SpritePartInfo> Parts; }

    /// <summary>
    /// Reads the JSON once and uses it three ways. It makes one blank sprite per listed part,
    /// stores the text as the parts source's Metadata, and overwrites the PartialSpriteScrObj's
    /// fields from it. The source is created first so it can be set on the scriptable object.
    /// </summary>
    static PartialSpriteScrObj PartialSprite(string file)
    {
        var json = File.ReadAllText(file);
        // Each part's key gives the sprite name without folder or extension, so a key "p/arm.png"
        // gives a sprite "arm" sized to the part's Width and Height.
        var sprites = JsonUtility.FromJson<PartsFile>(json).Parts
            .Select(p => Blank(Path.GetFileNameWithoutExtension(p.Key), p.Width, p.Height)).ToList();
        var src = EngineHost.LoadAsset<InUnitySpritePartsSource>(s =>
        {
            s.name = Name(file);
            Set(s, "Metadata", new TextAsset(json));
            Set(s, "Sprites", sprites);
            Set(s, "Parts", new List<InUnitySpritePart>());
        });
        return EngineHost.LoadAsset<PartialSpriteScrObj>(p =>
        {
            p.name = Name(file);
            Set(p, "SpritePartsSource", src);
            // FromJsonOverwrite runs last, so any JSON value whose name matches a field replaces
            // what was set before it.
            JsonUtility.FromJsonOverwrite(json, p);
        });
    }

    // A prefab of a drawn partial sprite: PartialSpriteManager, RawImage and CanvasGroup.
    static GameObject SpritePrefab(string name, GameObject prefabs, float w, float h)
    {
        // Templates live under the inactive Prefabs root. previewImage is the RawImage that Screen
        // prints as raw=WxH followed by the texture draws.
        var g = Go(name, prefabs, w, h);
        g.AddComponent<CanvasGroup>();
        g.AddComponent<PartialSpriteManager>().previewImage = g.AddComponent<RawImage>();
        return g;
    }

    /// <summary>
    /// The Button sits on the root and the text on the "Label" child, so Commands.Click finds a
    /// choice by its label text. The Arrow child has no text, so it never shadows the label.
    /// </summary>
    static GameObject ChoicePrefab(string name, GameObject prefabs, bool arrow)
    {
        var g = Go(name, prefabs);
        g.AddComponent<CanvasGroup>();
        g.AddComponent<Button>();
        if (arrow) Go("Arrow", g).AddComponent<Image>().sprite = Blank("Arrow");
        Text("Label", g);
        return g;
    }

    /// <summary>
    /// Each name becomes one app icon with a blank sprite of the same name, so Apps("Notes",
    /// "Music") gives two icons named Notes and Music.
    /// </summary>
    static PageItemsObj Apps(params string[] names) => EngineHost.LoadAsset<PageItemsObj>(p =>
        p.Apps = names.Select(n => new InGameCellphoneAppIconObj { AppName = n, Icon = Blank(n) }).ToList());

    public static void BuildGame()
    {
        Go("Main Camera", null).AddComponent<Camera>();
        var prefabs = Go("Prefabs", null);
        // Deactivating the root makes Screen.Walk and Commands.Find skip every template below it,
        // so prefabs never print and are never clicked.
        prefabs.SetActive(false);
        var canvas = Canvas();
        canvas.AddComponent<CanvasSystem>().MainCanvas = canvas;
        var systems = Go("Systems", null);

        var bgRoot = Go("Backgrounds", canvas);
        var bs = bgRoot.AddComponent<BackgroundSystem>();
        bs.MainGameBackgroundRootGameObject = bgRoot;
        bs.BackgroundPrefab = SpritePrefab("Background", prefabs, 1920, 1080);
        // There is one background per file in assets/backgrounds, named after the file and drawn
        // from its parts JSON.
        bs.Backgrounds = Files("backgrounds").Select(f => new BackgroundDefinition { Name = Name(f), PartialSprite = PartialSprite(f) }).ToList();

        var chRoot = Go("Characters", canvas);
        var cs = chRoot.AddComponent<CharacterSystem>();
        Set(cs, "CharacterRootGameObject", chRoot);
        Set(cs, "CharacterPrefab", SpritePrefab("Character", prefabs, 600, 900));
        cs.AvailableCharacters = Files("characters").Select(f => new CharacterDefinition { CharacterName = Name(f), PartialSprite = PartialSprite(f) }).ToList();

        // A full-canvas button named "Tap"; the player's "tap" command clicks it by this name, and
        // OnTap is attached at the end of BuildGame.
        var tap = Go("Tap", canvas, 1920, 1080).AddComponent<Button>();

        var dialogue = Go("Dialogue", canvas, 1600, 300);
        dialogue.AddComponent<CanvasGroup>();
        var ds = dialogue.AddComponent<DialogueSystem>();
        // This reads the container straight after AddComponent, so it relies on DialogueSystem
        // creating dialogueContainer itself; choiceMenuContainer below relies on the same.
        var dc = ds.dialogueContainer;
        dc.root = dialogue;
        dc.nameRoot = Go("Name", dialogue);
        dc.nameRoot.AddComponent<CanvasGroup>();
        dc.nameText = dc.nameRoot.AddComponent<TextMeshProUGUI>();
        dc.dialogueText = Text("Text", dialogue);

        var buttons = Go("Buttons", canvas);
        // Each label equals its object name, so "click X" matches either one. InputManager gets
        // these four buttons further down.
        var x = Btn("X", buttons, "X");
        var auto = Btn("Auto", buttons, "Auto");
        var history = Btn("History", buttons, "History");
        var skip = Btn("Skip", buttons, "Skip");

        var choiceSys = systems.AddComponent<ChoiceSystem>();
        var cm = choiceSys.choiceMenuContainer;
        cm.root = Go("ChoiceMenu", canvas);
        cm.choiceList = Go("Choices", cm.root);
        cm.choiceItemPrefab_Normal = ChoicePrefab("Choice", prefabs, false);
        cm.choiceItemPrefab_Arrow = ChoicePrefab("ChoiceArrow", prefabs, true);
        // The menu starts inactive, so neither Screen nor Commands sees it or its choices until it
        // is activated.
        cm.root.SetActive(false);

        // The phone is built before the overlay, so in Screen's hierarchy-order output the phone's
        // lines come before the overlay's.
        BuildPhone(canvas, prefabs);

        var overlay = Go("Overlay", canvas);
        var os = overlay.AddComponent<OverlaySystem>();
        Set(os, "OverlayRoot", overlay);
        var alert = Go("Alert", prefabs);
        Set(alert.AddComponent<PopupAlertManager>(), "AlertTextContainer", alert.AddComponent<TextMeshProUGUI>());
        Set(os, "PopupAlertPrefab", alert);

        var hist = Go("HistoryPanel", overlay);
        var dh = hist.AddComponent<DialogueHistoryManager>();
        Set(dh, "dialogueHistoryRootGameObject", hist);
        var histCg = hist.AddComponent<CanvasGroup>();
        // With alpha 0 Screen skips the panel and everything under it. Commands.Find checks only
        // activeSelf, so its Close button can still be clicked by name.
        histCg.alpha = 0;
        Set(dh, "canvG", histCg);
        Set(dh, "textBox", Text("HistoryText", hist));
        Set(dh, "closeBtn", Btn("Close", hist, "Close"));
        Set(os, "dhman", dh);

        // The static keeps the overlay of the most recently built Game scene. Program polls it
        // after input ends, so later builds replace the one it watches.
        var lo = LoadingOverlay = Go("LoadingOverlay", overlay);
        var lom = lo.AddComponent<LoadingOverlayManager>();
        Set(lom, "LoadingScreenRoot", lo);
        Set(lom, "LoadingScreenRootCanvasGroup", lo.AddComponent<CanvasGroup>());
        Set(lom, "LoadingTextTmpro", Text("LoadingText", lo));
        Set(lom, "LoadingDescriptionTextTmpro", Text("Description", lo));
        Set(lom, "LoadingScreenDialogueNameTmpro", Text("QuoteName", lo));
        Set(lom, "LoadingScreenDialogueTmpro", Text("Quote", lo));
        var bar = Go("Progress", lo);
        Set(lom, "LoadingProgressSlider", bar.AddComponent<Slider>());
        Set(lom, "LoadingProgressbarCanvasGroup", bar.AddComponent<CanvasGroup>());
        Set(os, "loadingOverlayManager", lom);

        var audio = Go("Audio", systems);
        audio.AddComponent<AudioSource>();
        // Clips are keyed by file name, and each clip carries the same name, which Screen prints
        // as audio=NAME while its source plays.
        Set(audio.AddComponent<AudioManager>(), "AudioClips",
            Files("audio").Select(f => new AudioClipDefinition { Key = Name(f), AudioClip = new AudioClip(Name(f)) }).ToList());

        var story = Go("Story", systems).AddComponent<StoryManager>();
        // Each script is a file's full text wrapped in a TextAsset, named after the file without
        // its extension.
        Set(story, "Scripts", Files("scripts").Select(f => new ScriptDefinition { name = Name(f), scriptAsset = new TextAsset(File.ReadAllText(f)) }).ToList());

        var im = Go("Input", systems).AddComponent<InputManager>();
        Set(im, "storyManager", story);
        Set(im, "XButton", x);
        Set(im, "AutoButton", auto);
        Set(im, "HistoryButton", history);
        Set(im, "SkipButton", skip);
        // Names the empty scene registered as "HomeScreen".
        Set(im, "HomeScreenScene", new AssetReference("HomeScreen"));
        // The Tap button gets its listener in code; clicking Tap through onClick.Invoke calls
        // OnTap.
        tap.onClick.AddListener(im.OnTap);
    }

    static void BuildPhone(GameObject canvas, GameObject prefabs)
    {
        var cellphone = Go("Cellphone", canvas);
        var cps = cellphone.AddComponent<InGameCellphoneSystem>();
        Set(cps, "CellphoneRoot", cellphone);
        var underlay = Go("Underlay", cellphone, 1920, 1080);
        underlay.AddComponent<Image>().sprite = Blank("Dim");
        var underlayCg = underlay.AddComponent<CanvasGroup>();
        underlayCg.alpha = 0;
        Set(cps, "PhoneUnderlayBtn", underlay.AddComponent<Button>());
        // The underlay starts inactive and at alpha 0, hidden both ways until the phone code
        // changes them.
        underlay.SetActive(false);

        var phone = Go("Phone", cellphone, 400, 800);
        Set(cps, "WholePhoneBtn", phone.AddComponent<Button>());
        var anim = phone.AddComponent<Animator>();
        // Both animation states get 0.5 seconds; Screen prints the Animator's current state as
        // anim=NAME.
        anim.StateLengths["OpenAnimation"] = 0.5f;
        anim.StateLengths["CloseAnimation"] = 0.5f;
        var pam = phone.AddComponent<PAnimationManager>();
        Set(pam, "PhoneAnimator", anim);
        Set(pam, "PhoneUnderlayCanvasGroup", underlayCg);
        Set(cps, "AnimationManager", pam);

        var status = Go("StatusBar", phone);
        var battery = Go("Battery", status);
        var bm = battery.AddComponent<InGamePhoneBatteryMgr>();
        var slider = battery.AddComponent<Slider>();
        slider.value = 0.8f;
        var fill = Go("Fill", battery).AddComponent<Image>();
        fill.sprite = Blank("BatteryFill");
        fill.color = new Color32(113, 161, 85, 255);
        Set(bm, "BatterySlider", slider);
        Set(bm, "BatteryFillImage", fill);
        // 0.8 goes to both the slider and m_BatteryLevel so the two agree at start; Screen shows
        // it as slider=0.80.
        Set(bm, "m_BatteryLevel", 0.8f);
        Set(cps, "BatteryMgr", bm);

        var signal = Go("Signal", status);
        var sm = signal.AddComponent<PSignalManager>();
        var bars = Go("Bars", signal);
        var icons = new SignalIcon { OneBarImg = Blank("Signal1"), TwoBarsImg = Blank("Signal2"), ThreeBarsImg = Blank("Signal3"), FullBarsImg = Blank("Signal4") };
        var holder = bars.AddComponent<Image>();
        // The signal starts on the full-bars sprite with the NoSignal label hidden.
        holder.sprite = icons.FullBarsImg;
        var noSignal = Go("NoSignal", signal);
        Text("Label", noSignal, "No signal");
        noSignal.SetActive(false);
        Set(sm, "signalIconTextures", icons);
        Set(sm, "signalImageHolder", holder);
        Set(sm, "noSignalRoot", noSignal);
        Set(sm, "SignalRoot", bars);
        Set(cps, "SignalIconManager", sm);

        // The texts as the editor's OnValidate left them (m_TimeInHours 291323 is the default).
        var date = Text("Date", status, "Thu 27 Mar");
        Set(cps, "DateManager", date.gameObject.AddComponent<PDateManager>());
        // GetComponent returns the PDateManager just added to the date text's own object.
        Set(date.GetComponent<PDateManager>(), "DateText", date);
        var clock = Text("Clock", status, "09:41");
        var lockClock = Text("LockClock", phone, "09:41");
        var cm = clock.gameObject.AddComponent<PClockManager>();
        Set(cm, "TopClockRoot", clock.gameObject);
        Set(cm, "TopClockText", clock);
        Set(cm, "LockScreenClockRoot", lockClock.gameObject);
        Set(cm, "LockScreenClockText", lockClock);
        // 9 * 3600 + 41 * 60 = 34860 seconds, the same time as the "09:41" texts above.
        Set(cm, "m_CurrentTimeInSeconds", 9 * 3600 + 41 * 60);

        // Prefabs: app icon, page (with its items parent) and page dot.
        var icon = Go("App", prefabs, 96, 96);
        icon.AddComponent<Image>();
        icon.AddComponent<Button>();
        var page = Go("Page", prefabs, 400, 600);
        var pim = page.AddComponent<PPageItemManager>();
        Set(pim, "ItemsParent", Go("Items", page));
        Set(pim, "ItemPrefab", icon);
        var dot = Go("Dot", prefabs);
        var dm = dot.AddComponent<PPageDotPrefabMgr>();
        var dotImg = dot.AddComponent<Image>();
        dotImg.sprite = Blank("DotSmall");
        // The dot starts showing the small sprite, the same one that SmallDotSprite holds.
        Set(dm, "SmallDotSprite", dotImg.sprite);
        Set(dm, "BigDotSprite", Blank("DotBig"));
        Set(dm, "Img", dotImg);

        var pages = Go("Pages", phone);
        var dots = Go("Dots", phone);
        var dock = Go("Dock", phone);
        var ppm = phone.AddComponent<PPageManager>();
        Set(ppm, "DotsParent", dots);
        Set(ppm, "DotPrefab", dot);
        Set(ppm, "PagesParent", pages);
        Set(ppm, "PagePrefab", page);
        var p1 = Apps("Messages", "Gallery");
        var p2 = Apps("Notes", "Music");
        // Two pages of two apps each; the dock gets Contacts and Browser separately.
        Set(ppm, "PagesContainer", EngineHost.LoadAsset<PagesObj>(p => p.PagesItems = new List<PageItemsObj> { p1, p2 }));
        Set(ppm, "StaticBottomAppsParent", dock);
        Set(ppm, "AppPageStaticBottomAppsObj", Apps("Contacts", "Browser"));
        Set(ppm, "AppIconPrefab", icon);
        // Swipes act on the Pages object, and the page template's RectTransform is passed
        // alongside.
        Set(ppm, "SwipeTarget", (RectTransform)pages.transform);
        Set(ppm, "PagePrefabRectTransform", (RectTransform)page.transform);
        Set(cps, "PageManager", ppm);

        var nav = Go("Nav", phone);
        var nh = nav.AddComponent<PNagivationHandler>();
        nh.PhonePageManager = ppm;
        Set(nh, "MenuButton", Btn("Menu", nav, "Menu"));
        Set(nh, "HomeButton", Btn("Home", nav, "Home"));
        Set(nh, "BackButton", Btn("Back", nav, "Back"));
    }
}
