/*
 * Fires one projectile of the weapon's type from an offset that mirrors when the weapon faces
 * left, and tracks it toward the weapon's limit.
 */
using UnityEngine;

public class SimpleWeapon : Weapon {
    protected override bool Fire () {
        Vector2 fireOff = fireOffset;
        // Facing left is detected from the world right axis pointing toward negative x.
        if(transform.right.x < 0)
            fireOff.x = -fireOff.x;

        Projectile pj = FactoryManager.instance.SpawnProjectile(projectileType.type, transform.position + (Vector3)fireOff);

        if(pj != null) {
            // Only the yaw is copied, so the projectile faces the weapon's direction while keeping
            // its own x and z tilt.
            pj.transform.rotation = Quaternion.Euler(pj.transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, pj.transform.rotation.eulerAngles.z);
            // The projectile's speed is read in the weapon's local axes, x forward and y up.
            pj.Fly(transform.right * pj.speed.x + transform.up * pj.speed.y);
            currentProjectiles.Add(pj);

            return true;
        }

        return false;
    }
}
