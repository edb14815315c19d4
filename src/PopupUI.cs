using UnityEngine;

/// <summary>
/// Popup that slides from its spawn position plus startOffset back to that position each time it is
/// enabled.
/// </summary>
public class PopupUI : MonoBehaviour {

    // A popup identifier 
    public string popupID;

    // Movement
    [Header("Movement")]
    public Vector2 startOffset;
    public float speed;
    private Vector2 originalPosition;
    private Vector2 startPosition;
    protected bool moving;

    // Store both positions
    protected virtual void Awake() {
        // The resting position is taken once in Awake, so later moves of the object are not
        // followed.
        originalPosition = transform.position;
        startPosition = originalPosition + startOffset;
    }

    // Smoothly move from startPosition to originalPosition
    protected virtual void Update() {
        if(moving) {
            transform.position = Vector2.MoveTowards(transform.position, originalPosition, speed * Time.unscaledDeltaTime);
            // MoveTowards never overshoots, so the distance reaches exactly zero and movement
            // stops.
            if(Vector2.Distance(transform.position, originalPosition) <= 0) {
                moving = false;
            }
        }
    }

    // Every time it's shown, we put it in the starting position
    protected virtual void OnEnable() {
        // Each enable snaps back to the offset position and replays the slide.
        transform.position = startPosition;
        moving = true;
    }

}
