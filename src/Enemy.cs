using UnityEngine;

public class Enemy : Creature {
	[Header("Enemy Stats")]
	//How many points it is worth? (Killing or Spawning?)
	public int point = 100;

	/// <summary>
	/// A projectile hit, or a touch from an invincible player, scores points and kills the enemy; a
	/// dying enemy ignores both.
	/// </summary>
	protected override void ProcessCollision(Collider2D col){
		//Abort if dying
		if(dying){
			return;
		}

		//If shot, die!
		if(col.CompareTag("Projectile")){
			//Send point to Score Manager
			ScoreManager.instance.AddScore(point);

			//Process death
			Die();
		}
		//If it's the player but we have invincibility, kill this enemy!
		else if(col.CompareTag("Player") && Player.instance.IsInvincible()){
			//Sannd point to Score Manager
			ScoreManager.instance.AddScore(point);

			//Process death
			Die();
		}
	}
}
