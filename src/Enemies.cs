using UnityEngine;

public class Bird : Enemy {
	private float baseY;
	private bool bobbingUp;
	private int variation;
	private bool variationApplied;

	private void OnEnable() {
		baseY = transform.position.y;
		bobbingUp = false;
		// Random.Range with ints excludes the upper bound, so the variation is 1 to 3 and picks
		// the fly and die animations.
		variation = Random.Range(1, 4);
		variationApplied = false;
	}

	protected override void CreatureUpdate () {
		//Set animation
		if(!variationApplied){
			an.Play("fly" + variation.ToString());
			variationApplied = true;
		}

		//Check if too high
		if(transform.position.y >= baseY + maxSpeed){
			bobbingUp = false;
		}
		//Checl if too low
		else if(transform.position.y <= baseY - maxSpeed){
			bobbingUp = true;
		}

		//bob up and down
		rb.MovePosition(new Vector2(transform.position.x - baseSpeed * Time.deltaTime, transform.position.y + (bobbingUp ? baseJumpPower : -baseJumpPower) * Time.deltaTime));
	}

	public override void Die(){
		//Flag this as dying
		dying = true;

		//play death sound
		SoundManager.instance.PlaySound(dieSound, transform.position + Vector3.back * 5, -1);

		//play animation
		an.Play("die" + variation);

		//fall
		rb.isKinematic = false;
		rb.gravityScale = 1;
		//do a small leap
		rb.velocity = new Vector2(Random.Range(1.5f, 2f), Random.Range(5f, 5.5f));

		onDeath();
	}
}

public class Fish : Enemy {
	bool jumped;
	private int variation;
	private bool variationApplied;

	private void OnEnable(){
		jumped = false;
		variation = Random.Range(1, 4);
		variationApplied = false;
	}

	protected override void CreatureUpdate () {
		//Set animation
		if(!variationApplied){
			an.Play("swim" + variation.ToString());
			variationApplied = true;
		}

		//jump when hitting ground
		if(!jumped){
			//move up
			rb.velocity += new Vector2(-baseSpeed, baseJumpPower);
			jumped = true;
		}
	}

	public override void Die(){
		//Flag this as dying
		dying = true;

		//play death sound
		SoundManager.instance.PlaySound(dieSound, transform.position + Vector3.back * 5, -1);

		//play animation
		an.Play("die" + variation);

		//fall
		rb.isKinematic = false;
		rb.gravityScale = 1;
		//do a small leap
		rb.velocity = new Vector2(Random.Range(1.5f, 2f), Random.Range(5f, 5.5f));

		onDeath();
	}
}

public class Snail : Enemy {
	private bool movingLeft;

	private void OnEnable() {
		movingLeft = true;
	}

	protected override void CreatureUpdate () {
		//raycast checks
		RaycastHit2D wallRay = Physics2D.Raycast(transform.position, -transform.right, bc.size.x / 2 + 0.2f, 1);
		RaycastHit2D groundRay = Physics2D.Raycast(transform.position - transform.right * (bc.size.x * 0.3f), Vector2.down, bc.size.y / 2 + 0.5f, 1);
		//if on wall or edge of ground
		if((groundRay.collider == null) || (wallRay.collider != null && wallRay.collider.CompareTag("Untagged") && ((wallRay.normal.x > 0 && movingLeft) || (wallRay.normal.x < 0 && !movingLeft)))){
			movingLeft = !movingLeft;
			if(movingLeft){
				transform.rotation = originalRotation;
			}else{
				// Facing right mirrors the y rotation, or uses 180 when the original y rotation is
				// 0.
				transform.rotation = Quaternion.Euler(originalRotation.eulerAngles.x, originalRotation.eulerAngles.y != 0 ? -originalRotation.eulerAngles.y : 180, originalRotation.eulerAngles.z);
			}
		}

		rb.velocity = new Vector2(movingLeft ? -baseSpeed : baseSpeed, rb.velocity.y);
	}
}

