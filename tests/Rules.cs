// The rules, branches and error paths the jobs rest on, related cases grouped.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Groups xunit facts and theories over scoring, stars, level locking, player data, spawning, the
/// shop, popups, sound, backgrounds and the factory. Each test reaches a state through the GameTest
/// helpers it calls (Save to seed coins and scores, Menu, Play or Direct to enter a scene) before
/// it asserts.
/// </summary>
public class Rules : GameTest
{
    // ------------------------------------------------------------ stars, locking, scores

    [Fact]
    public void Stars_AScoreAboveEachShownThresholdEarnsThatStarInEveryLevel()
    {
        Menu();
        GameManager gm = GameManager.instance;
        var expected = new System.Collections.Generic.List<string>();
        var actual = new System.Collections.Generic.List<string>();
        for (int level = 0; level < gm.GetLevelCount(); level++)
        {
            // The thresholds must rise strictly from above zero, or the probes below could not
            // tell one star from the next.
            int[] t = gm.GetStarThresholds(level, 0);
            Assert.True(t[0] > 0 && t[0] < t[1] && t[1] < t[2]);
            // Each threshold v is probed at v-1 and at v+1, so three ascending thresholds give the
            // pairs 0 1, 1 2 and 2 3.
            expected.Add("level_" + (level + 1) + ": 0 1 1 2 2 3");
            // Building one string per level lets a single Assert.Equal report every failing level
            // at once, rather than stopping at the first.
            actual.Add("level_" + (level + 1) + ":" + string.Concat(t.Select(v => " " + gm.GetStarCount(level, v - 1) + " " + gm.GetStarCount(level, v + 1))));
        }
        Assert.Equal(expected, actual);
    }

    [Fact]
    public void Stars_ALevelThatDoesNotExistHasNoStarsNoThresholdsAndIsLocked()
    {
        // All three listed levels hold a score of 1000, so any lock or missing star below comes
        // from the index being out of range, not from an unplayed level.
        Save(0, new[] { 1000, 1000, 1000 });
        Menu();
        GameManager gm = GameManager.instance;
        foreach (int i in new[] { -1, 3 })
        {
            // -1 and 3 lie just outside the three levels the menu lists, and the score of 100000
            // still earns nothing.
            Assert.Equal(0, gm.GetStarCount(i, 100000));
            Assert.Equal(new[] { -1, -1, -1 }, gm.GetStarThresholds(i, 100000));
            Assert.True(gm.isLockedLevel(i));
        }
    }

    /// <summary>
    /// A saved -1 marks a level as unplayed. With {-1, 200}, level 2 stays locked because level 1
    /// has no score, while level 3 opens because level 2 has 200. With {0}, a score of zero still
    /// counts and opens level 2.
    /// </summary>
    [Theory]
    [InlineData(new[] { 0 }, "level_1(0 stars) level_2(0 stars) level_3(locked)")]
    [InlineData(new[] { -1, 200 }, "level_1(0 stars) level_2(locked) level_3(0 stars)")]
    public void Locking_ALevelOpensOnceTheOneBeforeHasAnyScore(int[] scores, string buttons)
    {
        Save(0, scores);
        Menu();
        Game.Tap("play");
        // Contains is used because the rendered button list also carries a prefix and a trailing
        // back button.
        Assert.Contains(buttons, Buttons);
    }

    [Fact]
    public void PlayerData_ScoresPadUnplayedLevelsKeepTheBestAndSkipPaddingInTheTotal()
    {
        PlayerData d = new PlayerData();
        Assert.Equal(0, d.GetCurrentLevel());
        d.RegisterScore(2, 50);
        // Registering 30 after 50 on level 2 keeps the best, 50.
        d.RegisterScore(2, 30);
        // A negative level index is ignored, so 99 shows up in no score or total.
        d.RegisterScore(-1, 99);
        // Storing level 2 pads levels 0 and 1 with -1. Level 3 and level -1 also read -1 without
        // ever being stored.
        Assert.Equal(new[] { -1, -1, 50, -1 }, new[] { 0, 1, 2, 3 }.Select(d.GetScore));
        Assert.Equal(-1, d.GetScore(-1));
        // The total skips padding: it is 50, not 50 - 1 - 1 = 48.
        Assert.Equal(50, d.GetTotalScore());
        Assert.Equal(0, d.GetCurrentLevel());
        d.RegisterScore(0, 0);
        d.RegisterScore(1, 20);
        // With scores on levels 0, 1 and 2, the current level becomes 3, one past the scored run.
        // The total is 0 + 20 + 50 = 70.
        Assert.Equal(3, d.GetCurrentLevel());
        Assert.Equal(70, d.GetTotalScore());
    }

