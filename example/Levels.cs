// The three levels ("Levels/level_1".."level_3", LevelData assets). The player starts at (0, 2)
// (GameManager.playerStart) on flat ground whose top is y = 0 and walks right; every level can be
// finished by holding `right` alone. Pieces are scaled from their 1-unit prefabs ("sx"/"sy") and
// keep their prefab sprite size ("sr_w"/"sr_h"). Enemies and collectibles spawn when the player is
// less than 16 units before them (SpawnManager trigger box); SpawnManager.ResetAll(x) on a (re)start
// spends those behind x.
//
// level 1 (beach):  apples at 9, 11, 13; checkpoint 15; spring at 20 launches over a spike pit
//                   (20.5..24.5; a jump before the spring falls into it) with a squid bouncing inside;
//                   apples 28, 30; moving platform (horizontal) above the path at 33; spider hanging
//                   over the path at 38 (a jump reaches it); level end 43.
// level 2 (forest): weapon powerup 9; cherries 11, 13; checkpoint 15; moving platform (vertical) above
//                   the path at 18; egg 20: touched, it flies against the hanging bound at 21.25 and
//                   hatches an invincibility powerup the walker runs into; rock ledge above the path
//                   (25..28); bird flying left at 29 above the path; snail walking left on the path at
//                   30 and snake on the path at 36 firing left (shoot them, or run through them while
//                   invincible); cherry 33, apple 38; spring 40 over a spike pit (41..45) with a fish
//                   jumping out of it; checkpoint 47; level end 55.
// level 3 (beach):  mount (skateboard) powerup 10; apples 12, 14; checkpoint 16; invincibility powerup 20;
//                   spirit 28 and bat 34 above the path; a pillar step down at 30..33, ground at -1 after;
//                   squid bouncing on the path at 40, snail walking on the path at 44; cherries 46, 48;
//                   level end 55.
// Star totals: collectiblePoints = sum of the fruit's points, enemyPoints = sum of the enemies' points
// (level 1: 500 and 350, level 2: 550 and 750, level 3: 500 and 700).
using System.Collections.Generic;
using UnityEngine;

public static class Levels
{
    // Registered after the prefabs, whose points give the star totals.
    public static void Register()
    {
        Host.RegisterAsset("Levels/level_1", Totals(Level1()));
        Host.RegisterAsset("Levels/level_2", Totals(Level2()));
        Host.RegisterAsset("Levels/level_3", Totals(Level3()));
    }

    // collectiblePoints: the fruit's points (powerups are not fruit); enemyPoints: the enemies' points.
    static LevelData Totals(LevelData d)
    {
        ObjectManifest items = Resources.Load<ObjectManifest>("Manifests/Game/CollectibleManifest");
        ObjectManifest foes = Resources.Load<ObjectManifest>("Manifests/Game/EnemyManifest");
        d.collectiblePoints = 0;
        foreach (SpawnPoint s in d.collectibleInfo)
            foreach (GameObject prefab in items.objects)
            {
                Collectible c = prefab.GetComponent<Collectible>();
                if (c.type == s.GetSpawnType() && !(c is Powerup))
                    d.collectiblePoints += c.point;
            }
        d.enemyPoints = 0;
        foreach (SpawnPoint s in d.enemyInfo)
            foreach (GameObject prefab in foes.objects)
            {
                Enemy e = prefab.GetComponent<Enemy>();
                if (e.type == s.GetSpawnType())
                    d.enemyPoints += e.point;
            }
        return d;
    }

    static LevelData Level1()
    {
        LevelData d = New("level_1", "beach");
        d.geometryInfo.AddRange(new[] {
            Bound(-4, -3),
            Block("ground", -4, 19.5f, 0),
            Spring(19.5f, 0),
            Block("spikes", 20.5f, 24.5f, -2.5f),
            Block("ground", 24.5f, 47, 0),
            Platform(33, 2.4f, 1.5f, 0, 2.5f),
            Bound(47, 48) });
        d.checkpointInfo.Add(Checkpoint(15, 0));
        d.levelEnd = End(43, 0);
        d.collectibleInfo.AddRange(new[] { At("apple", 9, 0.5f), At("apple", 11, 0.5f), At("apple", 13, 0.5f), At("apple", 28, 0.5f), At("apple", 30, 0.5f) });
        d.enemyInfo.AddRange(new[] { At("squid", 22.5f, -2), At("spider", 38, 3.8f) });
        return d;
    }

