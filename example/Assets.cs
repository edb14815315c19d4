// The project's assets, as Unity's Resources folder and prefabs would hold them: level pieces,
// enemies, collectibles and powerups, projectiles and weapons, the mount, trails, backgrounds,
// UI prefabs, skins with their animation clips and events, sounds, shop and store manifests.
// Art is blank placeholder sprites; sizes are in world units (100 pixels per unit).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Make;

/// <summary>
/// Holds the prefabs and clips that Build fills in and Scenes reads (ShopItemPrefab,
/// CoinProjectilePrefab, DefaultPlayerAnim, MenuMusic, GameMusic). They stay null until Build has
/// run, so a scene that is built before it gets null references.
/// </summary>
public static class Assets
{
    // Prefabs the scenes reference directly.
    public static ShopItemUI ShopItemPrefab;
    public static ProjectileElementUI CoinProjectilePrefab;
    /// <summary>
    /// Holds the first player skin's controller (player1). The game scene's player animator starts
    /// with it, and it is the same object the shop uses as Pip's preview.
    /// </summary>
    public static RuntimeAnimatorController DefaultPlayerAnim;

    // Every sound name the code plays (SoundManifest), plus the two music clips.
    public static readonly string[] SoundNames = {
        "button1", "pop1", "pop2", "coin", "point_tick", "level_start", "level_end",
        "player_jump", "player_fire", "enemy_die", "fruit_eat", "powerup" };
    /// <summary>
    /// These two are created beside the sound manifest rather than in it. Scenes.Managers hands
    /// them to every scene's SoundManager.
    /// </summary>
    public static AudioClip MenuMusic, GameMusic;

    /// <summary>
    /// Build is handed to Host.BuildAssets rather than called here, so Host decides when it runs.
    /// Levels.Register is only called after that hand-off.
    /// </summary>
    public static void Register()
    {
        Host.BuildAssets(Build);
        Levels.Register();
    }

