/*
 * A rideable creature that clamps its horizontal speed, accelerates and jumps when the rider asks,
 * and forwards its collisions to whoever subscribes to onTouch. Jumping sets a flag that only
 * clears on an upward-facing contact once the cooldown timer, advanced in CreatureUpdate, has
 * reached jumpCooldown. A weapon prefab, if set, is cloned as a child on start. After Die,
 * LateUpdate counts deathDuration while the game is playing and then destroys the component.
 */
using UnityEngine;

public class Mount : Creature {
    public delegate void OnTouch(Collider2D col);
    /// <summary>
    /// Starts as an empty lambda so calling onTouch with no subscribers never hits a null delegate;
    /// the player adds its own handler when mounting.
    /// </summary>
    public OnTouch onTouch = (Collider2D col) => { };

    [Header("Appearance")]
    public Vector2 offset;

    [Header("Weapon")]
    public Weapon weaponType;
    protected Weapon currentWeapon;

    [Header("Config")]
    public float jumpCooldown = .5f;
    public float deathDuration = 5f;

    protected bool jumped;
    protected float jumpTimer;
    private float deathTimer;

    // Start is called before the first frame update
    void Start () {
        if(weaponType != null)
            currentWeapon = Instantiate(weaponType.gameObject, transform).GetComponent<Weapon>();
    }

    void FixedUpdate () {
        //Velocity limits
        float x = rb.velocity.x;
        // Keeps the sign while capping magnitude, e.g. maxSpeed 5 and velocity -7 gives -5;
        // vertical speed is untouched.
        if(rb.velocity.x >= 0)
            x = Mathf.Min(rb.velocity.x, maxSpeed);
        else
            x = -Mathf.Min(Mathf.Abs(rb.velocity.x), maxSpeed);
        rb.velocity = new Vector2(x, rb.velocity.y);
    }

    protected override void CreatureUpdate () {
        //Jump config
        jumpTimer = Mathf.Min(jumpTimer + Time.deltaTime, jumpCooldown);
    }

    private void LateUpdate () {
        if(GameManager.instance.playing) {
            if(dying) {
                deathTimer += Time.deltaTime;
                if(deathTimer >= deathDuration) {
                    Destroy(this);
                }
                return;
            }
        }
    }

    private void OnCollisionStay2D (Collision2D col) {
        //Landing checks for jumping
        ContactPoint2D[] contacts = new ContactPoint2D[1];
        // Only the first contact is read; the normal's y is positive when the other surface lies
        // below and pushes up.
        col.GetContacts(contacts);
        if(contacts[0].normal.y > 0 && jumped) {
            if(jumpTimer >= jumpCooldown) {
                jumped = false;
            }
        }
    }

    public virtual Vector2 GetColliderSize () { return bc.size; }

    public virtual float GetSurfaceAngle () {
        // While airborne the mount reports a flat surface, so riders level out instead of keeping
        // the ground tilt.
        if(jumped)
            return 0;
        return transform.rotation.eulerAngles.z;
    }
    /// <summary>
    /// Facing left is a 180 degree turn about y; the surface tilt stays on z.
    /// </summary>
    public virtual Quaternion GetRotation (bool left) { return Quaternion.Euler(0, left ? 180 : 0, GetSurfaceAngle()); }

    public virtual void Move () {
        // Acceleration is only added below maxSpeed; FixedUpdate trims any overshoot.
        if(Mathf.Abs(rb.velocity.x) < maxSpeed)
            rb.velocity += (Vector2)transform.right * baseSpeed * Time.deltaTime;
    }
    public void MovePosition (Vector2 position) { rb.MovePosition(position); }
    /// <summary>
    /// A fall in progress is cancelled before adding baseJumpPower, so it does not reduce the
    /// height of the jump.
    /// </summary>
    public virtual void Jump () {
        //Apply force
        if(!jumped) {
            Vector2 v = rb.velocity;
            v.Set(rb.velocity.x, Mathf.Max(rb.velocity.y, 0));
            rb.velocity = v + Vector2.up * baseJumpPower;
            // The sound is placed 5 units along negative z from the mount.
            SoundManager.instance.PlaySound(Player.instance.jumpSound, transform.position + Vector3.back * 5);
            jumped = true;
            // Restarting the timer stops the landing check from clearing jumped while the mount is
            // still touching the ground it left.
            jumpTimer = 0;
        }
    }
    public bool isJumping () { return jumped; }

    public bool HasWeapon () { return currentWeapon != null; }
    /// <summary>
    /// The base mount never fires; subclasses with weapons override this.
    /// </summary>
    public virtual bool TryFire () { return false; }

    public override void Die () {
        base.Die();
        // Restarts the countdown that LateUpdate uses before destroying the component.
        deathTimer = 0;
    }

    protected override void ProcessCollision (Collider2D col) {
        // Collisions the mount receives are handled by the subscribers, such as the player's own
        // collision handler.
        onTouch(col);
    }
}