    static LevelData Level2()
    {
        LevelData d = New("level_2", "forest");
        d.geometryInfo.AddRange(new[] {
            Bound(-4, -3),
            Block("ground", -4, 40, 0),
            Block("bound", 21.25f, 22.25f, 6, 4.9f),
            Block("rock", 25, 28, 2.6f, 0.5f),
            Spring(40, 0),
            Block("spikes", 41, 45, -2.5f),
            Block("ground", 45, 61, 0),
            Platform(18, 2.8f, 0, 1, 0.6f),
            Bound(61, 62) });
        d.checkpointInfo.AddRange(new[] { Checkpoint(15, 0), Checkpoint(47, 0) });
        d.levelEnd = End(55, 0);
        d.collectibleInfo.AddRange(new[] {
            At("weapon", 9, 0.5f), At("cherry", 11, 0.5f), At("cherry", 13, 0.5f), At("egg", 20, 0.3f),
            At("cherry", 33, 0.5f), At("apple", 38, 0.5f) });
        d.enemyInfo.AddRange(new[] { At("bird", 29, 2.4f), At("snail", 30, 0.3f), At("snake", 36, 0.3f), At("fish", 43, -3) });
        return d;
    }

    static LevelData Level3()
    {
        LevelData d = New("level_3", "beach");
        d.geometryInfo.AddRange(new[] {
            Bound(-4, -3),
            Block("ground", -4, 30, 0),
            Block("pillar", 30, 33, -0.5f, 2, 1, 2),
            Block("ground", 33, 63, -1),
            Bound(63, 64) });
        d.checkpointInfo.Add(Checkpoint(16, 0));
        d.levelEnd = End(55, -1);
        d.collectibleInfo.AddRange(new[] {
            At("mount", 10, 0.5f), At("apple", 12, 0.5f), At("apple", 14, 0.5f), At("invincibility", 20, 0.6f),
            At("cherry", 46, -0.5f), At("cherry", 48, -0.5f) });
        d.enemyInfo.AddRange(new[] { At("spirit", 28, 4), At("bat", 34, 3), At("squid", 40, -0.6f), At("snail", 44, -0.7f) });
        return d;
    }

    // ---------------------------------------------------------------- spawn points

    static LevelData New(string name, string background)
    {
        LevelData d = ScriptableObject.CreateInstance<LevelData>();
        d.name = name;
        d.backgroundType = background;
        return d;
    }

    static SpawnPoint At(string type, float x, float y, params (string key, float value)[] info)
    {
        List<Info> list = new List<Info>();
        foreach (var i in info)
            list.Add(new Info(i.key, i.value));
        return new SpawnPoint(type, new Vector3(x, y, 0), list);
    }

    // A piece spanning x0..x1 with its top at `top`, `h` high, scaled from a prefab of pw x ph.
    static SpawnPoint Block(string type, float x0, float x1, float top, float h = 1, float pw = 1, float ph = 1) =>
        At(type, (x0 + x1) / 2, top - h / 2, ("sx", (x1 - x0) / pw), ("sy", h / ph), ("sr_w", pw), ("sr_h", ph));

    // An invisible wall from far below to high above.
    static SpawnPoint Bound(float x0, float x1) => Block("bound", x0, x1, 12, 24);

    // A spring one unit wide whose top is flush with the ground.
    static SpawnPoint Spring(float x0, float top) => At("spring", x0 + 0.5f, top - 0.25f, ("sr_w", 1), ("sr_h", 0.5f));

    static SpawnPoint Platform(float x, float y, float sx, float sy, float range) =>
        At("movingplatform", x, y, ("mp_sx", sx), ("mp_sy", sy), ("mp_r", range), ("mp_d", 0), ("mp_l", 1), ("sr_w", 3), ("sr_h", 0.4f));

    // Trigger boxes 3 high standing on the ground.
    static SpawnPoint Checkpoint(float x, float ground) => At("checkpoint", x, ground + 1.5f, ("sr_w", 0.3f), ("sr_h", 2));
    static SpawnPoint End(float x, float ground) => At("levelend", x, ground + 1.5f, ("sr_w", 1), ("sr_h", 3));
}