    // Level 1: total 675, stars at 135, 405 and 675; a coin per 500 points, 10 per new star.
    [Theory]
    [InlineData(500, 675, 11, 675)]
    [InlineData(675, 500, 1, 675)]
    [InlineData(-1, 100, 0, 100)]
    public void ConcludeScore_PaysCoinsForTheScoreAndForNewStarsOnlyAndKeepsTheBest(int best, int score, int coins, int kept)
    {
        // A best of -1 saves an empty score list, so level 1 starts unplayed. Traced: best 500
        // with score 675 pays 1 coin for 675 points and 10 for the newly reached third star, 11 in
        // all. Best 675 with score 500 pays only the 1 coin and keeps 675. No best with score 100
        // pays nothing, because 100 is under both 500 and 135.
        Save(0, best < 0 ? new int[0] : new[] { best });
        Play(1);
        ScoreManager.instance.SetScore(score);
        ScoreManager.instance.ConcludeScore();
        Assert.Equal(coins, PlayerDataManager.instance.GetCoins());
        Assert.Equal(kept, PlayerDataManager.instance.GetScore(0));
        // Reading the saved file back shows that ConcludeScore itself persists the coins and the
        // best score, not just the in-memory data.
        Assert.Equal(coins, Saved().GetCoins());
        Assert.Equal(kept, Saved().GetScore(0));
    }

    // ------------------------------------------------------------ player data

    [Fact]
    public void PlayerData_CoinsIgnoreNonPositiveAmountsAndNeverGoBelowZero()
    {
        PlayerData d = new PlayerData();
        d.AddCoins(5);
        d.AddCoins(-3);
        d.AddCoins(0);
        d.RemoveCoins(-4);
        // AddCoins ignored -3 and 0, and RemoveCoins ignored -4, leaving 5.
        Assert.Equal(5, d.GetCoins());
        // Removing 8 from 5 clamps at 0 instead of going negative.
        d.RemoveCoins(8);
        Assert.Equal(0, d.GetCoins());
    }

    [Fact]
    public void PlayerData_OnlyOwnedSkinsCanBeEquippedOnePerCategory()
    {
        PlayerData d = new PlayerData();
        Assert.Equal(new[] { "player1", "skateboard1" }, new[] { d.GetEquippedSkin("player"), d.GetEquippedSkin("skateboard") });
        // player2 is not owned yet, so equipping it fails and player1 stays worn.
        Assert.False(d.EquipSkin("player2"));
        Assert.True(d.isWearingSkin("player1"));
        d.AddSkin("player2", "player");
        // Adding the same name again under another category still leaves equipping it to change
        // only the player slot; skateboard1 stays.
        d.AddSkin("player2", "skateboard");
        Assert.True(d.EquipSkin("player2"));
        Assert.Equal(new[] { "player2", "skateboard1" }, new[] { d.GetEquippedSkin("player"), d.GetEquippedSkin("skateboard") });
        Assert.False(d.isWearingSkin("player1"));
        // The replaced skin stays owned after another is equipped.
        Assert.True(d.HasSkin("player1"));
        // An unknown category yields an empty string.
        Assert.Equal("", d.GetEquippedSkin("hat"));
    }

    [Fact]
    public void PlayerData_RewardIsReadyAtFirstThenWaitsThreeHours()
    {
        PlayerData d = new PlayerData();
        Assert.True(d.GetRewardStatus());
        d.UpdateRewardTime();
        Assert.False(d.GetRewardStatus());
        // Three hours is 10800 seconds; the lower bound of 10795 allows up to 5 seconds to pass
        // while the test runs.
        Assert.InRange(d.GetRemainingRewardTime(), 3 * 3600 - 5, 3 * 3600);
    }

