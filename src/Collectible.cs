using UnityEngine;

public class Collectible : MonoBehaviour {
	[Header("Info")]
	public string type; //what it is, eg coin or cherry?

	//Delegate- Check if player has eaten this collectible
	public delegate void OnTouch(Collider2D col);
	//Delegate function
	private static OnTouch emptyOnTouch = delegate {};
	/// <summary>
	/// Starts as an empty delegate so it can be invoked without a null check.
	/// </summary>
	public OnTouch onTouch = emptyOnTouch;
	public int point = 1; //Worth how many points?

	[Header("Sound")]
	public string eatSound = "fruit_eat";

	//On Collide with Player (Trigger)
	void OnTriggerEnter2D(Collider2D other){
		// Both the trigger and the solid-contact paths lead to the same handling.
		ProcessCollision(other);
	}

	//On Collide with Player (Non-Trigger)
	void OnCollisionEnter2D(Collision2D col){
		ProcessCollision(col.collider);
	}

	/// <summary>
	/// Only the Player tag counts; the object despawns after the score and sound are handled.
	/// </summary>
	protected virtual void ProcessCollision(Collider2D col){
		//Check if Player
		if(!col.CompareTag("Player")){
			return;
		}

		//Invoke this function
		onTouch(col);

		//Add score from player
		ScoreManager.instance.AddScore(point);

		//Play sound
		SoundManager.instance.PlaySound(eatSound, transform.position + Vector3.back * 5, -1);
			
		//Despawn this object
		SpawnManager.instance.Despawn(this);
	}
}
