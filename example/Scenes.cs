// The two scenes, "mainmenu" and "game", built in code as the Unity scenes hold them: camera,
// managers, player and UI with their inspector references wired. UI lives in a 1280 x 720 pixel
// space (also the touch space); every tappable element has its own place, and later siblings are
// in front. Names are what `tap NAME` and `show` use.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Make;

/// <summary>
/// Builds both scenes from code. The builders read Assets fields, so Assets' Build must have run
/// before a scene is built. Elements are created back to front, because later siblings are drawn in
/// front.
/// </summary>
public static class Scenes
{
    // Set by Game.Start for a debug start (`--level N`): the game scene's GameManager gets them.
    public static bool Debugging;
    /// <summary>
    /// Only read when Debugging is true: Managers then uses it as the GameManager's levelIndex.
    /// </summary>
    public static int DebugLevel;

    public static void Register()
    {
        // The project's layer collision matrix: the rider and his mount do not collide.
        Physics2D.IgnoreLayerCollision(PlayerLayer, MountLayer);
        Host.RegisterScene("mainmenu", MainMenu);
        // The names "mainmenu" and "game" are the ones these builders are registered under.
        Host.RegisterScene("game", GameScene);
    }

    // ---------------------------------------------------------------- shared

    static void MainCamera(bool follow)
    {
        GameObject go = Go("Main Camera", null, 0, 0, "MainCamera");
        // z = -10 keeps the camera in front of the sprites at z 0. An orthographicSize of 5 with a
        // 16/9 aspect shows 10 units high by about 17.8 wide.
        go.transform.position = new Vector3(0, 0, -10);
        Camera cam = go.AddComponent<Camera>();
        cam.orthographicSize = 5;
        cam.aspect = 16f / 9f;
        go.AddComponent<AudioSource>();
        if (follow)
            go.AddComponent<CameraFollow>().offset = new Vector2(4, 1.5f);
    }

    // The managers both scenes hold, each a root of its own (the persistent ones keep their root
    // alive across loads and a second copy destroys itself), then the scene's sound, input and events.
    static void Managers(bool debugging)
    {
        GameManager gm = Go("GameManager").AddComponent<GameManager>();
        gm.debugging = debugging;
        // Outside a debug start, the level index is always 0.
        gm.levelIndex = debugging ? DebugLevel : 0;
        Go("PlayerDataManager").AddComponent<PlayerDataManager>();
        AdManager ads = Go("AdManager").AddComponent<AdManager>();
        ads.andAppID = "and_app";
        ads.andBannerID = "and_banner";
        ads.andInterID = "and_inter";
        ads.andVideoID = "and_video";
        ads.iosAppID = "ios_app";
        ads.iosBannerID = "ios_banner";
        ads.iosInterID = "ios_inter";
        ads.iosVideoID = "ios_video";
        Go("BackgroundManager").AddComponent<BackgroundManager>();
        Go("EventManager").AddComponent<EventManager>();
        SoundManager sound = Go("SoundManager").AddComponent<SoundManager>();
        // These clips are null unless Assets' Build has already run.
        sound.menuMusic = Assets.MenuMusic;
        sound.gameMusic = Assets.GameMusic;
        Go("InputManager").AddComponent<InputManager>();
        Go("EventSystem").AddComponent<EventSystem>();
    }

    // A tab of a TabPanelUI: a plain container; only the default one starts active.
    static Transform Tab(TabPanelUI panel, string id, bool active = false)
    {
        // Every tab is full-screen at (640, 360). tabIDs and tabs are appended together, so
        // tabIDs[i] names tabs[i].
        RectTransform tab = UI(id + "_tab", panel.transform, 640, 360, 1280, 720, active);
        panel.tabIDs.Add(id);
        panel.tabs.Add(tab.gameObject);
        return tab;
    }

    static TabPanelUI Panel(string name, Transform parent, float x, float y, float w, float h, string defaultTab)
    {
        TabPanelUI panel = UI(name, parent, x, y, w, h).gameObject.AddComponent<TabPanelUI>();
        // defaultTab must be one of the ids later passed to Tab for this panel.
        panel.defaultTab = defaultTab;
        return panel;
    }