    [Fact]
    public void PlayerDataManager_PaddedScoresAndTheSkinsOfEachCategoryLoadBackOnTheNextStart()
    {
        Menu();
        PlayerDataManager.instance.RegisterScore(1, 300);
        PlayerDataManager.instance.AddSkin("skateboard2", "skateboard");
        PlayerDataManager.instance.EquipSkin("skateboard2");
        PlayerDataManager.instance.SaveData();
        // Setup on the same directory restarts the game, so only what SaveData wrote carries over.
        Game.Setup(Dir);
        Menu();
        Game.Tap("play");
        // Level 2 is locked because the padded level 1 reads -1, while level 3 opens because level
        // 2 holds 300.
        Assert.Equal("buttons: level_1(0 stars) level_2(locked) level_3(0 stars) back", Buttons);
        // The shown score is 300, so the -1 padding for level 1 is not counted.
        Assert.Equal("300", Text("score"));
        PlayerDataManager pdm = PlayerDataManager.instance;
        Assert.Equal(new[] { "player1", "skateboard2" }, new[] { pdm.GetEquippedSkin("player"), pdm.GetEquippedSkin("skateboard") });
    }

    // ------------------------------------------------------------ spawning

    [Theory]
    [InlineData("sx", 2)]
    [InlineData("rz", 0)]
    public void SpawnPoint_GetInfoGivesTheLastEntryForAKeyOrZero(string key, float value)
    {
        // "sx" appears twice and the later 2 wins, while "rz" is absent and gives 0. A point built
        // without an info list also answers 0.
        SpawnPoint p = new SpawnPoint("ground", Vector3.zero, new System.Collections.Generic.List<Info> { new Info("sx", 1), new Info("sy", 7), new Info("sx", 2) });
        Assert.Equal(value, p.GetInfo(key));
        Assert.Equal(0, new SpawnPoint("ground", Vector3.zero).GetInfo(key));
    }

    [Fact]
    public void SpawnState_FiresOnceInsideItsBoxUntilReset()
    {
        // Centre (10, 0), size (4, 2) and offset (1, 0) give a box whose left edge is 10 + 1 - 2 =
        // 9 and whose bottom is 0 - 1 = -1. It spans x 9 to 13 and y -1 to 1, so 8.9 and y 1.1
        // fall outside and 12.9 falls inside.
        SpawnState s = new SpawnState(new Vector2(10, 0), new Vector2(4, 2), new Vector2(1, 0));
        Assert.Equal(new Rect(9, -1, 4, 2).ToString(), s.triggerBox.ToString());
        Assert.False(s.isValid(new Vector2(8.9f, 0)));
        Assert.False(s.isValid(new Vector2(10, 1.1f)));
        Assert.True(s.isValid(new Vector2(12.9f, 0)));
        // Trigger disarms the state even inside the box, until Reset.
        s.Trigger();
        Assert.False(s.isValid(new Vector2(10, 0)));
        s.Reset();
        Assert.True(s.isValid(new Vector2(10, 0)));
    }

    [Fact]
    public void SpawnManager_ResetAllReArmsOnlyTheSpawnsAtOrAheadOfX()
    {
        Direct(1);
        SpawnManager.instance.DespawnAll();
        // After everything is despawned, only spawns at x ≥ 13 are re-armed. Level 1's collectible
        // sits exactly at 13, so it returns after a frame. With 13.01 it is left behind.
        SpawnManager.instance.ResetAll(13);
        Game.Wait(1);
        Assert.Equal(new[] { 13f }, All<Collectible>().Select(c => c.transform.position.x));
        SpawnManager.instance.DespawnAll();
        SpawnManager.instance.ResetAll(13.01f);
        Game.Wait(1);
        Assert.Empty(All<Collectible>());
    }

