/*
 * Saves the player's state at this spot the first time a Player-tagged collider enters the
 * trigger; it rearms when enabled.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour {
    private bool used;

    private void OnEnable () { Reset(); }

    private void OnTriggerEnter2D (Collider2D col) {
        if(col.CompareTag("Player") && !used) {
            Player.instance.SaveState(transform.position);
            used = true;
        }
    }

    public void Reset () { used = false; }
}
