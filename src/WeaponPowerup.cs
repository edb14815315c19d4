/*
 * On pickup clones the weapon prefab under the player, equips it, then runs base pickup handling.
 */
using UnityEngine;

public class WeaponPowerup : Powerup {
    [Header("Weapon")]
    public Weapon weapon;

    protected override void TakeEffect (Collider2D col) {
        Weapon newWeapon = Instantiate(weapon.gameObject, Player.instance.transform).GetComponent<Weapon>();

        Player.instance.SetWeapon(newWeapon);
        base.TakeEffect(col);
    }
}
