using UnityEngine;

/// <summary>
/// Point is set to 0 in Start, so touching the egg adds no score.
/// </summary>
public class Egg : Powerup {
	[Header("Powerup")]
	public string powerupType;

	[Header("Spawn Info")]
	public float launchForce;

	bool launched;

	private void Start () {
		point = 0;
	}

	protected override void OnEnable(){
		base.OnEnable();
		launched = false;
	}

	/// <summary>
	/// Once launched, the egg turns into its powerup when its speed drops to 0.2 or less.
	/// </summary>
	void Update () {
		//Once it does, launch
		if(launched){
			//If egg lands
			if(rb.velocity.magnitude <= 0.2f){
				//Spawn power up
				SpawnManager.instance.SpawnCollectible(powerupType, transform.position);
				//Despawn egg
				SpawnManager.instance.Despawn(this);
			}
		}
	}

	/// <summary>
	/// The launched flag makes sure the egg is only launched once.
	/// </summary>
	protected override void TakeEffect(Collider2D col){
		//Check if Player
		if(!col.CompareTag("Player") || launched){
			return;
		}

		//Launch egg forward and upwards
		Fly((Player.instance.transform.right * (Random.Range(0.5f, 0.7f)) + transform.up) * launchForce);

		//Flag egg as launched
		launched = true;
	}

	/// <summary>
	/// Only onTouch runs here; the base scoring, sound and despawn are skipped.
	/// </summary>
	protected override void ProcessCollision(Collider2D col){
		//Check if Player
		if(!col.CompareTag("Player")){
			return;
		}

		//Invoke function
		onTouch(col);
	}
}