    [Fact]
    public void LevelPieces_RandomizersAndSidePositionersFitTheirPiece()
    {
        Direct(2);
        SpriteRandomizer rock = One<SpriteRandomizer>();
        SpriteRenderer sr = rock.GetComponent<SpriteRenderer>();
        Assert.Contains(sr.sprite, rock.variations);
        // The drawn size in units is the sprite's pixel rect divided by 100.
        Assert.Equal(new Vector2(sr.sprite.rect.width / 100, sr.sprite.rect.height / 100), sr.size);
        Assert.Equal(2, All<SidePositioner>().Length);
        foreach (SidePositioner g in All<SidePositioner>())
        {
            Assert.Equal(0.6f, g.GetComponent<SpriteRenderer>().size.x, 4);
            // The left and right parts sit symmetrically about the positioner: the sum of their x
            // values equals twice its x.
            Assert.Equal(2 * g.transform.position.x, g.left.transform.position.x + g.right.transform.position.x, 3);
        }
        // Setup resets the game before level 3 is loaded, so the level 2 pieces do not mix in.
        Game.Setup(Dir);
        Direct(3);
        HeightRandomizer pillar = One<HeightRandomizer>();
        sr = pillar.GetComponent<SpriteRenderer>();
        // The height is randomized within 1.8 to 2.2 and not left at 2. The bottom edge (y minus
        // half the height) stays at -2.5, so the pillar grows upward from a fixed base.
        Assert.InRange(sr.size.y, 1.8f, 2.2f);
        Assert.NotEqual(2, sr.size.y);
        Assert.Equal(-2.5f, pillar.transform.position.y - sr.size.y / 2, 4);
    }

    // ------------------------------------------------------------ shop

    static string Previews => string.Join(" ", ShopUI.instance.shopItems.Select(i => i.preview.gameObject.activeSelf ? i.preview.runtimeAnimatorController.name : "-"));

    [Fact]
    public void Shop_ScrollsWithinItsItemsAndKeepsTheHighlightedItem()
    {
        Menu();
        OpenShop();
        // At the top of the list only next is offered, with no prev.
        Assert.Contains("buy_4 next tab_player", Buttons);
        Game.Tap("item_2");
        // The highlighted second item shows its preview. After next shifts the list by one, that
        // preview moves to the first slot.
        Assert.Equal("- player2 - -", Previews);
        Game.Tap("next");
        Assert.Contains("buy_4 prev tab_player", Buttons);
        Assert.Equal("player2 - - -", Previews);
        ShopUI.instance.ScrollUp();
        // Re-tapping the current tab keeps the scroll position, since prev is still offered
        // afterwards.
        Game.Tap("tab_player");
        Assert.Contains("name: Goldie", Game.Show());
        Assert.Contains("buy_4 prev tab_player", Buttons);
        Game.Tap("prev");
        // The direct scroll calls near the ends leave the list within its items.
        ShopUI.instance.ScrollDown();
        Assert.Contains("buy_4 next tab_player", Buttons);
        Assert.Contains("name: Pip", Game.Show());
        Game.Tap("tab_skateboard");
        // The skateboard tab offers neither arrow, so it has too few items to scroll.
        Assert.Contains("buy_4 tab_player", Buttons);
    }

    [Theory]
    [InlineData(49, "buy")]
    [InlineData(50, "equip")]
    public void Shop_ACoinItemIsBoughtOnlyWithEnoughCoins(int coins, string action)
    {
        // The second item costs 50. With 49 coins the action stays buy and the coins stay
        // unchanged. With 50 it is bought, the coins drop to 0 and the action becomes equip.
        Save(coins, new int[0]);
        Menu();
        OpenShop();
        Game.Tap("buy_2");
        Assert.Contains("name: Rex\nprice: 50\naction: " + action + "\n", Game.Show());
        int left = action == "buy" ? coins : 0;
        Assert.Equal(left.ToString(), Text("coins"));
        Assert.Equal(action == "equip", PlayerDataManager.instance.HasSkin("player2"));
    }