    /// <summary>
    /// Creates every asset and registers each manifest under a Resources-style path. The order of
    /// the sections matters: the gun needs the bullet, the powerups need the gun and the
    /// invincibility effect, the snake needs the enemy bullet, and the shop needs the skin
    /// controllers built just before it.
    /// </summary>
    static void Build()
    {
        // ------------------------------------------------------------ sounds
        SoundManifest sounds = ScriptableObject.CreateInstance<SoundManifest>();
        sounds.name = "SoundManifest";
        // Creates one clip per entry of SoundNames, in that order. The two music clips are made
        // separately and stay out of this manifest.
        foreach (string s in SoundNames)
            sounds.sounds.Add(AudioClip.Create(s));
        // This path has no Game or Cosmetics folder, unlike every other manifest.
        Host.RegisterAsset("Manifests/SoundManifest", sounds);
        MenuMusic = AudioClip.Create("menu_music");
        GameMusic = AudioClip.Create("game_music");

        // ------------------------------------------------------------ level pieces (spawn type = lowercased name)
        Manifest("Manifests/Game/LevelManifest",
            GroundPiece(), Pillar(), Rock(), MovingPlatformPiece(), Spring(),
            Piece("Spikes", 1, 1, "LevelLethal", Ground, trigger: true),
            BoundPiece(),
            CheckpointPiece(),
            Piece("LevelEnd", 1, 3, "LevelEnd", Ground, trigger: true));

        // ------------------------------------------------------------ projectiles and weapons
        Projectile bullet = Shot<Projectile>("Bullet", "bullet", "Projectile", 0.3f, 0.2f, 10, 0);
        // Both bullets are 0.3 x 0.2 units. Speeds are signed: the player's bullet moves at +10 on
        // x and the enemy's at -6, that is, to the left.
        Projectile enemyBullet = Shot<Projectile>("EnemyBullet", "enemy_bullet", "EnemyProjectile", 0.3f, 0.2f, -6, 0);
        // The invincibility effect is built as a Shot with speed (0, 0). It gets a trigger box on
        // a kinematic body like a bullet, but never moves by itself.
        InvincibilityEffect invin = Shot<InvincibilityEffect>("Invincibility", "invin", "Projectile", 1.4f, 1.6f, 0, 0);
        // The player's gun fires from (0.5, 0.2) off its holder, with at most 3 projectiles and a
        // fireDelay of 0.25. It is a root object because no parent is passed.
        Weapon gun = Gun("Gun", bullet, 0.5f, 0.2f, 3, 0.25f);

        // ------------------------------------------------------------ enemies (spawn type = Creature.type)
        Manifest("Manifests/Game/EnemyManifest",
            Foe<Bird>("Bird", "bird", 0.8f, 0.5f, true, true, 0, 2f, 0.6f, 0.3f, 200,
                "fly1", "fly2", "fly3", "die1", "die2", "die3").gameObject,
            Foe<Fish>("Fish", "fish", 0.8f, 0.5f, false, true, 1, 1.5f, 9f, 0, 150,
                "swim1", "swim2", "swim3", "die1", "die2", "die3").gameObject,
            Foe<Snail>("Snail", "snail", 0.8f, 0.6f, false, false, 1, 1f, 0, 0, 100,
                "move", "die").gameObject,
            Snake(enemyBullet),
            Spider(),
            Foe<Spirit>("Spirit", "spirit", 0.7f, 0.7f, true, true, 0, 1f, 0, 0, 250,
                "float", "die").gameObject,
            Foe<Squid>("Squid", "squid", 0.6f, 0.8f, false, true, 1, 0, 6f, 0, 150,
                "fall", "fly", "die").gameObject,
            Foe<Bat>("Bat", "bat", 0.7f, 0.4f, true, true, 0, 2f, 1.5f, 1.5f, 200,
                "fly", "die").gameObject);

        // ------------------------------------------------------------ collectibles and powerups (spawn type = Collectible.type)
        WeaponPowerup weaponUp = Item<WeaponPowerup>("WeaponPowerup", "weapon", 0.6f, 0.6f, true, 0);
        // Collecting this powerup hands over the gun built above. The gun is the same object for
        // every copy of the prefab.
        weaponUp.weapon = gun;
        MountPowerup mountUp = Item<MountPowerup>("MountPowerup", "mount", 0.6f, 0.6f, true, 0);
        // "skateboard" matches the type SkateboardPrefab sets. It also matches the MountManifest
        // entry found by lowercased name ("Skateboard").
        mountUp.mountType = "skateboard";
        InvincibilityPowerup invinUp = Item<InvincibilityPowerup>("InvincibilityPowerup", "invincibility", 0.6f, 0.6f, true, 0);
        // The effect is the zero-speed invincibility Shot. The duration is 10, in whatever unit
        // InvincibilityPowerup uses.
        invinUp.effect = invin;
        invinUp.duration = 10;
        Egg egg = Item<Egg>("Egg", "egg", 0.5f, 0.6f, false, 0);
        // "invincibility" is the type given to invinUp above, so the egg refers to that powerup by
        // its spawn type.
        egg.powerupType = "invincibility";
        // The egg is the only item built with kinematic false. It therefore gets a dynamic body
        // with gravity 1, and Item also makes it a solid collider instead of a trigger.
        egg.launchForce = 4.2f;
        Manifest("Manifests/Game/CollectibleManifest",
            Item<Collectible>("Apple", "apple", 0.5f, 0.5f, null, 100).gameObject,
            Item<Collectible>("Cherry", "cherry", 0.5f, 0.5f, null, 150).gameObject,
            weaponUp.gameObject, mountUp.gameObject, invinUp.gameObject, egg.gameObject);

        // ------------------------------------------------------------ mount and trail (found by lowercased name)
        Manifest("Manifests/Game/MountManifest", SkateboardPrefab());
        // The dust trail is 0.4 x 0.2 units. Its type "dust" is what the player skins name as
        // their trailType.
        GameObject dust = Go("Dust");
        Sr(dust, 0.4f, 0.2f);
        dust.AddComponent<Trail>().type = "dust";
        Manifest("Manifests/Cosmetics/TrailManifest", dust);

        // ------------------------------------------------------------ backgrounds (found by Background.type)
        Manifest("Manifests/Game/BackgroundManifest", Parallax("Beach", "beach"), Parallax("Forest", "forest"));

        // ------------------------------------------------------------ skins: animations with their events
        string[] players = { "player1", "player2", "player3", "player4", "player5" };
        // Five player skins, all with a zero collision offset and a trail offset of (-0.4, -0.4).
        // Every skin except player4 names the dust trail.
        SkinManifest playerSkins = ScriptableObject.CreateInstance<SkinManifest>();
        playerSkins.name = "PlayerSkinManifest";
        foreach (string p in players)
            playerSkins.skins.Add(new SkinData {
                name = p, anim = PlayerAnim(p), collisionOffset = Vector2.zero,
                trailType = p == "player4" ? "" : "dust", trailOffset = new Vector2(-0.4f, -0.4f) });
        // Taken after the loop, so it is the player1 skin's controller. skins[0] is also what the
        // "Pip" sale below uses.
        DefaultPlayerAnim = playerSkins.skins[0].anim;
        Host.RegisterAsset("Manifests/Cosmetics/PlayerSkinManifest", playerSkins);

        string[] boards = { "skateboard1", "skateboard2", "skateboard3" };
        SkinManifest mountSkins = ScriptableObject.CreateInstance<SkinManifest>();
        mountSkins.name = "MountSkinManifest";
        foreach (string b in boards)
            mountSkins.skins.Add(new SkinData { name = b, anim = Ctrl(b, "idle", "move", "die"), collisionOffset = Vector2.zero, trailType = "" });
        Host.RegisterAsset("Manifests/Cosmetics/MountSkinManifest", mountSkins);

        // ------------------------------------------------------------ shop: ShopUI.manifestNames are "Player" and "Skateboard"
        Shop("Player",
            Sale("player1", "player", "Pip", 0, false, playerSkins.skins[0].anim),
            Sale("player2", "player", "Rex", 50, false, playerSkins.skins[1].anim),
            Sale("player3", "player", "Kiki", 150, false, playerSkins.skins[2].anim),
            Sale("player4", "player", "Momo", 300, false, playerSkins.skins[3].anim),
            Sale("player5", "player", "Goldie", 0.99f, true, playerSkins.skins[4].anim));
        // The last entry, coin_500, is a coin pack rather than a skin. It has no preview and
        // equippable is false.
        Shop("Skateboard",
            Sale("skateboard1", "skateboard", "Plank", 0, false, mountSkins.skins[0].anim),
            Sale("skateboard2", "skateboard", "Flame", 50, false, mountSkins.skins[1].anim),
            Sale("skateboard3", "skateboard", "Rocket", 0.99f, true, mountSkins.skins[2].anim),
            Sale("coin_500", "coin", "Coins", 1.99f, true, null, equippable: false));
        // Lists exactly the three sales marked cash above: player5, skateboard3 and coin_500.
        StoreIDManifest store = ScriptableObject.CreateInstance<StoreIDManifest>();
        store.name = "StoreIDManifest";
        foreach (string id in new[] { "player5", "skateboard3", "coin_500" })
            store.storeIds.Add(new StoreID { id = id, android = "android." + id, ios = "ios." + id });
        Host.RegisterAsset("Manifests/Shop/StoreIDManifest", store);

        // ------------------------------------------------------------ UI prefabs
        ShopItemPrefab = ShopItem();
        // A 40 x 40 image given a ProjectileElementUI with speed 1500. The shop and the game UI
        // both share it.
        CoinProjectilePrefab = Img("CoinProjectile", null, 0, 0, 40, 40).gameObject.AddComponent<ProjectileElementUI>();
        CoinProjectilePrefab.speed = 1500;
    }

