/*
 * Registers its effect prefab with the factory on start. On pickup it spawns an "invin" effect
 * here, gives it the duration and makes the player invincible for the same time.
 */
using UnityEngine;

public class InvincibilityPowerup : Powerup {
    [Header("Effect")]
    public InvincibilityEffect effect;
    public float duration = 10;

    private void Start () {
        FactoryManager.instance.projectileTypes.Add(effect);
    }

    protected override void TakeEffect (Collider2D col) {
        InvincibilityEffect newEffect = FactoryManager.instance.SpawnProjectile("invin", transform.position) as InvincibilityEffect;

        newEffect.SetDuration(duration);
        Player.instance.MakeInvincible(duration);
    }
}
