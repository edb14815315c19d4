// One test per job of DESIGN.md, through the example's scenes driven by taps, holds and frames.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Jobs : GameTest
{
    [Fact]
    public void Job01_StartShowsSavedCoinsAndTotalScoreWithMenuMusic()
    {
        Save(42, new[] { 300, 150 });
        Menu();
        // Save(42, {300, 150}) must give a score of 450, the sum of both level scores, and 42
        // coins. The whole screen text is compared exactly, so any extra line or button fails the
        // test.
        Assert.Equal("scene: mainmenu\nbuttons: play shop settings\nscore: 450\ncoins: 42\n", Game.Show());
        AudioSource music = Camera.main.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Equal("menu_music", music.clip.name);
    }

    [Fact]
    public void Job02_LevelSelectionLocksUntilThePreviousHasAScoreAndLoadsTheTappedLevel()
    {
        Save(0, new[] { 500 });
        Menu();
        Game.Tap("play");
        string show = Game.Show();
        // A single saved score of 500 gives level_1 2 stars. It opens level_2 with 0 stars because
        // level_1 has a score, and it keeps level_3 locked because level_2 has none.
        Assert.Contains("buttons: level_1(2 stars) level_2(0 stars) level_3(locked) back", show);
        Assert.Contains("number: 1\nnumber: 2\nnumber: 3\n", show);
        // A locked level counts as ignored only if the screen text is unchanged five frames after
        // the tap.
        Game.Tap("level_3");
        Game.Wait(5);
        Assert.Equal(show, Game.Show());
        Game.Tap("level_2");
        // Straight after the tap the menu scene is still active, with the progress bar shown and
        // the level buttons hidden. One frame later the game scene is active.
        Assert.Equal("mainmenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(Shown("progress"));
        Assert.False(Shown("level_1"));
        Game.Wait(1);
        Assert.Equal("game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(Until(() => GameManager.instance.playing));
        // currentLevel counts from zero, so tapping level_2 gives 1.
        Assert.Equal(1, GameManager.instance.currentLevel);
    }

    [Fact]
    public void Job03_LevelLoadsAFewPiecesPerFrameBehindAProgressBarThenTheHudShows()
    {
        Save(0, new[] { 500 });
        Menu();
        Game.Tap("play");
        Game.Tap("level_2");
        var counts = new System.Collections.Generic.List<int>();
        // On every loading frame this records the object count and checks that the bar is at least
        // half full and that pause is not yet shown. The loop ends when playing turns true.
        Assert.True(Until(() =>
        {
            Image bar = Game.Find("progress")?.GetComponent<Image>();
            if (bar != null && LevelManager.instance != null && LevelManager.instance.loading)
            {
                counts.Add(LevelManager.instance.objects.Count);
                Assert.InRange(bar.fillAmount, 0.5f, 1);
                Assert.False(Shown("pause"));
            }
            return GameManager.instance.playing;
        }));
        // At least five distinct counts, each at most 2 above the last, mean the 12 pieces arrive
        // over several frames, for example 2, 4, 6, 8, 10, 12.
        Assert.True(counts.Distinct().Count() >= 5);
        Assert.All(counts.Zip(counts.Skip(1), (a, b) => b - a), d => Assert.InRange(d, 0, 2));
        Assert.Equal(12, LevelManager.instance.objects.Count);
        Assert.Equal("buttons: pause left right jump", Buttons);
        Assert.Equal("0", Text("hud_score"));
        Background bg = BackgroundManager.instance.currentBackground;
        Assert.True(bg.gameObject.activeInHierarchy);
        Assert.Equal("forest", bg.type);
        // Thirty frames let the level settle before Y is checked against 0.5, rounded to two
        // decimals.
        Game.Wait(30);
        Assert.Equal(0.5f, Y, 2);
    }

    [Fact]
    public void Job04_ButtonsAndJoystickMoveThePlayerWithTwoFingersAtOnce()
    {
        // Right stays held while the stick is dragged and jump is pressed, so two inputs are live
        // together.
        Direct(1);
        Game.Wait(15);
        Game.Down("right");
        Transform stick = Game.Find("stick");
        Host.Move(0, new Vector2(330, 140));
        Game.Wait(1);
        // The stick follows the moved point exactly. It is checked again after right is released.
        Assert.Equal(new Vector3(330, 140, 0), stick.position);
        Game.Down("jump");
        Game.Wait(15);
        // After 15 frames of right plus jump, X must be past 1 and Y above 1.5.
        Assert.True(X > 1 && Y > 1.5f);
        Game.Up("jump");
        Game.Up("right");
        // The stick is back at (300, 110) as soon as right is released, with no frame in between.
        Assert.Equal(new Vector3(300, 110, 0), stick.position);
        // Sixty idle frames let earlier movement stop before x0 is read, so the later drop of more
        // than 1 comes from left alone.
        Game.Wait(60);
        float x0 = X;
        Game.Down("left");
        Game.Wait(30);
        Assert.True(X < x0 - 1);
    }

    [Fact]
    public void Job05_FruitSpawnsAsThePlayerNearsAndTouchingItScores()
    {
        Direct(1);
        // Only three fruits exist at the start, at x 9, 11 and 13. The positions are sorted so the
        // order All returns them in does not matter.
        Assert.Equal(new[] { 9f, 11f, 13f }, All<Collectible>().Select(c => c.transform.position.x).OrderBy(x => x));
        Assert.Equal("0", Text("hud_score"));
        Game.Down("right");
        // Walking to 13.6 passes all three fruits, and the HUD is read one frame later. It shows
        // 300, which is 100 each, matching the "100" after the first fruit in Job13. The only
        // fruit left is the one at 28, so later fruit appears only on approach.
        WalkTo(13.6f);
        Game.Wait(1);
        Assert.Equal("300", Text("hud_score"));
        Assert.Equal(new[] { 28f }, All<Collectible>().Select(c => c.transform.position.x));
    }

    [Fact]
    public void Job06_EnemiesSpawnAsThePlayerNearsMoveAndTouchingOneCostsALife()
    {
        Direct(1);
        // No enemy exists before the walk reaches 7, where exactly one, the squid, has appeared.
        Assert.Empty(All<Enemy>());
        Game.Down("right");
        WalkTo(7);
        Enemy squid = Assert.Single(All<Enemy>());
        Assert.Equal("squid", squid.type);
        float low = 9, high = -9;
        // The squid's lowest and highest y are tracked until X reaches 37.2, and a span over 1
        // shows it moves. The spider, present by then, must be below 3.5.
        Assert.True(Until(() => { low = Mathf.Min(low, squid.transform.position.y); high = Mathf.Max(high, squid.transform.position.y); return X >= 37.2f; }));
        Assert.True(high - low > 1);
        Enemy spider = All<Enemy>().Single(e => e.type == "spider");
        Assert.True(spider.transform.position.y < 3.5f);
        Assert.Equal(3, P.GetCurrentLives());
        // A jump from there must cost one life, 3 to 2, within 30 frames.
        Game.Tap("jump");
        Assert.True(Until(() => P.GetCurrentLives() == 2, 30));
    }

    [Fact]
    public void Job07_WeaponShowsTheFireButtonAndShotsKillAndScore()
    {
        Direct(2);
        // Level 2 starts without fire. The button appears between right and jump one frame after
        // the walk reaches 9.5.
        Assert.Equal("buttons: pause left right jump", Buttons);
        Game.Down("right");
        WalkTo(9.5f);
        Game.Wait(1);
        Assert.Equal("buttons: pause left right fire jump", Buttons);
        WalkTo(17);
        Game.Up("right");
        // Score is 300 at 17 before shooting. Holding fire must kill the snail within 200 frames,
        // leave projectiles in the factory, and keep X under 19 now that right is released. The
        // HUD, read a frame later, shows 400, so the snail is worth 100.
        Assert.Equal(300, Score);
        Game.Down("fire");
        Enemy snail = All<Enemy>().Single(e => e.type == "snail");
        Assert.True(Until(() => snail.isDying(), 200));
        Assert.NotEmpty(FactoryManager.instance.projectiles);
        Assert.True(X < 19);
        Game.Wait(1);
        Assert.Equal("400", Text("hud_score"));
    }

    // Also the test of the mended Player.CreatureUpdate: invinTimer no longer goes below zero.
    [Fact]
    public void Job08_MountWearsTheEquippedSkinAndLosingItCostsNoLifeAndGivesTwoSecondsOfInvincibility()
    {
        // Level 3 starts with skateboard2 saved as equipped. The board found after walking to 11
        // must use that controller name.
        Save(0, new[] { 500, 500 }, "skateboard2");
        Play(3);
        Game.Down("right");
        WalkTo(11);
        Skateboard board = One<Skateboard>();
        Assert.Equal("skateboard2", board.GetComponent<Animator>().runtimeAnimatorController.name);
        WalkTo(16.8f);
        // The jump at 16.8 must end with the board gone, lives still 3 and IsInvincible true.
        Game.Tap("jump");
        Assert.True(Until(() => board == null));
        Assert.Equal(3, P.GetCurrentLives());
        Assert.True(P.IsInvincible());
        Enemy snail = All<Enemy>().Single(e => e.type == "snail");
        int frames = 0;
        // ++frames > 0 is always true and only counts how many times the condition runs. About 100
        // runs, 95 to 105, is what the test takes as two seconds, and the whole wait must end
        // within 120.
        Assert.True(Until(() => ++frames > 0 && !P.IsInvincible(), 120));
        Assert.InRange(frames, 95, 105);
        // The snail dies during that time without costing a life.
        Assert.True(snail.isDying());
        Assert.Equal(3, P.GetCurrentLives());
    }

    [Fact]
    public void Job09_InvincibilityShowsItsEffectOnThePlayerAndTouchedEnemiesDieAndScore()
    {
        Direct(3);
        Game.Down("right");
        WalkTo(21);
        // Walking to 21 gives invincibility. Once a bat is dying, the effect must sit exactly at
        // P's position, and a score of 400 with 3 lives left shows the bat gave points and no
        // damage.
        InvincibilityEffect effect = One<InvincibilityEffect>();
        Assert.True(P.IsInvincible());
        Assert.True(Until(() => All<Enemy>().Any(e => e.type == "bat" && e.isDying())));
        Assert.Equal(P.transform.position, effect.transform.position);
        Assert.Equal(400, Score);
        Assert.Equal(3, P.GetCurrentLives());
        // The effect goes inactive when invincibility ends.
        Assert.True(Until(() => !effect.gameObject.activeSelf));
        Assert.False(P.IsInvincible());
    }

    [Fact]
    public void Job10_ATouchedEggFliesAndHatchesItsPowerupWhereItComesToRest()
    {
        Direct(2);
        Game.Down("right");
        Egg egg = null;
        // The assignment inside the condition keeps the first egg found.
        Assert.True(Until(() => (egg = One<Egg>()) != null));
        Vector3 rest = egg.transform.position;
        float top = 0;
        // While the egg is active, its last position and highest y are kept, so once it turns
        // inactive, rest holds where it stopped. The loop ends when an invincibility powerup
        // exists.
        Assert.True(Until(() =>
        {
            if (egg.gameObject.activeSelf)
            {
                rest = egg.transform.position;
                top = Mathf.Max(top, rest.y);
            }
            return All<Powerup>().Any(p => p.type == "invincibility");
        }));
        Assert.False(egg.gameObject.activeSelf);
        Assert.True(top > 1);
        Vector3 hatched = All<Powerup>().Single(p => p.type == "invincibility").transform.position;
        // The hatched powerup must match rest in x to two decimals but in y only within 0.1. top >
        // 1 shows the egg flew.
        Assert.Equal(rest.x, hatched.x, 2);
        Assert.Equal(rest.y, hatched.y, 0.1);
        Assert.Equal(300, Score);
    }

    [Fact]
    public void Job11_PlatformsSpringsAndBoundsInLevelOne()
    {
        Direct(1);
        Game.Down("left");
        Game.Wait(100);
        Game.Up("left");
        // After 100 frames of left, X must stop between -2.7 and -2.5, the left bound.
        Assert.InRange(X, -2.7f, -2.5f);
        MovingPlatform mp = One<MovingPlatform>();
        float left = 99, right = -99, top = 0;
        Game.Down("right");
        // Walking right until X passes 30, this records the platform's x extremes and the highest
        // Y between 20 and 25. top over 4 comes from the spring, and the platform's path runs from
        // about 30.4 to 35.6. Keeping 3 lives shows no fall.
        Assert.True(Until(() =>
        {
            left = Mathf.Min(left, mp.transform.position.x);
            right = Mathf.Max(right, mp.transform.position.x);
            if (X > 20 && X < 25)
                top = Mathf.Max(top, Y);
            return X > 30;
        }));
        Assert.True(top > 4);
        Assert.Equal(3, P.GetCurrentLives());
        Assert.InRange(left, 30.4f, 30.7f);
        Assert.InRange(right, 35.3f, 35.6f);
    }

    [Fact]
    public void Job12_DeathScreenRespawnAtTheCheckpointThenAnAdOrARestart()
    {
        Play(1);
        Game.Down("right");
        // Three deaths at 16.5 bring lives to 2, 1 and then 0, and each death screen keeps the
        // score at 300. At 0 the ad button replaces respawn, and tapping ad brings respawn back.
        // Every respawn puts X between 15 and 15.3 with the HUD score kept.
        for (int lives = 2; lives >= 0; lives--)
        {
            WalkTo(16.5f);
            Game.Tap("jump");
            Assert.True(Until(() => Shown("quit")));
            Assert.Equal(lives, P.GetCurrentLives());
            Assert.Equal("300", Text("score"));
            Assert.Equal(lives > 0 ? "buttons: quit settings respawn" : "buttons: quit settings ad", Buttons);
            if (lives == 0)
            {
                Game.Tap("ad");
                Assert.Equal("buttons: quit settings respawn", Buttons);
            }
            Game.Tap("respawn");
            Assert.InRange(X, 15, 15.3f);
            Assert.Equal("300", Text("hud_score"));
        }
        // The death after the ad-granted respawn offers only restart. Restart returns X to 0
        // (rounded to one decimal), lives to 3 and score to 0.
        WalkTo(16.5f);
        Game.Tap("jump");
        Assert.True(Until(() => Shown("quit")));
        Assert.Equal("buttons: quit settings restart", Buttons);
        Game.Tap("restart");
        Assert.Equal(0, X, 1);
        Assert.Equal(3, P.GetCurrentLives());
        Assert.Equal("0", Text("hud_score"));
    }

    [Fact]
    public void Job13_PauseStopsTheGameResumeRestartAndQuitToTheLevelSelection()
    {
        Play(1);
        Game.Down("right");
        WalkTo(9.5f);
        Game.Up("right");
        Game.Tap("pause");
        Assert.Equal("buttons: quit settings restart resume", Buttons);
        // Pausing after the first fruit shows 100. X must not change over 20 paused frames, but it
        // must change over 20 frames after resume, even with no key held.
        Assert.Equal("100", Text("score"));
        float x0 = X;
        Game.Wait(20);
        Assert.Equal(x0, X);
        Game.Tap("resume");
        Assert.Equal("buttons: pause left right jump", Buttons);
        Game.Wait(20);
        Assert.NotEqual(x0, X);
        Game.Tap("pause");
        Game.Tap("restart");
        Assert.Equal("buttons: pause left right jump", Buttons);
        // Restarting from pause puts X at exactly 0 and the score at 0.
        Assert.Equal(0, X);
        Assert.Equal(0, Score);
        Game.Tap("pause");
        Game.Tap("quit");
        Game.Wait(2);
        // Quit needs two frames to reach level selection. level_2 stays locked, and by Job02's
        // rule that means level_1 has no saved score, so quitting mid-level records none.
        Assert.Equal("buttons: level_1(0 stars) level_2(locked) level_3(locked) back", Buttons);
    }

    [Fact]
    public void Job14_LevelEndCountsTheScorePopsStarsFliesCoinsAndSaves()
    {
        Play(1);
        Game.Down("right");
        // Holding right alone reaches the level end.
        Assert.True(Until(() => Shown("next")));
        Game.Up("right");
        Assert.Equal("buttons: quit settings restart next", Buttons);
        Assert.Equal(new[] { "500", "0" }, new[] { Text("score"), Text("coins") });
        // The save is already written when the end screen appears: 21 coins and 500 for level 1
        // are stored while the screen still shows 500 and 0.
        Assert.Equal(21, Saved().GetCoins());
        Assert.Equal(500, Saved().GetScore(0));
        Game.Wait(250);
        // After 250 frames the display has counted the score down to 0 and the coins up to 21.
        // Stars 1 and 2 are 80 wide and star 3 is 0, so 500 earns two stars, as the saved 500 did
        // in Job02.
        Assert.Equal(new[] { "0", "21" }, new[] { Text("score"), Text("coins") });
        Assert.Equal(new[] { 80f, 80f, 0f }, new[] { "star_1", "star_2", "star_3" }.Select(s => Game.Find(s).sizeDelta.x));
        Game.Tap("next");
        Assert.True(Until(() => GameManager.instance.playing));
        // next starts level index 1 with the forest background, as level_2 does in Job03.
        Assert.Equal(1, GameManager.instance.currentLevel);
        Assert.Equal("forest", BackgroundManager.instance.currentBackground.type);
    }

    [Fact]
    public void Job15_EffectsAndMusicToggleInMenuAndGameAndAreRemembered()
    {
        string prefs = Path.Combine(Dir, "playerprefs.txt");
        Menu();
        Game.Tap("settings");
        Game.Tap("effects");
        Game.Tap("music");
        Game.Wait(1);
        Assert.False(Camera.main.GetComponent<AudioSource>().isPlaying);
        Game.Tap("overlay");
        Assert.Equal("buttons: play shop settings", Buttons);
        // The prefs file holds key=value lines. They are sorted so their order does not matter.
        Assert.Equal(new[] { "effect_volume=0", "music_volume=0" }, File.ReadAllLines(prefs).OrderBy(l => l));
        Relaunch();
        Menu();
        // After Relaunch the menu music stays off.
        Assert.False(Camera.main.GetComponent<AudioSource>().isPlaying);
        Game.Tap("play");
        Game.Tap("level_1");
        Assert.True(Until(() => GameManager.instance.playing));
        Game.Tap("pause");
        Game.Tap("settings");
        Game.Wait(1);
        SettingsUI ui = One<SettingsUI>();
        // In the game's settings screen, both buttons show the off sprites read back from the
        // saved prefs.
        Assert.Same(ui.effectOff, Game.Find("effects").GetComponent<Image>().sprite);
        Assert.Same(ui.musicOff, Game.Find("music").GetComponent<Image>().sprite);
        Game.Tap("music");
        Game.Tap("overlay");
        Game.Tap("resume");
        AudioSource music = Camera.main.GetComponent<AudioSource>();
        // Turning music on from the game's settings and resuming plays game_music and writes
        // music_volume=1, while effects stay at 0.
        Assert.True(music.isPlaying);
        Assert.Equal("game_music", music.clip.name);
        Assert.Equal(new[] { "effect_volume=0", "music_volume=1" }, File.ReadAllLines(prefs).OrderBy(l => l));
        Game.Tap("pause");
        Game.Tap("settings");
        Game.Tap("music");
        // A further tap shows the off sprite again, so the toggle works both ways.
        Assert.Same(ui.musicOff, Game.Find("music").GetComponent<Image>().sprite);
    }

    [Fact]
    public void Job16_ShopHighlightsBuysWithCoinsAndEquipsAndTheSkinIsWornInTheNextLevel()
    {
        Save(200, new int[0]);
        Menu();
        OpenShop();
        Game.Tap("item_2");
        // Tapping item_2 shows its preview, which must use the player2 controller.
        Assert.Equal("player2", ShopUI.instance.shopItems[1].preview.runtimeAnimatorController.name);
        Assert.True(ShopUI.instance.shopItems[1].preview.gameObject.activeSelf);
        Game.Tap("buy_2");
        // The first buy_2 pays 50 (200 to 150) and turns the action to equip. The second tap
        // equips, leaving Pip at equip and Rex equipped.
        Assert.Equal("150", Text("coins"));
        Assert.Contains("name: Rex\nprice: 50\naction: equip\n", Game.Show());
        Game.Tap("buy_2");
        Assert.Contains("name: Pip\nprice: 0\naction: equip\nname: Rex\nprice: 50\naction: equipped\n", Game.Show());
        Game.Tap("tab_skateboard");
        Game.Tap("buy_2");
        Game.Tap("buy_2");
        // The same two taps on the skateboard tab buy and equip Flame for 50, leaving 100 coins.
        Assert.Contains("name: Flame\nprice: 50\naction: equipped\n", Game.Show());
        Assert.Equal("100", Text("coins"));
        Game.Tap("overlay");
        Game.Tap("play");
        Game.Tap("level_1");
        Assert.True(Until(() => GameManager.instance.playing));
        Assert.Equal("player2", P.GetComponent<Animator>().runtimeAnimatorController.name);
    }

    [Fact]
    public void Job17_CoinTabGivesAHundredCoinsForAnAdThenCountsDownToTheNext()
    {
        Menu();
        OpenShop();
        Game.Tap("coin_tab");
        // Buttons is one space-separated line, so " watch " with its spaces matches that button
        // alone.
        Assert.Contains(" watch ", Buttons);
        Game.Tap("watch");
        Assert.True(Until(() => Text("coins") == "100"));
        Assert.True(Until(() => Shown("time")));
        // The countdown starts at three hours. 02:59:xx is also accepted in case a second passes
        // before the read.
        Assert.Matches("^(03:00:00|02:59:[0-5][0-9])$", Text("time"));
        Assert.DoesNotContain(" watch ", Buttons);
        Assert.Equal(100, Saved().GetCoins());
        Assert.False(Saved().GetRewardStatus());
        // Opened again during the wait, the coin tab still shows the countdown.
        Game.Tap("overlay");
        OpenShop();
        Game.Tap("coin_tab");
        Assert.True(Until(() => Shown("time")));
        Assert.DoesNotContain(" watch ", Buttons);
    }

    [Fact]
    public void Job18_CashItemsAreGrantedOnlyWhenTheStoreAnswersPaid()
    {
        Menu();
        OpenShop();
        // Goldie, on the next page, costs 0.99. A tap before the store answers paid leaves its
        // action at buy. After AnswerPaid(true), the same tap turns it to equip and player5 is
        // saved.
        Game.Tap("next");
        Game.Tap("buy_4");
        Assert.Contains("name: Goldie\nprice: 0.99\naction: buy\n", Game.Show());
        Purchasing.Store.AnswerPaid(true);
        Game.Tap("buy_4");
        Assert.Contains("name: Goldie\nprice: 0.99\naction: equip\n", Game.Show());
        Assert.True(Saved().HasSkin("player5"));
        Game.Tap("tab_skateboard");
        Game.Tap("buy_4");
        // A fresh start reaches exactly 100 after one ad in Job17, so these 500 coins come from
        // the fourth skateboard-tab item, bought while the store answers paid.
        Assert.Equal("500", Text("coins"));
        Assert.Equal(500, Saved().GetCoins());
    }

    [Fact]
    public void Job19_CoinsSkinsAndTheRewardTimeAreSavedAndLoadedOnTheNextStart()
    {
        Menu();
        OpenShop();
        Game.Tap("coin_tab");
        Game.Tap("watch");
        Assert.True(Until(() => Text("coins") == "100"));
        Game.Tap("tab_player");
        Game.Tap("buy_2");
        Game.Tap("buy_2");
        Relaunch();
        Menu();
        // 100 coins from the ad minus 50 for Rex leaves 50. The 50 coins and Rex as equipped must
        // both survive Relaunch.
        Assert.Equal("50", Text("coins"));
        OpenShop();
        Assert.Contains("name: Pip\nprice: 0\naction: equip\nname: Rex\nprice: 50\naction: equipped\n", Game.Show());
    }

    [Fact]
    public void Job20_TheCameraFollowsThePlayerAndTheParallaxFollowsTheCamera()
    {
        Direct(1);
        Transform cam = Camera.main.transform;
        ParallaxBackground bg = (ParallaxBackground)BackgroundManager.instance.currentBackground;
        Assert.Equal("beach", bg.type);
        Transform sky = bg.layers[0], hills = bg.layers[1];
        float cam0 = cam.position.x, sky0 = sky.position.x, hills0 = hills.position.x;
        Game.Down("right");
        Game.Wait(100);
        // After 100 frames the camera sits at (X + 4, Y + 1.5, -10). The sky then moves as far as
        // the camera and the hills half as far, both to three decimals.
        Assert.Equal(new Vector3(X + 4, Y + 1.5f, -10), cam.position);
        float moved = cam.position.x - cam0;
        Assert.True(moved > 4);
        Assert.Equal(moved, sky.position.x - sky0, 3);
        Assert.Equal(moved / 2, hills.position.x - hills0, 3);
    }

    [Fact]
    public void Job21_TheBannerIsShownAndRefreshedDuringPlayAndRemovedOnLeaving()
    {
        StringWriter log = new StringWriter();
        System.Console.SetOut(log);
        Play(1);
        AdManager.instance.DestroyInter();
        // Count counts captured console lines that start with s. Output has been captured since
        // before Play(1).
        int Count(string s) => log.ToString().Split('\n').Count(l => l.StartsWith(s));
        Assert.Equal(1, Count("ADS: BANNER SHOWN"));
        Game.Tap("pause");
        // 1500 paused frames bring a second BANNER SHOWN with no DESTROYED, so the banner is
        // refreshed during the pause. Quit destroys it within two frames, and 1500 menu frames
        // bring no new one.
        Game.Wait(1500);
        Assert.Equal(2, Count("ADS: BANNER SHOWN"));
        Assert.Equal(0, Count("ADS: BANNER DESTROYED"));
        Game.Tap("quit");
        Game.Wait(2);
        Assert.Equal(1, Count("ADS: BANNER DESTROYED"));
        Game.Wait(1500);
        Assert.Equal(2, Count("ADS: BANNER SHOWN"));
    }

    [Fact]
    public void Job22_DebugStartOpensTheGameSceneAtTheLevelAndSavesNothing()
    {
        // Game.Start(2) opens the game scene directly at level index 1 with debugging set. After
        // End, no save file may exist.
        Game.Start(2);
        Assert.Equal("game", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(Until(() => GameManager.instance.playing));
        Assert.True(GameManager.instance.debugging);
        Assert.Equal(1, GameManager.instance.currentLevel);
        Assert.Equal("buttons: pause left right jump", Buttons);
        Game.End();
        Assert.False(File.Exists(SaveFile));
    }

    // Also the test of the mended EventManager: listeners are stored.
    [Fact]
    public void Job23_NamedEventsCallTheirListenersUntilRemoved()
    {
        Menu();
        EventManager em = EventManager.instance;
        int calls = 0;
        object[] got = null;
        System.Action count = () => calls++;
        EventManager.CustomEvent keep = args => got = args;
        em.CreateActionEvent("landed");
        em.CreateCustomEvent("scored");
        em.AddListener("landed", count);
        em.AddListener("scored", keep);
        em.TriggerEvent("landed");
        em.TriggerEvent("scored", 5, "x");
        // "unknown" was never created, so triggering it must leave calls and got unchanged.
        em.TriggerEvent("unknown");
        Assert.Equal(1, calls);
        Assert.Equal(new object[] { 5, "x" }, got);
        em.RemoveListener("landed", count);
        em.RemoveListener("scored", keep);
        got = null;
        // After removal neither listener runs: calls stays 1 and got stays null.
        em.TriggerEvent("landed");
        em.TriggerEvent("scored", 6);
        Assert.Equal(1, calls);
        Assert.Null(got);
    }
}
