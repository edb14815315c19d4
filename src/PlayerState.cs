using UnityEngine;

/// <summary>
/// What the player gets back on a respawn: where, with which score and which weapon.
/// </summary>
public struct PlayerState {
	public Vector2 spawnPosition;
	public int score;
	public Weapon weapon;
}
