// The mended faults of issue 5 that no job test above already pins down (Job08 covers the
// invincibility timer, Job23 the EventManager listeners); each fails on the first commit's code.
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
}
