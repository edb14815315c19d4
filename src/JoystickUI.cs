/*
 * Extends the button with a stick image that follows the touch. Each onTick position moves the
 * stick, and Reset returns it to its parent's origin.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class JoystickUI : ButtonUI {

    // The moving object of the stick
    [Header("Stick Object")]
    public GameObject stick;
    public Image stickImage {
        get; 
        protected set;
    }

    protected override void Awake() {
        base.Awake();
        if(stick != null) {
            stickImage = stick.GetComponent<Image>();
        }
    }

    // A different initialization
    protected override void Start() {
        base.Start();
        onTick += SetStickPosition;
    }

    // Events 
    public virtual void SetStickPosition(Vector2 position) {
        // The tick position is applied in world space, whereas Reset works in local coordinates.
        stick.transform.position = position;
    }

    // Overriden
    public override void Reset () {
        stick.transform.localPosition = new Vector3(0, 0, 0);
        touchID = -1;
    }

}