public class Snake : Enemy {
	[Header("Fire Info")]
	//rapid fire
	public Weapon weapon;
	private float fireTimer;
	public float fireDelay = 1.5f;

	protected override void CreatureUpdate () {
		//increase fire timer
		fireTimer = Mathf.Min(fireTimer + Time.deltaTime, fireDelay);

		//if the snake can fire
		if(fireTimer >= fireDelay){
			//play animation
			//other behaviors are taken care of by the animation
			an.Play("fire");
		}
	}

	/// <summary>
	/// With the capped timer this resets it to 0.
	/// </summary>
	public void TryFire(){
		//fire
		weapon.TryFire();
		//reset the timer
		fireTimer = fireTimer - fireDelay;
	}

}

public class Spider : Enemy {
	[Header("Visuals")]
	//hanging string
	public SpriteRenderer line;
	private Vector2 basePosition;
	private float targetY;
	private bool movingUp;

	private void OnEnable(){
		//Save the base position
		basePosition = transform.position;
		//Set initial travel target
		targetY = transform.position.y - maxSpeed;
		movingUp = false;
	}

	//Update logic
	protected override void CreatureUpdate(){
		if(movingUp){
			//If at or above base position...
			if(transform.position.y >= basePosition.y){
				movingUp = false;
			}
		}
		else{
			//If bobbing down and lower than target value
			if(transform.position.y <= targetY){
				// The spider drops from its base to maxSpeed below it, then climbs back up.
				movingUp = true;
			}
		}

		rb.MovePosition(new Vector2(transform.position.x, transform.position.y + (movingUp ? baseSpeed : -baseSpeed) * Time.deltaTime));

		//move string size holder following
		line.size = new Vector2(line.size.x, Utilities.DistanceFloat(basePosition.y, transform.position.y));
		line.transform.position = new Vector3(basePosition.x, basePosition.y - (line.size.y / 2), line.transform.position.z);
	}

	private void LateUpdate(){
		if(dying){
			// While dying, the string stays at the base and upright, even though the body moves
			// and rotates freely.
			line.transform.position = new Vector3(basePosition.x, basePosition.y - (line.size.y / 2), 0);
			line.transform.rotation = Quaternion.Euler(0, 0, 0);
		}
	}

	protected override void ProcessCollision(Collider2D col){
		base.ProcessCollision(col);

		//Not dying...
		if(!dying){
			//Check if it's a wall
			if(col.CompareTag("Untagged")){
				// Hitting a wall shortens the drop to half the box height above where the spider
				// is now.
				targetY = transform.position.y + bc.size.y * 0.5f;
				movingUp = true;
			}
		}
	}
}

public class Spirit : Enemy {
	private bool aggroing;

	[Header("AI")]
	public float aggroRadius = 10;

	private void OnEnable() {
		aggroing = false;
	}

	protected override void CreatureUpdate () {
		//If the player is nearby, start moving towards him
		if(!aggroing){
			if(Vector2.Distance(Player.instance.transform.position, transform.position) <= aggroRadius){
				aggroing = true;
			}
		}else{
			rb.MovePosition(Vector2.MoveTowards(transform.position, Player.instance.transform.position, baseSpeed * Time.deltaTime));
		}
	}
}

public class Squid : Enemy {
	private float baseY;
	bool jumped;

	[Header("Animation")]
	//what velocity will trigger animation change
	public float fallThreshold = 0.3f;

	private void OnEnable(){
		baseY = transform.position.y;
		jumped = false;
	}

	protected override void CreatureUpdate () {
		//Set animation
		if(rb.velocity.y > fallThreshold){
			an.Play("fly");
		}else{
			an.Play("fall");
		}

		//Wait till squid hits the ground
		if(transform.position.y <= baseY){
			jumped = false;
		}

		if(!jumped){
			//Jump up
			rb.velocity = new Vector2(0, baseJumpPower);
			jumped = true;
		}
	}
}