    // ---------------------------------------------------------------- helpers, one kind of object each

    static void Manifest(string path, params GameObject[] objects)
    {
        // Names the manifest after the last path segment: "Manifests/Game/LevelManifest" gives
        // "LevelManifest". With no slash, LastIndexOf returns -1, so the whole path becomes the
        // name.
        ObjectManifest m = ScriptableObject.CreateInstance<ObjectManifest>();
        m.name = path.Substring(path.LastIndexOf('/') + 1);
        m.objects.AddRange(objects);
        Host.RegisterAsset(path, m);
    }

    /// <summary>
    /// The player clips are idle, move, jump, float, fall and die, plus a 0.3-long fire clip. An
    /// event at 0.1 in that clip calls Fire.
    /// </summary>
    static RuntimeAnimatorController PlayerAnim(string name) =>
        Ctrl(name, "idle", "move", "jump", "float", "fall", "die", Clip("fire", 0.3f, (0.1f, "Fire")));

    // Ground with its two side pieces fitted by the SidePositioner.
    static GameObject GroundPiece()
    {
        // The side pieces sit at x = ±0.6, which is half the ground's 1-unit width plus half their
        // own 0.2 width.
        GameObject go = Piece("Ground", 1, 1);
        SidePositioner side = go.AddComponent<SidePositioner>();
        side.left = Sr(Go("left", go.transform, -0.6f, 0), 0.2f, 1);
        side.right = Sr(Go("right", go.transform, 0.6f, 0), 0.2f, 1);
        return go;
    }

