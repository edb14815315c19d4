// Shared set-up: a fresh engine and a fresh persistentDataPath per test (deleted afterwards), the
// game's log silenced, and no script exception allowed unless a test says so.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    static readonly TextWriter stdout = Console.Out;
    protected readonly string Dir = Path.Combine(Path.GetTempPath(), "gametest_" + Guid.NewGuid().ToString("N"));
    protected string SaveFile => Path.Combine(Dir, "localplayer.dat");

    protected GameTest()
    {
        Console.SetOut(TextWriter.Null);
        Game.Setup(Dir);
    }

    public virtual void Dispose()
    {
        var thrown = Host.exceptions.ToList();
        Host.Reset();
        Console.SetOut(stdout);
        try { Directory.Delete(Dir, true); } catch (IOException) { }
        Assert.Empty(thrown);
    }

    // A new start of the app on the same saved data.
    protected void Relaunch()
    {
        Game.End();
        Game.Setup(Dir);
    }

    protected static void Menu()
    {
        Game.Start();
        Game.Wait(2);
    }

    protected static void OpenShop()
    {
        Game.Tap("shop");
        Game.Wait(2);
    }

    // From the menu, as a user: play, the level's button, until play starts.
    protected static void Play(int level)
    {
        Menu();
        Game.Tap("play");
        Game.Tap("level_" + level);
        Assert.True(Until(() => GameManager.instance.playing), "level did not start");
    }

    // The game scene started directly at a level (debug mode), until play starts.
    protected static void Direct(int level)
    {
        Game.Start(level);
        Assert.True(Until(() => GameManager.instance != null && GameManager.instance.playing), "level did not start");
    }

    // Runs frames until cond holds (checked before each frame); false if it never did.
    protected static bool Until(Func<bool> cond, int max = 1500)
    {
        for (int i = 0; i < max; i++)
        {
            if (cond())
                return true;
            Game.Wait(1);
        }
        return cond();
    }

    protected static void WalkTo(float x) => Assert.True(Until(() => X >= x), "player did not reach x=" + x);

    protected static Player P => Player.instance;
    protected static float X => Player.instance.transform.position.x;
    protected static float Y => Player.instance.transform.position.y;
    protected static int Score => ScoreManager.instance.currentScore;
    protected static string Buttons => Game.Show().Split('\n')[1];
    protected static string Text(string name) => Game.Find(name)?.GetComponent<Text>()?.text;
    protected static bool Shown(string name) => Game.Find(name) != null;
    protected static T[] All<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>();
    protected static T One<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

    // Writes a save file as the game does: coins, best scores by level, owned and equipped skins.
    protected void Save(int coins, int[] scores, params string[] skins)
    {
        PlayerData d = new PlayerData();
        d.AddCoins(coins);
        for (int i = 0; i < scores.Length; i++)
            d.RegisterScore(i, scores[i]);
        foreach (string s in skins)
        {
            d.AddSkin(s, s.StartsWith("player") ? "player" : "skateboard");
            d.EquipSkin(s);
        }
        Directory.CreateDirectory(Dir);
        using (FileStream f = File.Create(SaveFile))
            new BinaryFormatter().Serialize(f, d);
    }

    protected PlayerData Saved()
    {
        using (FileStream f = File.OpenRead(SaveFile))
            return (PlayerData)new BinaryFormatter().Deserialize(f);
    }
}
