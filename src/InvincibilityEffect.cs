using UnityEngine;

/// <summary>
/// The effect shown on an invincible player; it rides along with him and returns itself to the
/// factory when its time is up.
/// </summary>
public class InvincibilityEffect : Projectile {
    private float timer;

    public void SetDuration (float d) {
        timer = d;
    }

    void Update () {
        // Stays on the player
        transform.position = Player.instance.transform.position;

        timer -= Time.deltaTime;
        if(timer <= 0)
            FactoryManager.instance.Despawn(this);
    }

    protected override void ProcessCollision (Collider2D col) {
        // Touching things does not end the effect; only its timer does
    }
}
