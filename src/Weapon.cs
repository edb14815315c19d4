/*
 * Base weapon that limits firing by a cooldown timer and a cap on live projectiles, with
 * subclasses doing the actual shot in Fire. Start registers the projectile prefab with the
 * factory; TryFire checks both limits and then calls Fire.
 */
using System.Collections.Generic;
using UnityEngine;

public class Weapon : MonoBehaviour {
    [Header("Fire Info")]
    public Projectile projectileType;
    public Vector2 fireOffset;
    public int maxProjectile = 2;

    [Header("Stats")]
    public float fireDelay;
    private float fireTimer;

    protected List<Projectile> currentProjectiles;

    // Start is called before the first frame update
    void Start () {
        fireTimer = 0;

        currentProjectiles = new List<Projectile>();
        FactoryManager.instance.projectileTypes.Add(projectileType);
    }

    // Update is called once per frame
    void Update () {
        fireTimer += Time.deltaTime;
        // The timer stops at fireDelay, so idle time never stores up more than one shot.
        fireTimer = Mathf.Min(fireTimer, fireDelay);
    }

    private int GetCurrentProjectileCount () {
        //Remove all inactive projectiles
        currentProjectiles.RemoveAll(projectile => !projectile.gameObject.activeInHierarchy);

        return currentProjectiles.Count;
    }
    public bool TryFire () {
        int count = GetCurrentProjectileCount();
        if(count < maxProjectile && fireTimer >= fireDelay) {
            // Since the timer is capped at fireDelay, this brings it back to 0, e.g. 0.5 minus
            // 0.5.
            fireTimer -= fireDelay;
            return Fire();
        }
        return false;
    }

    /// <summary>
    /// The base weapon never fires; subclasses override this.
    /// </summary>
    protected virtual bool Fire () { return false; }
}
