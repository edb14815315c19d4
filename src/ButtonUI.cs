/*
 * Holds the shared state of a touch button: the touch assigned to it, the Image's starting sprite
 * and colour, and four event delegates that other code invokes as a press starts, moves, ends or
 * finishes. Awake records the base look before anything changes it. Start then adds the built-in
 * reactions: the held look on start, the restored look on end or finish, and a click sound on
 * finish.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ButtonUI : MonoBehaviour {

    // A delegate for generic events
    public delegate void OnStart();  
    public delegate void OnTick(Vector2 position);
    public delegate void OnEnd();
    public delegate void OnFinish();

    // Base attributes
    public int touchID {
        get;
        protected set;
    }
    public Image img {
        get;
        protected set;
    }
    public Sprite baseSprite {
        get;
        protected set;
    }
    public Color baseColor {
        get;
        protected set;
    }
    public bool isDisabled = false;

    // Appearance
    [Header("Appearance")]
    public bool manualSprite = false;
    public Sprite heldSprite;
    public Color heldColor = new Color32(200, 200, 200, 255);

    // Functional area
    [Header("Functional area")]
    public float startRadius = -1;
    public float endRadius;

    // Events
    public OnStart onStart = delegate{};
    /// <summary>
    /// Each delegate starts with an empty handler, so it can be invoked before anything subscribes.
    /// </summary>
    public OnTick onTick = delegate (Vector2 a) {};
    public OnEnd onEnd = delegate{};
    public OnFinish onFinish = delegate{};

    // Sound elements
    [Header("Sounds")]
    public string clickSound = "button1";

    protected virtual void Awake() {
        img = GetComponent<Image>();
        if(img != null) {
            baseSprite = img.sprite;
            baseColor = img.color;
        }
    }

    protected virtual void Start() {
        onStart += ShowHeldAppearance;
        onFinish += RestoreAppearance;
        onFinish += PlayClickSound;
        onEnd += RestoreAppearance;
    }

    public void ShowHeldAppearance () {
        if(img == null) { return; }
        // The sprite is swapped only when a held sprite exists and sprite control is automatic;
        // otherwise the image is tinted with heldColor.
        if (heldSprite != null && !manualSprite) {
            img.sprite = heldSprite;
        } else {
            img.color = heldColor;
        }
    }

    public void RestoreAppearance () {
        if(img == null) { return; }
        // With manualSprite set, other code owns the sprite, so only the colour is reset.
        if (!manualSprite) {
            img.sprite = baseSprite;
        }
        img.color = baseColor;
    }

    public void PlayClickSound () {
        if(SoundManager.instance != null) {
            SoundManager.instance.PlaySound(clickSound, Camera.main.transform.position, SoundManager.instance.GetUIVolume());
        } 
    }

    public virtual void SetFunctionalRadius (float start, float end) {
        startRadius = start;
        // The end is stored as a distance from the start: start 20 and end -30 give endRadius 30,
        // so GetEndRadius returns 50.
        endRadius = Mathf.Abs(end);
    }

    public virtual float GetEndRadius() {
        return startRadius + endRadius;
    }

    public virtual void SetTouchID (int id) {
        touchID = id;
    }

    public virtual void Reset () {
        touchID = -1;
    }

}
