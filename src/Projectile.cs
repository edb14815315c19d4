/*
 * Pooled projectile that moves by a velocity given in Fly and is returned to the factory when it
 * hits something that should stop it. Velocity is cleared on enable so a reused projectile starts
 * at rest until fired.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {
    [Header("Info")]
    public string type;

    [Header("Movement")]
    public Vector2 speed;

    protected Rigidbody2D rb;
    protected Collider2D c;

    private void Awake () {
        rb = GetComponent<Rigidbody2D>();
        c = GetComponent<Collider2D>();
    }

    private void OnEnable () {
        rb.velocity = new Vector2(0, 0);
    }

    private void OnTriggerEnter2D (Collider2D other) {
        ProcessCollision(other);
    }

    public void Fly (Vector2 velocity) { rb.velocity = velocity; }

    /// <summary>
    /// The projectile survives hits on other projectiles, on the player for Projectile-tagged
    /// shots, on enemies for EnemyProjectile-tagged shots, and on collectibles, checkpoints, bounds
    /// and layer 13; anything else despawns it, e.g. a Projectile-tagged shot hitting an Enemy.
    /// </summary>
    protected virtual void ProcessCollision (Collider2D col) {
        if(!col.CompareTag("Projectile")) {
            if(!c.CompareTag("Projectile") || !col.CompareTag("Player")) {
                if(!c.CompareTag("EnemyProjectile") || !col.CompareTag("Enemy")) {
                    if(!col.CompareTag("Collectible") && !col.CompareTag("Checkpoint") && !col.CompareTag("Bound") && col.gameObject.layer != 13) {
                        FactoryManager.instance.Despawn(this);
                    }
                }
            }
        }
    }
}
