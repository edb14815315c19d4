// Mended faults that no job test already pins down (Job08 covers the
// invincibility timer, Job23 the EventManager listeners); each fails on the first commit's code.
using System.IO;
using UnityEngine;
using Xunit;

public class Faults : GameTest
{
    // InputManager.Update found a held button's touch by its index in usedButtons, not its touchID.
    [Fact]
    public void TwoFingers_LiftingTheFirstLeavesTheSecondButtonHeld()
    {
        Direct(1);
        Game.Wait(15);
        Game.Down("right");
        Game.Down("jump");
        Game.Wait(10);
        Game.Up("right");
        Game.Wait(30);
        float top = 0;
        for (int i = 0; i < 100; i++)
        {
            Game.Wait(1);
            top = Mathf.Max(top, Y);
        }
        Assert.True(top > 1.5f, "the held jump button stopped jumping");
    }

    // Platform took its home position once in Start, so a pooled moving platform kept the home of
    // the level before.
    [Fact]
    public void MovingPlatform_ReusedInTheNextLevelMovesAroundItsNewPlace()
    {
        Direct(1);
        Game.Down("right");
        Assert.True(Until(() => Shown("next")));
        Game.Up("right");
        Game.Tap("next");
        Assert.True(Until(() => GameManager.instance.playing));
        MovingPlatform mp = One<MovingPlatform>();
        float low = 99, high = 0;
        for (int i = 0; i < 150; i++)
        {
            Game.Wait(1);
            low = Mathf.Min(low, mp.transform.position.y);
            high = Mathf.Max(high, mp.transform.position.y);
        }
        Assert.Equal(18, mp.transform.position.x);
        Assert.InRange(low, 2.1f, 2.3f);
        Assert.InRange(high, 3.3f, 3.5f);
    }

    // MovingPlatform turned back only along a positive speed, so a negative one drifted away.
    [Fact]
    public void MovingPlatform_WithANegativeSpeedTurnsBackWithinItsRange()
    {
        Direct(2);
        MovingPlatform mp = One<MovingPlatform>();
        float home = mp.transform.position.y, low = home, high = -99;
        mp.speed = -mp.speed;
        for (int i = 0; i < 200; i++)
        {
            Game.Wait(1);
            low = Mathf.Min(low, mp.transform.position.y);
            high = Mathf.Max(high, mp.transform.position.y);
        }
        Assert.InRange(low, home - mp.range - 0.1f, home - mp.range);
        Assert.True(high > home - 0.1f, "the platform did not come back");
    }

    // Skateboard cleared its left flag before Move, so steering left never braked it.
    [Fact]
    public void Skateboard_SteeringLeftStopsTheBoard()
    {
        Direct(3);
        Game.Down("right");
        WalkTo(11);
        Skateboard board = One<Skateboard>();
        Game.Up("right");
        Game.Down("left");
        Game.Wait(2);
        float x = board.transform.position.x;
        Game.Wait(20);
        Assert.Equal(x, board.transform.position.x, 3);
    }

    // ShopUI.AddItem read the items of a null manifest entry left by a manifest name with no asset.
    [Fact]
    public void Shop_ACashSkinIsGrantedWhileAShopManifestIsMissing()
    {
        Host.RegisterAsset("Manifests/Shop/SkateboardShopManifest", null);
        Menu();
        OpenShop();
        Purchasing.Store.AnswerPaid(true);
        Game.Tap("next");
        Game.Tap("buy_4");
        Assert.True(Saved().HasSkin("player5"));
    }

    // An unreadable save threw out of PlayerDataManager's Start and left nothing loaded or saved.
    [Fact]
    public void PlayerData_AnUnreadableSaveStartsNewDataThatIsSaved()
    {
        Directory.CreateDirectory(Dir);
        File.WriteAllText(SaveFile, "not a save");
        Menu();
        Assert.Equal("0", Text("coins"));
        Relaunch();
        Assert.Equal(0, Saved().GetCoins());
    }

    // PopOut during a pop in left both running; the pop in then snapped the element to zero size.
    [Fact]
    public void PopElement_APopOutStartedDuringAPopInEndsAtFullSize()
    {
        Menu();
        OpenShop();
        Game.Tap("coin_tab");
        PopElementUI pop = ShopUI.instance.coinIcon;
        RectTransform rt = (RectTransform)pop.transform;
        Vector2 size = rt.sizeDelta;
        pop.PopIn();
        Game.Wait(3);
        pop.PopOut();
        Game.Wait(30);
        Assert.Equal(size, rt.sizeDelta);
    }
}