    // The full-screen overlay behind a popup: tapping it closes the popup.
    static ButtonUI Overlay(Transform root)
    {
        // The overlay covers the whole 1280 x 720 space in black at 0.5 alpha, with a start offset
        // of zero. The ButtonUI added to it is what receives the tap.
        PopupUI p = Popup<PopupUI>("overlay", root, 640, 360, 1280, 720);
        p.startOffset = Vector2.zero;
        p.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        return p.gameObject.AddComponent<ButtonUI>();
    }

    static SettingsUI Settings(Transform root)
    {
        SettingsUI s = Popup<SettingsUI>("settings", root, 640, 360, 400, 260);
        // Renamed to settings_popup so it does not share the name "settings" with the menu's and
        // game's settings buttons, which `tap` finds by name.
        s.gameObject.name = "settings_popup";
        s.effectButton = Btn("effects", s.transform, 560, 360, 120, 120);
        s.musicButton = Btn("music", s.transform, 720, 360, 120, 120);
        // SettingsUI sets their sprites itself.
        s.effectButton.manualSprite = s.musicButton.manualSprite = true;
        s.effectOff = Spr(120, 120);
        s.musicOff = Spr(120, 120);
        return s;
    }

    /// <summary>
    /// Renames the component's object and returns the same component, so it can wrap a Popup call
    /// inline.
    /// </summary>
    static T Named<T>(T c, string name) where T : Component
    {
        c.gameObject.name = name;
        return c;
    }

    // ---------------------------------------------------------------- main menu

    static void MainMenu()
    {
        MainCamera(false);
        Managers(false);

        // The canvas is centered at (640, 360) and covers the whole 1280 x 720 UI space.
        RectTransform canvas = UI("Canvas", null, 640, 360, 1280, 720);
        MainMenuManager menu = canvas.gameObject.AddComponent<MainMenuManager>();
        Transform c = canvas;

        // Stats: total score and coins.
        Img("score_icon", c, 60, 680, 48, 48);
        // The stats row sits at y 680, near the top of the 720-high space.
        menu.scoreText = Txt("score", c, 160, 680, "0", 140, 48);
        menu.coinIcon = Img("coin_icon", c, 1100, 680, 48, 48).rectTransform;
        menu.coinText = Txt("coins", c, 1190, 680, "0", 140, 48);

        // Tabs: main, level selection, loading.
        TabPanelUI panel = Panel("panel", c, 640, 360, 1280, 720, "main");
        menu.mainPanel = panel;
        // Only "main" starts active, matching the panel's defaultTab.
        Transform main = Tab(panel, "main", true), level = Tab(panel, "level"), load = Tab(panel, "load");
        menu.playButton = Btn("play", main, 640, 380, 240, 120);
        menu.shopButton = Btn("shop", main, 440, 200, 120, 120);
        menu.settingsButton = Btn("settings", main, 840, 200, 120, 120);

        LevelSelectionUI selection = UI("levels", level, 640, 400, 600, 200).gameObject.AddComponent<LevelSelectionUI>();
        selection.spacing = 150;
        // The template sits at x 490 and y 400 inside the 600-wide level strip, with a spacing of
        // 150.
        selection.buttonTemplate = LevelButton(selection.transform, 490, 400);
        menu.backButton = Btn("back", level, 80, 600, 100, 100);

        menu.progressBar = Img("progress", load, 640, 360, 600, 40);
        // Set to 0 here so the load tab starts with an empty bar.
        menu.progressBar.fillAmount = 0;

        // Popups: overlay (behind), shop, settings.
        PopupRootUI root = UI("popups", c, 640, 360, 1280, 720).gameObject.AddComponent<PopupRootUI>();
        // The popup root is created after the tab panel, so every popup is drawn in front of the
        // tabs.
        menu.mainRoot = root;
        // Created before the shop and settings, so the overlay stays behind both of them.
        menu.quitOverlay = Overlay(root.transform);
        Shop(root.transform);
        Settings(root.transform);
    }

    // The level button template LevelSelectionUI copies into level_1, level_2...
    static LevelButtonUI LevelButton(Transform parent, float x, float y)
    {
        LevelButtonUI b = Btn<LevelButtonUI>("level_button", parent, x, y, 120, 120);
        b.lockedSprite = Spr(120, 120);
        // Child positions are given in the same screen space as the button. The number sits at (x,
        // y + 15), and the stars at y - 40 with x offsets of -30, 0 and +30; for x = 490 that
        // gives 460, 490 and 520.
        b.levelText = Txt("number", b.transform, x, y + 15, "", 60, 40);
        RectTransform dock = UI("stars", b.transform, x, y - 40, 100, 30);
        b.starDock = dock.gameObject;
        b.stars = new[] { Img("star", dock, x - 30, y - 40, 24, 24), Img("star", dock, x, y - 40, 24, 24), Img("star", dock, x + 30, y - 40, 24, 24) };
        return b;
    }