    [Theory]
    [InlineData("coin_500", 500, "", "")]
    [InlineData("coin_x", 0, "", "")]
    [InlineData("skateboard3", 0, "skateboard", "skateboard3")]
    [InlineData("hat9", 0, "player", "player1")]
    public void Shop_AddItemGrantsCoinsOrTheNamedSkinAndSaves(string name, int coins, string category, string equipped)
    {
        Menu();
        OpenShop();
        ShopUI.instance.AddItem(name);
        // Equipping right after AddItem shows whether the name became an owned skin. For the coin
        // names and hat9 the equip has nothing to take.
        PlayerDataManager.instance.EquipSkin(name);
        Assert.Equal(coins.ToString(), Text("coins"));
        Assert.Equal(coins, Saved().GetCoins());
        if (category != "")
            Assert.Equal(equipped, PlayerDataManager.instance.GetEquippedSkin(category));
        // Only skateboard3 ends up owned in the save; coin names and the unknown hat9 add no skin.
        Assert.Equal(equipped == name, Saved().HasSkin(name));
    }

    // ------------------------------------------------------------ popups, sound, backgrounds, factory

    [Fact]
    public void PopupRoot_ShowsAndHidesPopupsByIdIgnoringNone()
    {
        Menu();
        PopupRootUI root = MainMenuManager.instance.mainRoot;
        PopupUI overlay = root.popups.Single(p => p.popupID == "overlay");
        // With the overlay renamed "none", asking for "none" must still show nothing, as must
        // "NONE" and an unknown id.
        overlay.popupID = "none";
        root.ShowPopup("NONE");
        root.ShowPopup("none");
        root.ShowPopup("nothing");
        Assert.Empty(root.active);
        Assert.All(root.popups, p => Assert.False(p.gameObject.activeSelf));
        overlay.popupID = "overlay";
        root.ShowPopup("shop");
        // Showing an already active popup a second time is harmless.
        root.ShowPopup("shop");
        root.ShowPopup("settings");
        Assert.True(root.isActive("shop") && root.isActive("settings") && !root.isActive("overlay"));
        // effects belongs to the settings popup and tab_player to the shop, so each control
        // reveals whether its popup is drawn.
        Assert.True(Shown("effects") && Shown("tab_player"));
        root.HidePopup("settings");
        Assert.False(root.isActive("settings"));
        // Hiding settings leaves the shop's controls showing.
        Assert.False(Shown("effects"));
        Assert.True(Shown("tab_player"));
        root.HidePopup("shop");
        Assert.False(root.isActive("shop"));
    }

    [Fact]
    public void Sound_FirstRunStoresFullVolumesMusicPlaysAtTheSavedVolumesUiShareAndStopsAtZero()
    {
        Menu();
        // The first run writes both volumes at 1 to the prefs file in the test directory.
        Assert.Equal(new[] { "effect_volume=1", "music_volume=1" }, File.ReadAllLines(Path.Combine(Dir, "playerprefs.txt")).OrderBy(l => l));
        AudioSource music = Camera.main.GetComponent<AudioSource>();
        // The music plays at 0.4 of the saved volume: 0.4 at 1, and 0.2 after 0.5 is saved and the
        // game relaunches.
        Assert.Equal(0.4f, music.volume, 4);
        SoundManager.instance.SetMusicVolume(0.5f);
        Relaunch();
        Menu();
        music = Camera.main.GetComponent<AudioSource>();
        Assert.Equal(0.2f, music.volume, 4);
        // A negative volume clamps to 0. The music keeps playing until the next frame, then stops.
        SoundManager.instance.SetMusicVolume(-2);
        Assert.Equal(0, SoundManager.instance.musicVolume);
        Assert.True(music.isPlaying);
        Game.Wait(1);
        Assert.False(music.isPlaying);
    }