    // A column whose height is randomized, with its top piece following.
    static GameObject Pillar()
    {
        GameObject go = Piece("Pillar", 1, 2);
        HeightRandomizer h = go.AddComponent<HeightRandomizer>();
        // The top's y of 1.15 is half the pillar's 2-unit height plus half the top's 0.3 height.
        h.top = Sr(Go("top", go.transform, 0, 1.15f), 1, 0.3f);
        // This range value of 0.2 goes to HeightRandomizer, which decides how to use it.
        h.range = 0.2f;
        return go;
    }

    // A block whose sprite is picked among variations.
    static GameObject Rock()
    {
        GameObject go = Piece("Rock", 1, 1);
        // At 100 pixels per unit, the three variations are 1 x 1, 1 x 1.1 and 1.2 x 1 units.
        go.AddComponent<SpriteRandomizer>().variations = new[] { Spr(100, 100), Spr(100, 110), Spr(120, 100) };
        return go;
    }

    static GameObject MovingPlatformPiece()
    {
        // A 3 x 0.4 platform on a kinematic body with no gravity. MovingPlatform is given a speed
        // of (2, 0) and a range of 3.
        GameObject go = Piece("MovingPlatform", 3, 0.4f);
        Body(go, true, 0);
        MovingPlatform mp = go.AddComponent<MovingPlatform>();
        mp.speed = new Vector2(2, 0);
        mp.range = 3;
        return go;
    }

    // The spring's "pop" clip calls SpringPlatform.Launch.
    static GameObject Spring()
    {
        GameObject go = Piece("Spring", 1, 0.5f);
        // The pop clip is 0.3 long. Its event at 0.05 calls Launch, and SpringPlatform gets a
        // launchForce of 15.
        Anim(go, Ctrl("spring", "idle", Clip("pop", 0.3f, (0.05f, "Launch"))));
        go.AddComponent<SpringPlatform>().launchForce = 15;
        return go;
    }

    // An invisible wall.
    static GameObject BoundPiece()
    {
        // Made with Go instead of Piece and given no Sr call, so it has only the 1 x 1 box. It is
        // tagged Bound on the Ground layer.
        GameObject go = Go("Bound", null, 0, 0, "Bound", Ground);
        Box(go, 1, 1);
        return go;
    }

    static GameObject CheckpointPiece()
    {
        // The piece is built with collider: false, and the 1 x 3 box added next takes its place.
        // That box is wider and taller than the 0.3 x 2 sprite.
        GameObject go = Piece("Checkpoint", 0.3f, 2, "Checkpoint", Ground, collider: false);
        Box(go, 1, 3, true);
        go.AddComponent<Checkpoint>();
        return go;
    }

    // A projectile: trigger box on a kinematic body.
    static T Shot<T>(string name, string type, string tag, float w, float h, float sx, float sy) where T : Projectile
    {
        // Every shot is a trigger on ShotLayer and carries the tag passed in. That tag is
        // "EnemyProjectile" for the enemy bullet and "Projectile" for the others.
        GameObject go = Piece(name, w, h, tag, ShotLayer, trigger: true);
        Body(go, true, 0);
        T p = go.AddComponent<T>();
        p.type = type;
        p.speed = new Vector2(sx, sy);
        return p;
    }

