using UnityEngine;

/// <summary>
/// A collectible with an effect: a touch runs TakeEffect first, then the usual score, sound and
/// despawn.
/// </summary>
public class Powerup : Collectible {
	protected Rigidbody2D rb;

	protected virtual void Awake () {
		rb = GetComponent<Rigidbody2D>();
		// Wired once here, not on every enable, so a pooled powerup does not stack the handler
		onTouch += TakeEffect;
	}

	protected virtual void OnEnable () {
		// Clears the velocity left from an earlier use
		rb.velocity = new Vector2(0, 0);
	}

	//for overriding; subclasses call this at the end of their own effect
	protected virtual void TakeEffect (Collider2D col) {}

	public void Fly (Vector2 velocity) { rb.velocity = velocity; }
}
