using UnityEngine;

public class Bat : Enemy {
	private float targetY;
	private bool aggroing;

	[Header("AI")]
	public float aggroRadius = 10;

	private void OnEnable() {
		//set our target Y position
		targetY = transform.position.y - maxSpeed;
		aggroing = false;
	}

	protected override void CreatureUpdate () {
		//If the player is nearby, start flying towards him
		if(!aggroing){
			if(Vector2.Distance(Player.instance.transform.position, transform.position) <= aggroRadius){
				aggroing = true;
			}
		}else{
			//Fly left
			float newX = transform.position.x - baseSpeed * Time.deltaTime;

			//First, use fake rigidbody to smoothly move up
			float newY = Utilities.InterpolateFloat(transform.position.y, targetY, baseJumpPower);
			rb.MovePosition(new Vector2(newX, newY));
		}
	}

	protected override void ProcessCollision(Collider2D col){
		base.ProcessCollision(col);

		//Check if it's an incoming collider and we're not dying
		if(!dying){
			//If it's a wall collider, jump up
			if(col.CompareTag("Untagged")){
				targetY = transform.position.y + bc.size.y * 0.75f;
			}
		}
	}
}