    static void Shop(Transform root)
    {
        ShopUI shop = Popup<ShopUI>("shop", root, 640, 330, 1120, 520);
        // Renamed to shop_popup so it does not share the name "shop" with the main menu's shop
        // button.
        shop.gameObject.name = "shop_popup";
        Transform s = shop.transform;
        shop.shopItemPrefab = Assets.ShopItemPrefab;
        shop.coinProjectilePrefab = Assets.CoinProjectilePrefab;
        // These must match the names passed to Assets.Shop. tabSprites and tabButtons each hold
        // one entry per name, in the same order.
        shop.manifestNames = new List<string> { "Player", "Skateboard" };
        shop.tabSprites = new List<Sprite> { Spr(140, 60), Spr(140, 60) };
        shop.coinTabButtonSprite = Spr(140, 60);
        // Four 200-wide slots with 10 between them take up 830 of the grid's 900 width.
        shop.displayCount = 4;
        shop.distanceBetweenItems = 10;
        shop.coinSpawnDelay = 0.5f;
        shop.coinRewardAmount = 100;

        // Skin tabs and the coin tab.
        shop.shopPanel = Panel("shop_panel", s, 640, 320, 1100, 400, "shop");
        // The item tab starts active and the coin tab hidden.
        Transform items = Tab(shop.shopPanel, "shop", true), coins = Tab(shop.shopPanel, "coin");
        shop.itemGrid = UI("grid", items, 640, 320, 900, 260);
        shop.prevButton = Btn("prev", items, 140, 320, 60, 120);
        shop.nextButton = Btn("next", items, 1140, 320, 60, 120);
        shop.coinSpawnZone = UI("zone", coins, 640, 320, 300, 150);
        shop.coinButton = Btn("watch", coins, 640, 300, 200, 80);
        // The coin pop is a child of the watch button.
        shop.coinIcon = Pop("coin_pop", shop.coinButton.transform, 640, 300, 80, 80);
        shop.timeText = Txt("time", coins, 640, 220, "", 200, 40);

        shop.tabButtons = new List<ButtonUI> { Btn("tab_player", s, 300, 555, 140, 60), Btn("tab_skateboard", s, 460, 555, 140, 60) };
        shop.coinTabButton = Btn("coin_tab", s, 980, 555, 140, 60);
    }

    // ---------------------------------------------------------------- game

    static void GameScene()
    {
        MainCamera(true);
        // Debugging carries a `--level N` start into this scene's GameManager.
        Managers(Debugging);

        // The level manager's speed is 2.
        Go("LevelManager").AddComponent<LevelManager>().speed = 2;
        Go("SpawnManager").AddComponent<SpawnManager>();
        Go("FactoryManager").AddComponent<FactoryManager>();
        Go("ScoreManager").AddComponent<ScoreManager>();
        Go("SkinManager").AddComponent<SkinManager>();

        // The player: 0.8 x 1 units, dynamic body, animator with the default skin.
        GameObject body = Go("Player", null, 0, 2, "Player", PlayerLayer);
        Sr(body, 0.8f, 1);
        Box(body, 0.8f, 1);
        Body(body, false, 2.5f);
        Anim(body, Assets.DefaultPlayerAnim);
        Player player = body.AddComponent<Player>();
        player.baseSpeed = 25;
        player.baseJumpPower = 11;
        player.maxSpeed = 5;
        // Three lives, matching the three HUD life icons and the three hearts in the lives popup.
        player.maxLives = 3;

        GameUI();
    }

