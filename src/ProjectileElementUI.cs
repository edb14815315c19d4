/*
 * Moves a UI element toward a target after a delay, using time that ignores Time.timeScale. On
 * arrival it fires onArrival and destroys itself.
 */
using UnityEngine;

public class ProjectileElementUI : MonoBehaviour {

    // A delegate for anonymous events
    public delegate void OnArrival();

    // Attributes
    public float speed;
    private bool moving;
    private Vector2 destination;
    private float delay;
    private float timer;

    // Callback called when the projectile arrives to its destiny
    public OnArrival onArrival = delegate{};

    void Update() {
        if(moving) {
            transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.unscaledDeltaTime);
            if(Vector2.Distance(transform.position, destination) <= 0) {
                onArrival();
                Destroy(gameObject);
            }
        } else {
            timer += Time.unscaledDeltaTime;
            // The timer runs from the element's first frame rather than from the FlyTo call, and
            // once moving starts the delay is not checked again.
            if(timer >= delay) {
                moving = true;
            }
        }
    }

    public void FlyTo (Vector2 position, float delay = 0f) {
        this.destination = position;
        this.delay = delay;
    }

}
