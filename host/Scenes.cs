/*
 * Builds in code the scenes the player loads, by registering one builder per scene with Player.
 * Build first clears the panel and button registries and creates the persistent objects if they do
 * not exist yet. It then makes a fresh Main, the screen component named after its type, and a
 * MainPanel that fades in and sends OnAlphaFinished to the screen when the fade ends. The builder
 * for that scene adds the rest. Public fields are filled by reflection, so each name passed to
 * Set, Label or Panel must be a public field of the target.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What Unity's scene files hold, built in code: the four scenes of the build (menu at index 0,
/// map, levels, game), each screen's component with its public fields filled, the prefabs and the
/// objects found by name. The first menu also makes the persistent Sound, Music, Admob and InApp.
/// </summary>
public static class Scenes
{
    /// <summary>The loaded screen's component, its panels and the buttons that can be switched off.</summary>
    public static MonoBehaviour Screen;
    /// <summary>
    /// Main is replaced on every scene build.
    /// </summary>
    public static Main Main;
    /// <summary>
    /// Panels are listed in build order. Program's visibility check treats only these as sliding
    /// panels.
    /// </summary>
    public static readonly List<GameObject> Panels = new List<GameObject>();
    /// <summary>
    /// Maps a button method name to its object; only OnHintMode and OnNoAds are registered here.
    /// </summary>
    public static readonly Dictionary<string, GameObject> Buttons = new Dictionary<string, GameObject>();

    /// <summary>The panel each button sits on; the others sit on the main panel, under the fog.</summary>
    public static readonly Dictionary<string, string> Places = new Dictionary<string, string>
    {
        { "OnSound", "StgPanel" }, { "OnMusic", "StgPanel" }, { "OnSettingsClose", "StgPanel" }, { "OnOkDaily", "DailyPanel" },
        { "OnRateOk", "RatePanel" }, { "OnRateLater", "RatePanel" }, { "OnRateNever", "RatePanel" }, { "OnCloseCredits", "CreditsPanel" },
        { "OnCloseStore", "StorePanel" }, { "OnGetFreeHint", "StorePanel" }, { "OnGet10Hints", "StorePanel" }, { "OnGet25Hints", "StorePanel" },
        { "OnCloseRewarded", "HintRewardedPanel" }, { "OnNext", "CompletePanel" }, { "OnPlayAgain", "CompletePanel" },
        { "OnOkStep1", "Step1" }, { "OnOkStep3", "Step3" }, { "OnOkStep5", "Step5" }, { "OnOkStep6", "Step6" },
    };

    public static void Register()
    {
        Player.AddScene("menu", () => Build<Menu>(BuildMenu));
        Player.AddScene("map", () => Build<Map>(BuildMap));
        Player.AddScene("levels", () => Build<Levels>(BuildLevels));
        Player.AddScene("game", () => Build<Game>(BuildGame));
    }

    static void Build<T>(System.Action<T, Transform> fill) where T : MonoBehaviour, new()
    {
        // The registries are cleared so that objects from the previous scene no longer count.
        Panels.Clear();
        Buttons.Clear();
        // The persistent objects survive loads through DontDestroyOnLoad, so finding Sound by name
        // means they already exist and are not built again.
        if (GameObject.Find("Sound") == null) Persistent();
        Main = new GameObject("Main").AddComponent<Main>();
        var screen = new GameObject(typeof(T).Name).AddComponent<T>();
        Screen = screen;
        var main = Obj("MainPanel", null);
        // The main panel starts fully transparent. Its fade stays disabled until the screen starts
        // it.
        main.AddComponent<UIWidget>().alpha = 0;
        var fade = main.AddComponent<TweenAlpha>();
        fade.from = 0;
        fade.to = 1;
        fade.duration = 0.3f;
        fade.enabled = false;
        // The lambda captures this build's screen, so OnAlphaFinished goes to the component that
        // owns this MainPanel.
        fade.onFinished.Add(() => screen.gameObject.SendMessage("OnAlphaFinished"));
        // GetField returns null for a name the type lacks, and SetValue on that null throws
        // NullReferenceException.
        Set(screen, "MainPanel", main);
        fill(screen, main.transform);
    }

    static void Persistent()
    {
        var sound = new GameObject("Sound");
        sound.AddComponent<AudioSource>();
        var effects = sound.AddComponent<Sound>();
        foreach (var clip in new[] { "button", "start", "hint", "win", "removePath", "startPath", "endPath" })
            Set(effects, clip, new AudioClip(clip));
        var music = new GameObject("Music");
        music.AddComponent<AudioSource>();
        music.AddComponent<Music>().music = new AudioClip("music");
        var admob = new GameObject("Admob");
        admob.AddComponent<Admob>();
        var inApp = new GameObject("InApp");
        inApp.AddComponent<InApp>();
        foreach (var go in new[] { sound, music, admob, inApp })
            Object.DontDestroyOnLoad(go);
    }

    static void BuildMenu(Menu menu, Transform main)
    {
        Label(menu, "version", main);
        NoAdsButton(menu, main);
        // The fog is switched off rather than slid, so it is hidden while inactive.
        Panel(menu, "FogPanel", main, false);
        var settings = Panel(menu, "StgPanel", main, true).transform;
        // Sound.UpdateSoundSprite looks up SoundBtn by name, so this object must keep that name.
        Sprite("SoundBtn", settings, "btn_sound");
        Sprite("MusicBtn", settings, "btn_sound");
        var daily = Panel(menu, "DailyPanel", main, true).transform;
        Label(menu, "dailyLbl", daily);
        menu.days = new List<GameObject>();
        // Three lamps start off and are kept in menu.days, in order.
        for (var i = 1; i <= 3; i++)
            menu.days.Add(Sprite("day" + i, daily, "lamp_off").gameObject);
        var rate = Panel(menu, "RatePanel", main, true).transform;
        foreach (var field in new[] { "rateText", "never", "later", "rate" })
            Label(menu, field, rate);
        var credits = Panel(menu, "CreditsPanel", main, false).transform;
        foreach (var field in new[] { "programming", "graphics", "sound", "levelDesign" })
            Label(menu, field, credits);
    }

    static void BuildMap(Map map, Transform main)
    {
        foreach (var field in new[] { "selectLbl", "classic5Lbl", "classic6Lbl", "classic7Lbl", "starsLabel", "hintLabel" })
            Label(map, field, main);
        Store(map, main);
    }

    static void BuildLevels(Levels levels, Transform main)
    {
        foreach (var field in new[] { "selectLbl", "starsLabel", "hintLabel" })
            Label(levels, field, main);
        var grids = Obj("Grids", main);
        // The Grids tween is disabled at build, so the grids sit at their start position until it
        // is enabled.
        grids.AddComponent<TweenPosition>().enabled = false;
        for (var i = 1; i <= 4; i++)
            Set(levels, "Grid" + i, Obj("Grid" + i, grids.transform));

        // Made as a prefab so that the Levels screen can create one item per level from it.
        var item = Player.MakePrefab(new GameObject("LvlItem"));
        item.AddComponent<UISprite>();
        item.AddComponent<BoxCollider>();
        var lvl = item.AddComponent<Lvl>();
        lvl.lockGo = Sprite("lock", item.transform, "lock").gameObject;
        // The stars start inactive; Print counts the highest active one.
        lvl.star1 = Obj("star1", item.transform, false);
        lvl.star2 = Obj("star2", item.transform, false);
        lvl.star3 = Obj("star3", item.transform, false);
        lvl.lbl = Obj("lbl", item.transform).AddComponent<UILabel>();
        levels.LvlItemPrefab = item;
        Store(levels, main);
    }

    static void BuildGame(Game game, Transform main)
    {
        foreach (var field in new[] { "sizeLabel", "levelLabel", "pathsLbl", "pathCountLabel", "movesLbl", "moveCountLabel" })
            Label(game, field, main);
        game.hintBtn = Sprite("hintBtn", main, "btn_hint").gameObject;
        game.hintBtn.AddComponent<BoxCollider>();
        Buttons["OnHintMode"] = game.hintBtn;
        Label(game, "hintCountLbl", game.hintBtn.transform);
        game.GameFieldPanel = Obj("GameFieldPanel", main);
        // Ten colours: index 0 is white, and each other index comes from i%3/2, i%4/3 and i%5/4.
        // For i = 5 that gives (1, 0.33, 0).
        game.Colors = new Color[10];
        for (var i = 0; i < 10; i++)
            game.Colors[i] = i == 0 ? Color.white : new Color(i % 3 / 2f, i % 4 / 3f, i % 5 / 4f);
        game.animCurve = new AnimationCurve();

        var cell = Player.MakePrefab(new GameObject("Cell"));
        cell.AddComponent<UISprite>().spriteName = "cell";
        cell.AddComponent<BoxCollider>();
        var c = cell.AddComponent<Cell>();
        c.Lbl = Obj("Lbl", cell.transform).AddComponent<UILabel>();
        // The four line sprites start inactive. Board prints a link wherever one of them is
        // active.
        c.left = Line("left", cell.transform);
        c.right = Line("right", cell.transform);
        c.up = Line("up", cell.transform);
        c.down = Line("down", cell.transform);
        c.circle = Sprite("circle", cell.transform, "dot");
        c.xSprite = Sprite("xSprite", cell.transform, "x");
        // The x sprite starts disabled. Board shows "x" only while it is enabled and the label is
        // empty.
        c.xSprite.enabled = false;
        game.CellPrefab = cell;

        Store(game, main);
        var complete = Panel(game, "CompletePanel", main, true).transform;
        Label(game, "completeLbl", complete);
        // Three star panels are switched off, and Stars is set to the third one.
        for (var i = 1; i <= 3; i++)
            Panel(game, "Stars" + i, complete, false);
        game.Stars = game.Stars3;
        for (var i = 1; i <= 6; i++)
        {
            var step = Panel(game, "Step" + i, main, false).transform;
            // Only steps 1 to 4 get a tutorial label; steps 5 and 6 are panels only.
            if (i <= 4) Label(game, "tut" + i, step);
        }
    }

    /// <summary>The store panel of the map, level and game screens, with the rewarded-hint panel.</summary>
    static void Store(MonoBehaviour screen, Transform main)
    {
        // The map, levels and game screens each get their own fog, store and rewarded panels here,
        // so each of those screens needs these fields.
        Panel(screen, "FogPanel", main, false);
        var store = Panel(screen, "StorePanel", main, true).transform;
        for (var i = 1; i <= 4; i++)
            Label(screen, "store" + i, store);
        for (var i = 1; i <= 3; i++)
            Label(screen, "price" + i, store);
        Set(screen, "VideoReadySprite", Sprite("VideoReadySprite", store, "video_ready").gameObject);
        NoAdsButton(screen, store);
        Panel(screen, "HintRewardedPanel", main, true);
    }

    /// <summary>
    /// The parent is set before SetActive, so a child created inactive stays inactive whatever its
    /// parent's state.
    /// </summary>
    static GameObject Obj(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.SetActive(active);
        return go;
    }

    static void Set(object target, string field, object value) => target.GetType().GetField(field).SetValue(target, value);

    static UILabel Label(MonoBehaviour screen, string field, Transform parent)
    {
        // The label's object is named after the field it fills.
        var label = Obj(field, parent).AddComponent<UILabel>();
        Set(screen, field, label);
        return label;
    }

    static UISprite Sprite(string name, Transform parent, string sprite)
    {
        var s = Obj(name, parent).AddComponent<UISprite>();
        s.spriteName = sprite;
        return s;
    }

    static UISprite Line(string name, Transform parent)
    {
        var line = Sprite(name, parent, "line");
        line.gameObject.SetActive(false);
        return line;
    }

    static void NoAdsButton(MonoBehaviour screen, Transform parent)
    {
        var button = Sprite("NoAdsBtn", parent, "btn_noads").gameObject;
        button.AddComponent<BoxCollider>();
        Set(screen, "NoAdsBtn", button);
        // Registering it under OnNoAds lets Program refuse the command while this button is hidden
        // or its collider is off.
        Buttons["OnNoAds"] = button;
    }

    /// <summary>A panel hidden at first: slid off screen by its tween, or switched off.</summary>
    static GameObject Panel(MonoBehaviour screen, string field, Transform parent, bool slide)
    {
        // Sliding panels stay active but sit off screen; the others are simply created inactive.
        var panel = Obj(field, parent, slide);
        if (slide)
        {
            var tween = panel.AddComponent<TweenPosition>();
            // Both the tween's start and the panel's position are (0, -2000), so the panel waits
            // off screen until its tween moves it in.
            tween.from = panel.transform.localPosition = new Vector3(0, -2000);
            tween.duration = 0.3f;
            tween.enabled = false;
        }
        Set(screen, field, panel);
        Panels.Add(panel);
        return panel;
    }
}
