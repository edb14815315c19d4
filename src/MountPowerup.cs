/*
 * On pickup spawns the configured mount type at the player and hands it over if one was spawned,
 * then runs base pickup handling.
 */
using UnityEngine;

public class MountPowerup : Powerup {
    [Header("Mount")]
    public string mountType;

    protected override void TakeEffect (Collider2D col) {
        Mount newMount = FactoryManager.instance.SpawnMount(mountType, Player.instance.transform.position);
        if(newMount != null)
            Player.instance.SetMount(newMount);
        base.TakeEffect(col);
    }
}