    [Fact]
    public void Sound_CooldownsRunOnUnscaledTimeAndSilentSoundsSetNone()
    {
        Menu();
        SoundManager s = SoundManager.instance;
        s.PlaySound("coin", Vector3.zero, -1, 0.1f);
        Assert.True(s.isCooling("coin"));
        Assert.False(s.isCooling("pop1"));
        Time.timeScale = 0;
        // Even with timeScale at 0 the cooldown still runs out, so it runs on unscaled time.
        Game.Wait(4);
        Assert.True(s.isCooling("coin"));
        Game.Wait(2);
        Assert.False(s.isCooling("coin"));
        // A call at volume 0, or with an unknown name, starts no cooldown.
        s.PlaySound("coin", Vector3.zero, 0, 1);
        s.PlaySound("nothing", Vector3.zero, -1, 1);
        Assert.False(s.isCooling("coin") || s.isCooling("nothing"));
        s.SetEffectVolume(0);
        // With effects muted, -1 starts no cooldown, while the explicit 0.5 below still does.
        s.PlaySound("coin", Vector3.zero, -1, 1);
        Assert.False(s.isCooling("coin"));
        s.PlaySound("coin", Vector3.zero, 0.5f, 1);
        Assert.True(s.isCooling("coin"));
    }

    [Fact]
    public void Background_OneShownAtATimeAndEachTypeBuiltOnceThenPooled()
    {
        Menu();
        BackgroundManager bm = BackgroundManager.instance;
        bm.SpawnBackground("beach");
        Background beach = bm.currentBackground;
        // Asking for the current type again keeps the same instance.
        bm.SpawnBackground("beach");
        Assert.Same(beach, bm.currentBackground);
        bm.SpawnBackground("forest");
        Background forest = bm.currentBackground;
        Assert.Equal("forest", forest.type);
        // Switching types puts the old background into the pool, inactive.
        Assert.Same(beach, Assert.Single(bm.backgroundPool));
        Assert.False(beach.gameObject.activeSelf);
        bm.SpawnBackground("beach");
        bm.SpawnBackground("space");
        // "beach" is reused from the pool. The unknown "space" leaves beach current and shown.
        Assert.Same(beach, bm.currentBackground);
        Assert.True(beach.gameObject.activeSelf);
        Assert.Same(forest, Assert.Single(bm.backgroundPool));
        // Only two children exist, so each type was built once.
        Assert.Equal(2, bm.transform.childCount);
    }

    [Fact]
    public void Factory_ProjectilesOfKnownTypesArePooledAndMountsAndTrailsFoundByLowercaseName()
    {
        Direct(1);
        FactoryManager fm = FactoryManager.instance;
        // With no projectile types registered yet, "bullet" spawns nothing.
        Assert.Null(fm.SpawnProjectile("bullet", Vector2.zero));
        ObjectManifest items = Resources.Load<ObjectManifest>("Manifests/Game/CollectibleManifest");
        // The first weapon powerup in the collectible manifest supplies the projectile type that
        // the spawns below ask for as "bullet".
        fm.projectileTypes.Add(items.objects.Select(o => o.GetComponent<WeaponPowerup>()).First(w => w != null).weapon.projectileType);
        Projectile a = fm.SpawnProjectile("bullet", new Vector2(1, 2));
        Projectile b = fm.SpawnProjectile("bullet", new Vector2(1, 2));
        Assert.NotSame(a, b);
        fm.Despawn(a);
        Assert.False(a.gameObject.activeSelf);
        // The despawned projectile is taken back from the pool and moved to the new position.
        Assert.Same(a, fm.SpawnProjectile("bullet", new Vector2(3, 4)));
        Assert.Equal(new Vector3(3, 4, 0), a.transform.position);
        fm.DespawnAll();
        Assert.Empty(fm.projectiles);
        // DespawnAll empties the active list and pools both projectiles, deactivated.
        Assert.Equal(2, fm.projectilePool.Count);
        Assert.False(a.gameObject.activeSelf || b.gameObject.activeSelf);
        // Lookup is by exact lowercase name, so "Skateboard" and "Dust" find nothing.
        Assert.Null(fm.SpawnMount("Skateboard", Vector2.zero));
        Assert.Null(fm.SpawnTrail("Dust"));
        Assert.Equal("dust", fm.SpawnTrail("dust").type);
        Mount m = fm.SpawnMount("skateboard", new Vector2(5, 6));
        Assert.IsType<Skateboard>(m);
        Assert.Equal(new Vector2(5, 6), (Vector2)m.transform.position);
        // The mount is destroyed and a frame is waited so that the Destroy takes effect before the
        // test ends.
        Object.Destroy(m.gameObject);
        Game.Wait(1);
    }
}