    /// <summary>
    /// The parent is null for the player's gun and the snake's own transform for its gun.
    /// </summary>
    static Weapon Gun(string name, Projectile shot, float ox, float oy, int max, float delay, Transform parent = null)
    {
        GameObject go = Go(name, parent);
        SimpleWeapon w = go.AddComponent<SimpleWeapon>();
        w.projectileType = shot;
        w.fireOffset = new Vector2(ox, oy);
        w.maxProjectile = max;
        w.fireDelay = delay;
        return w;
    }

    // An enemy: tagged Enemy on its own layer (not 0), with a body, a box and its animations.
    // speed/jump/max are Creature.baseSpeed/baseJumpPower/maxSpeed, as each enemy uses them.
    static T Foe<T>(string name, string type, float w, float h, bool kinematic, bool trigger, float gravity,
        float speed, float jump, float max, int point, params object[] clips) where T : Enemy
    {
        // Whether the enemy's box is a trigger comes from the trigger argument. The clips argument
        // mixes plain clip names with Clip(...) results.
        GameObject go = Piece(name, w, h, "Enemy", EnemyLayer, trigger);
        Body(go, kinematic, gravity);
        Anim(go, Ctrl(type, clips));
        T e = go.AddComponent<T>();
        e.type = type;
        e.baseSpeed = speed;
        e.baseJumpPower = jump;
        e.maxSpeed = max;
        e.point = point;
        return e;
    }

    // The snake fires through its "fire" clip (event TryFire) with a weapon shooting enemy bullets left.
    static GameObject Snake(Projectile enemyBullet)
    {
        // The snake has zero speed, jump and max speed. Its fire clip, 0.5 long, calls TryFire at
        // 0.25.
        Snake s = Foe<Snake>("Snake", "snake", 0.8f, 0.6f, true, false, 0, 0, 0, 0, 300,
            "idle", Clip("fire", 0.5f, (0.25f, "TryFire")), "die");
        // The weapon fires from (-0.5, 0.1), toward the enemy bullet's leftward travel. It holds
        // at most 2 shots and has its own fireDelay of 0. The snake's separate fireDelay of 1.5 is
        // set below.
        s.weapon = Gun("gun", enemyBullet, -0.5f, 0.1f, 2, 0, s.transform);
        // Zeroed after Gun creates it, so the weapon sits on the snake's origin.
        s.weapon.transform.localPosition = Vector3.zero;
        s.fireDelay = 1.5f;
        return s.gameObject;
    }

    // The spider hangs from its line (a child sprite stretched to its anchor).
    static GameObject Spider()
    {
        Spider s = Foe<Spider>("Spider", "spider", 0.6f, 0.6f, true, true, 0, 1.5f, 0, 1.5f, 200, "idle", "die");
        // The line is a 0.05 x 0.4 child placed 0.5 above the spider's origin.
        s.line = Sr(Go("line", s.transform, 0, 0.5f), 0.05f, 0.4f);
        return s.gameObject;
    }

    // A collectible or powerup: trigger tagged Collectible; powerups (and the egg) have a body.
    static T Item<T>(string name, string type, float w, float h, bool? kinematic, int point) where T : Collectible
    {
        // Only Egg is solid, so every other item's box is a trigger.
        bool solid = typeof(T) == typeof(Egg);
        GameObject go = Piece(name, w, h, "Collectible", ItemLayer, trigger: !solid);
        // A null kinematic (Apple, Cherry) gives no body at all. True gives a body with gravity 0,
        // and false gives gravity 1.
        if (kinematic != null)
            Body(go, kinematic.Value, kinematic.Value ? 0 : 1);
        T c = go.AddComponent<T>();
        c.type = type;
        c.point = point;
        // Only Powerup types get the "powerup" sound from SoundNames here. The other items keep
        // whatever eatSound their class has.
        if (c is Powerup)
            c.eatSound = "powerup";
        return c;
    }

