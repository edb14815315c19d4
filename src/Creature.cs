using UnityEngine;

public class Creature : MonoBehaviour {
	public string type;	//what it is, eg chicken, snake

	[Header("Movement")]
	public float baseSpeed; //base speed
	public float baseJumpPower; //base power -- forcefully used in some enemies
	public float maxSpeed; //used in some enemies

	protected Rigidbody2D rb;
	protected BoxCollider2D bc;
	protected BoxCollider2D realBC;
	protected Animator an;
	protected bool dying;

	protected Quaternion originalRotation;
	protected bool originalRBType;
	protected float originalGravityScale;

	//Delegate- Check when this creature dies
	public delegate void OnDeath();
	//Delegate function
	private static OnDeath emptyOnDeath = delegate {};
	/// <summary>
	/// Starts as an empty delegate, so Die can invoke it without a null check.
	/// </summary>
	public OnDeath onDeath = emptyOnDeath;

	[Header("Sound")]
	public string dieSound = "enemy_die";

	//Constructors
	protected virtual void Awake(){
		//Get rigidbody
		rb = GetComponent<Rigidbody2D>();
		//Get collider
		bc = GetComponent<BoxCollider2D>();
		//If empty, get child
		if(bc.isTrigger && transform.childCount >= 1){
			realBC = transform.GetChild(0).GetComponent<BoxCollider2D>();
		}
		//Get animator
		an = GetComponent<Animator>();
		//If empty, get child
		if(an == null){
			an = GetComponentInChildren<Animator>();
		}
		dying = false;

		//Get original rotation
		originalRotation = transform.rotation;
		// The original physics settings are saved so OnDisable can restore them after Die changes
		// them.
		originalRBType = rb.isKinematic;
		originalGravityScale = rb.gravityScale;
	}
		
	//Update
	void Update () {
		//Only update when the game is playing (also exempt dead enemies)
		if(!GameManager.instance.playing || dying){
			return;
		}

		//Update creature
		CreatureUpdate();
	}

	//Reset to default
	void OnDisable(){
		//Reset rotation & dying
		transform.rotation = originalRotation;
		if(transform.childCount > 0){
			transform.GetChild(0).rotation = originalRotation;
		}
		//Only in rare occasions when prefab is empty
		if(rb != null){
			rb.isKinematic = originalRBType;
			rb.gravityScale = originalGravityScale;
			rb.velocity = new Vector2(0, 0);
			rb.constraints = RigidbodyConstraints2D.FreezeRotation;
		}
		if(bc != null){
			bc.enabled = true;
		}
		if(realBC != null){
			realBC.enabled = true;
		}
		dying = false;
	}

	//On Collide with Player (Non-Trigger)
	protected virtual void OnCollisionEnter2D(Collision2D col){
		ProcessCollision(col.collider);
	}

	//On Collide with Player (Trigger)
	protected virtual void OnTriggerEnter2D(Collider2D other){
		ProcessCollision(other);
	}

	protected virtual void CreatureUpdate (){}

	//Change skin
	public virtual void SetSkin(SkinData data){
		//Get data
		if(data.anim != null){
			an.runtimeAnimatorController = data.anim;
		}
		if(bc != null){
			bc.offset = data.collisionOffset;
		}
	}

	//Last but not least, create a getter for speed
	public virtual float GetCurrentSpeed(){
		if(rb != null){
			return rb.velocity.magnitude;
		}
		return 0f;
	}

	public bool isDying(){
		return dying;
	}

	/// <summary>
	/// Clears the rotation freeze so the body tumbles, and turns the colliders off so it falls
	/// through the level.
	/// </summary>
	public virtual void Die(){
		//Flag this as dying
		dying = true;

		//play death sound
		SoundManager.instance.PlaySound(dieSound, transform.position + Vector3.back * 5, -1);

		//turn into a ball
		rb.isKinematic = false;
		rb.gravityScale = 1;
		//do a small leap
		rb.velocity = new Vector2(Random.Range(2, 2.5f), Random.Range(6, 6.5f));
		//send around in the wind
		rb.constraints = RigidbodyConstraints2D.None;
		//play animation
		an.Play("die");
		//disable collision box
		if(bc != null){
			bc.enabled = false;
		}
		if(realBC != null){
			realBC.enabled = false;
		}
		//Invoke this function
		onDeath();
	}

	protected virtual void ProcessCollision(Collider2D col){
		//for overriding
	}
}