    static void GameUI()
    {
        RectTransform canvas = UI("Canvas", null, 640, 360, 1280, 720);
        UIManager ui = canvas.gameObject.AddComponent<UIManager>();
        Transform c = canvas;
        ui.coinProjectilePrefab = Assets.CoinProjectilePrefab;

        // Tabs: HUD with the controls, loading bar, pause (the screens over it are popups).
        TabPanelUI panel = Panel("panel", c, 640, 360, 1280, 720, "load");
        ui.mainPanel = panel;
        Transform hud = Tab(panel, "hud"), load = Tab(panel, "load", true);
        // The pause tab is left empty; the pause screen itself is made of popups.
        Tab(panel, "pause");

        ui.scoreTextHUD = Txt("hud_score", hud, 640, 680, "0", 200, 48);
        ui.livesHUD = new[] { Img("life_1", hud, 50, 680, 48, 48), Img("life_2", hud, 110, 680, 48, 48), Img("life_3", hud, 170, 680, 48, 48) };
        ui.pauseButton = Btn("pause", hud, 1220, 670, 80, 80);
        ui.leftButton = Btn("left", hud, 110, 110, 160, 160);
        // The right control is a JoystickUI with a 60 x 60 stick child. It fills the same
        // rightButton slot as a plain button would.
        JoystickUI right = Btn<JoystickUI>("right", hud, 300, 110, 160, 160);
        right.stick = Img("stick", right.transform, 300, 110, 60, 60).gameObject;
        ui.rightButton = right;
        ui.fireButton = Btn("fire", hud, 980, 110, 160, 160);
        ui.jumpButton = Btn("jump", hud, 1170, 110, 160, 160);

        ui.progressBar = Img("progress", load, 640, 360, 600, 40);
        ui.progressBar.fillAmount = 0;

        // Popups, back to front.
        PopupRootUI root = UI("popups", c, 640, 360, 1280, 720).gameObject.AddComponent<PopupRootUI>();
        ui.mainRoot = root;
        Transform r = root.transform;
        // Created first, so the pause popup is the backmost of the popups.
        Named(Popup<PopupUI>("pause", r, 640, 400, 760, 480), "pause_popup");

        Transform lives = Named(Popup<PopupUI>("lives", r, 640, 330, 300, 80, false), "lives_popup").transform;
        ui.livesPause = new[] { Pop("heart_1", lives, 560, 330, 60, 60), Pop("heart_2", lives, 640, 330, 60, 60), Pop("heart_3", lives, 720, 330, 60, 60) };

        Transform score = Named(Popup<PopupUI>("score", r, 640, 450, 300, 60, false), "score_popup").transform;
        ui.scoreText = Txt("score", score, 640, 450, "0", 300, 60);

        Transform stars = Named(Popup<PopupUI>("stars", r, 640, 550, 400, 120, false), "stars_popup").transform;
        ui.stars = new PopElementUI[3];
        for (int i = 0; i < 3; i++)
        {
            // The slots sit at x 540, 640 and 740. The middle star is raised to y 560 and the
            // outer two are at 540.
            float x = 540 + 100 * i, y = i == 1 ? 560 : 540;
            ui.stars[i] = Pop("star_" + (i + 1), UI("slot_" + (i + 1), stars, x, y, 90, 90), x, y, 80, 80, 0.2f, 0.2f);
        }

        // The end popup is in the top-right corner (1140, 600) and holds the coin count.
        Transform end = Named(Popup<PopupUI>("end", r, 1140, 600, 200, 60, false), "end_popup").transform;
        ui.coinIcon = Img("end_coin", end, 1100, 600, 50, 50).rectTransform;
        ui.coinText = Txt("coins", end, 1190, 600, "0", 120, 50);

        Transform buttons = Named(Popup<PopupUI>("buttons", r, 640, 200, 760, 100, false), "buttons_popup").transform;
        // The seven buttons run from x 340 to 940 in steps of 100.
        ui.quitButton = Btn("quit", buttons, 340, 200, 80, 80);
        ui.settingsButton = Btn("settings", buttons, 440, 200, 80, 80);
        ui.restartButton = Btn("restart", buttons, 540, 200, 80, 80);
        ui.resumeButton = Btn("resume", buttons, 640, 200, 80, 80);
        ui.respawnButton = Btn("respawn", buttons, 740, 200, 80, 80);
        ui.watchAdButton = Btn("ad", buttons, 840, 200, 80, 80);
        ui.nextButton = Btn("next", buttons, 940, 200, 80, 80);

        // Here the overlay is created after the other popups, so it is in front of them. Only the
        // settings popup, created next, is in front of it.
        ui.quitOverlay = Overlay(r);
        Settings(r);
    }
}