    static GameObject SkateboardPrefab()
    {
        // Tagged Player but placed on MountLayer, a layer Scenes.Register stops from colliding
        // with PlayerLayer.
        GameObject go = Piece("Skateboard", 1.1f, 0.3f, "Player", MountLayer);
        // The gravity of 2.5 is the same as the player body in Scenes.GameScene.
        Body(go, false, 2.5f);
        Anim(go, Ctrl("skateboard1", "idle", "move", "die"));
        Skateboard s = go.AddComponent<Skateboard>();
        s.type = "skateboard";
        s.baseSpeed = 20;
        s.baseJumpPower = 11;
        s.maxSpeed = 6;
        s.offset = new Vector2(0, 0.02f);
        return go;
    }

    // A parallax background: a sky fitted to the screen and two infinite scrolling layers.
    static GameObject Parallax(string name, string type)
    {
        GameObject go = Go(name);
        ParallaxBackground bg = go.AddComponent<ParallaxBackground>();
        bg.type = type;
        // The sky is 20 x 12 and scales with the screen on both axes, is not infinite and has zero
        // speed. Hills (y -2) and trees (y -3) repeat infinitely at x speeds of 0.5 and 0.8.
        bg.layerInfo.Add(Layer(go, "sky", 0, 20, 12, new Vector2(1, 1), false, Vector2.zero));
        bg.layerInfo.Add(Layer(go, "hills", -2, 20, 4, Vector2.zero, true, new Vector2(0.5f, 0)));
        bg.layerInfo.Add(Layer(go, "trees", -3, 20, 3, Vector2.zero, true, new Vector2(0.8f, 0)));
        return go;
    }

    static ParallaxLayer Layer(GameObject bg, string name, float y, float w, float h, Vector2 scaling, bool infinite, Vector2 speed)
    {
        GameObject layer = Go(name, bg.transform, 0, y);
        Sr(layer, w, h);
        return new ParallaxLayer { layer = layer, screenScaling = scaling, infinite = infinite, speed = speed };
    }

    static ShopItem Sale(string name, string category, string shown, float price, bool cash, RuntimeAnimatorController preview, bool equippable = true)
    {
        // Every item gets a 100 x 100 icon. The other values go to Fields as name and value pairs,
        // and because those names are plain strings they are not checked against ShopItem's
        // members when compiling.
        ShopItem item = new ShopItem { icon = Spr(100, 100), preview = preview };
        return Fields(item, ("name", name), ("category", category), ("displayedName", shown),
            ("price", price), ("equippable", equippable), ("cash", cash));
    }

    static void Shop(string name, params ShopItem[] items)
    {
        ShopManifest m = ScriptableObject.CreateInstance<ShopManifest>();
        // "Player" becomes PlayerShopManifest at Manifests/Shop/PlayerShopManifest. These names
        // must match ShopUI.manifestNames in Scenes.Shop.
        m.name = name + "ShopManifest";
        m.items.AddRange(items);
        Host.RegisterAsset("Manifests/Shop/" + name + "ShopManifest", m);
    }

    // A shop slot: icon, name, price, the buy/equip button and a hidden preview.
    static ShopItemUI ShopItem()
    {
        // The slot is 200 x 260. Scenes.Shop relies on that width when it fits displayCount slots
        // into its grid.
        ShopItemUI slot = Btn<ShopItemUI>("ShopItem", null, 0, 0, 200, 260);
        Transform t = slot.transform;
        slot.icon = Img("icon", t, 0, 75, 100, 90);
        slot.nameText = Txt("name", t, 0, 10, "", 180, 30);
        slot.priceText = Txt("price", t, 0, -30, "", 180, 30);
        slot.actionButton = Btn("buy", t, 0, -90, 160, 50);
        // The action text is parented to the action button, not to the slot.
        slot.actionText = Txt("action", slot.actionButton.transform, 0, -90, "", 150, 40);
        // The preview is a UI element with an Animator that starts inactive, at the same place and
        // size as the icon.
        slot.preview = UI("preview", t, 0, 75, 100, 90, active: false).gameObject.AddComponent<Animator>();
        return slot;
    }
}
