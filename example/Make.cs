// Small helpers that build objects the way the Unity editor would hold them: world objects with
// sprites, colliders, bodies and animators, and UI objects (Image, Text, buttons) placed in the
// shared pixel space (an element's rect is centred on its position, sized by sizeDelta).
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Make
{
    // Layers used by the scenes (Unity's "Default" is 0; the Snail's raycasts see layer 0 only; the
    // mount is on 13, the layer projectiles pass through).
    public const int Ground = 0, PlayerLayer = 8, EnemyLayer = 9, ItemLayer = 10, ShotLayer = 11, MountLayer = 13;

    // ---------------------------------------------------------------- art and animation

    // A blank placeholder sprite of w x h pixels.
    public static Sprite Spr(float w = 100, float h = 100) => Sprite.Create(new Rect(0, 0, w, h));

    // An animation clip with events given as (time, function) pairs.
    public static AnimationClip Clip(string name, float length, params (float time, string fn)[] events)
    {
        AnimationClip clip = new AnimationClip { name = name, length = length };
        foreach (var e in events)
            clip.AddEvent(new AnimationEvent { time = e.time, functionName = e.fn });
        return clip;
    }

    // A controller whose first clip is the default state; names without an event become 0.5 s clips.
    public static RuntimeAnimatorController Ctrl(string name, params object[] clips)
    {
        AnimationClip[] list = new AnimationClip[clips.Length];
        for (int i = 0; i < clips.Length; i++)
            list[i] = clips[i] as AnimationClip ?? Clip((string)clips[i], 0.5f);
        return new RuntimeAnimatorController(list) { name = name };
    }

    // ---------------------------------------------------------------- world objects

    public static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, string tag = null, int layer = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        if (tag != null)
            go.tag = tag;
        go.layer = layer;
        return go;
    }

    public static SpriteRenderer Sr(GameObject go, float w, float h)
    {
        SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
        sr.sprite = Spr(w * 100, h * 100);
        sr.size = new Vector2(w, h);
        return sr;
    }

    public static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false)
    {
        BoxCollider2D bc = go.AddComponent<BoxCollider2D>();
        bc.size = new Vector2(w, h);
        bc.isTrigger = trigger;
        return bc;
    }

    public static Rigidbody2D Body(GameObject go, bool kinematic, float gravity = 1)
    {
        Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
        rb.isKinematic = kinematic;
        rb.gravityScale = gravity;
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        return rb;
    }

    public static Animator Anim(GameObject go, RuntimeAnimatorController ctrl)
    {
        Animator an = go.AddComponent<Animator>();
        an.runtimeAnimatorController = ctrl;
        return an;
    }

    // A piece with art and a box: the usual prefab body.
    public static GameObject Piece(string name, float w, float h, string tag = null, int layer = 0, bool trigger = false, bool collider = true)
    {
        GameObject go = Go(name, null, 0, 0, tag, layer);
        Sr(go, w, h);
        if (collider)
            Box(go, w, h, trigger);
        return go;
    }

    // ---------------------------------------------------------------- UI objects

    // A UI object at pixel position (x, y) of size w x h under parent.
    public static RectTransform UI(string name, Transform parent, float x, float y, float w = 100, float h = 100, bool active = true)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        RectTransform rt = go.transform as RectTransform;
        if (parent != null)
            rt.SetParent(parent, false);
        rt.position = new Vector3(x, y, 0);
        rt.sizeDelta = new Vector2(w, h);
        go.SetActive(active);
        return rt;
    }

    public static Image Img(string name, Transform parent, float x, float y, float w = 100, float h = 100, bool active = true)
    {
        Image img = UI(name, parent, x, y, w, h, active).gameObject.AddComponent<Image>();
        img.sprite = Spr(w, h);
        return img;
    }

    public static Text Txt(string name, Transform parent, float x, float y, string text = "", float w = 160, float h = 40)
    {
        Text t = UI(name, parent, x, y, w, h).gameObject.AddComponent<Text>();
        t.text = text;
        return t;
    }

    // A tappable button: an Image with the ButtonUI (or subclass) on the same object.
    public static T Btn<T>(string name, Transform parent, float x, float y, float w = 100, float h = 100) where T : ButtonUI
    {
        Image img = Img(name, parent, x, y, w, h);
        T b = img.gameObject.AddComponent<T>();
        b.heldSprite = Spr(w, h);
        return b;
    }

    public static ButtonUI Btn(string name, Transform parent, float x, float y, float w = 100, float h = 100) => Btn<ButtonUI>(name, parent, x, y, w, h);

    // An element that pops in and out (stars, lives, the coin icon).
    public static PopElementUI Pop(string name, Transform parent, float x, float y, float w, float h, float expand = 0.15f, float shrink = 0.15f)
    {
        PopElementUI p = Img(name, parent, x, y, w, h).gameObject.AddComponent<PopElementUI>();
        p.expandDuration = expand;
        p.shrinkDuration = shrink;
        return p;
    }

    // A popup with the given id that slides in from a small offset.
    public static T Popup<T>(string id, Transform parent, float x, float y, float w, float h, bool image = true) where T : PopupUI
    {
        RectTransform rt = UI(id, parent, x, y, w, h);
        if (image)
            rt.gameObject.AddComponent<Image>().sprite = Spr(w, h);
        T p = rt.gameObject.AddComponent<T>();
        p.popupID = id;
        p.startOffset = new Vector2(0, -30);
        p.speed = 3000;
        return p;
    }

    // ---------------------------------------------------------------- private serialized fields

    // Sets private [SerializeField] fields by name, as the inspector does; returns the (boxed) value.
    public static T Fields<T>(T value, params (string field, object v)[] fields)
    {
        object boxed = value;
        foreach (var f in fields)
        {
            FieldInfo fi = typeof(T).GetField(f.field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            fi.SetValue(boxed, f.v);
        }
        return (T)boxed;
    }
}
