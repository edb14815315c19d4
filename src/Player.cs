/*
 * Drives the single player: input calls only set flags, which CreatureUpdate turns into movement,
 * jumps, rotation and animation each frame before clearing them. When a mount is set the player
 * goes kinematic, hands movement, jumping, rotation and firing to the mount and is placed on top
 * of it in LateUpdate. Dying while mounted only loses the mount; otherwise a life is lost and
 * FixedUpdate waits deathDelay before stopping the level. Checkpoints write a spawn position,
 * score and weapon through SaveState, and RestoreState resets physics and flags from that record
 * before notifying onRestore listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class Player : Creature {
    /// <summary>
    /// Set in Awake, so the last Player to wake is the one every other script reaches.
    /// </summary>
    public static Player instance;

    public delegate void OnRestore();
    /// <summary>
    /// Empty by default so RestoreState can invoke it with no listeners.
    /// </summary>
    public OnRestore onRestore = () => { };

    /// <summary>
    /// Written by SaveState and read only by RestoreState.
    /// </summary>
    private PlayerState savedState;
    private int currentLives;
    private Trail currentTrail;
    private Weapon currentWeapon;
    private Mount currentMount;

    private bool invincible;
    private float invinTimer;
    private bool moving;
    private bool movingLeft;
    /// <summary>
    /// A one-frame request set by Jump; jumped is the airborne state that blocks another jump.
    /// </summary>
    private bool jumping;
    private bool jumped;
    private float jumpTimer;

    private float deathTimer;

    [Header("Player")]
    public int maxLives = 3;
    public float jumpCooldown = .5f;

    [Header("Animation")]
    public float runThreshold = .3f;
    public float floatThreshold = .3f;
    public float deathDelay = 2.5f;

    [Header("Player Sounds")]
    public string jumpSound = "player_jump";
    public string fireSound = "player_fire";

    protected override void Awake () {
        base.Awake();
        an = GetComponentInChildren<Animator>();
        instance = this;
    }

    // Start is called before the first frame update
    void Start () {
        ResetLives();
        invincible = false;
        invinTimer = 0;

        moving = false;
        movingLeft = false;
        jumping = false;
        jumped = false;
        jumpTimer = 0;
    }

    void FixedUpdate () {
        // No physics work while the game is not playing.
        if(!GameManager.instance.playing)
            return;

        //Death delay
        if(dying) {
            // Counts physics steps, so the delay runs on game time whatever the frame rate.
            deathTimer += Time.fixedDeltaTime;
            if(deathTimer >= deathDelay)
                GameManager.instance.StopLevel();
            return;
        }

        //Velocity limits
        float x = rb.velocity.x;
        // Caps horizontal speed in either direction at maxSpeed, e.g. -9 with maxSpeed 6 becomes
        // -6.
        if(rb.velocity.x >= 0)
            x = Mathf.Min(rb.velocity.x, maxSpeed);
        else
            x = -Mathf.Min(Mathf.Abs(rb.velocity.x), maxSpeed);
        rb.velocity = new Vector2(x, rb.velocity.y);
    }

    protected override void CreatureUpdate () {
        //Mount management
        if(currentMount == null)
            rb.isKinematic = false;

        //Restore gravity if rigidbody was activated by mount
        if(rb.gravityScale <= 0)
            rb.gravityScale = originalGravityScale;

        //Invincibility timer
        invinTimer = Mathf.Max(invinTimer - Time.deltaTime, 0);
        // Invincibility is derived from the timer, e.g. MakeInvincible(10) keeps it true for ten
        // seconds of frames.
        invincible = invinTimer > 0;

        //Surface angle
        transform.rotation = GetRotation();

        //Movement
        if(moving) {
            // While mounted, movement input drives the mount instead of the player's body.
            if(currentMount != null)
                currentMount.Move();
            else if(Mathf.Abs(rb.velocity.x) < maxSpeed)
                rb.velocity += (Vector2)transform.right * baseSpeed * Time.deltaTime;
        }

        //Jump config
        jumpTimer = Mathf.Min(jumpTimer + Time.deltaTime, jumpCooldown);

        //Jump movement
        if(jumping) {
            if(currentMount != null) {
                // Mounted jumps go through the mount's own jumped flag and cooldown.
                currentMount.Jump();
            } else if(!jumped) {
                Vector2 v = rb.velocity;
                // Downward speed is zeroed first, so a jump started while falling still reaches
                // full height.
                v.Set(rb.velocity.x, Mathf.Max(rb.velocity.y, 0));
                rb.velocity = v + Vector2.up * baseJumpPower;
                SoundManager.instance.PlaySound(jumpSound, transform.position + Vector3.back * 5);
                jumped = true;
                jumpTimer = 0;
            }
        }

        // Input flags last one frame, so callers must call Move or Jump every frame to keep moving
        // or jumping.
        moving = false;
        jumping = false;

        //Animation
        if(!an.GetCurrentAnimatorStateInfo(0).IsName("fire")) {
            if(!jumped && currentMount == null) {
                if(Mathf.Abs(rb.velocity.x) > runThreshold)
                    an.Play("move");
                else
                    an.Play("idle");
            } else if(currentMount != null) {
                // When airborne without a mount, vertical speed picks the clip: with
                // floatThreshold 0.3, 0.5 plays jump, 0.1 plays float and -0.5 plays fall.
                an.Play("idle");
            } else if(rb.velocity.y > floatThreshold)
                an.Play("jump");
            else if(rb.velocity.y <= floatThreshold && rb.velocity.y >= -floatThreshold)
                an.Play("float");
            else if(rb.velocity.y < -floatThreshold)
                an.Play("fall");
        }
    }

    private void LateUpdate () {
        //Update position to avoid stuttering
        if(GameManager.instance.playing) {
            // A dying player is no longer pinned to the mount.
            if(dying)
                return;

            if(currentMount != null) {
                Vector2 offsetSize = currentMount.GetColliderSize() / 2;
                // The player sits on the mount: its x plus offset, and its y plus half the
                // player's box height, the mount's y offset and half the mount's collider height,
                // e.g. mount y 0, box height 1, collider height 2 gives 1.5 with zero offset.
                Vector2 newPos = new Vector2(currentMount.transform.position.x + currentMount.offset.x, currentMount.transform.position.y + bc.size.y / 2 + currentMount.offset.y + offsetSize.y);
                rb.MovePosition(newPos);
            }
        }
    }

    private void OnCollisionStay2D (Collision2D col) {
        //Landing checks for jumping
        ContactPoint2D[] contacts = new ContactPoint2D[1];
        col.GetContacts(contacts);
        // Bound-tagged colliders never count as ground, so touching them does not end a jump.
        if(contacts[0].normal.y > 0 && !col.collider.CompareTag("Bound") && jumped) {
            // Contacts in the first jumpCooldown seconds after takeoff do not clear the flag.
            if(jumpTimer >= jumpCooldown) {
                jumped = false;
            }
        }
    }

    public override void SetSkin (SkinData data) {
        base.SetSkin(data);

        //Trail spawn
        if(currentTrail != null)
            Destroy(currentTrail.gameObject);

        Trail newTrail = FactoryManager.instance.SpawnTrail(data.trailType);
        if(newTrail != null) {
            currentTrail = newTrail;
            // Parenting makes the trail follow the player at the skin's offset.
            currentTrail.transform.parent = transform;
            currentTrail.transform.localPosition = data.trailOffset;
        }
    }

    public int GetCurrentLives () { return currentLives; }

    public void ResetLives () { currentLives = maxLives; }

    //Used for calculating surface angle with mount or ground
    public float GetSurfaceAngle () {
        if(currentMount != null)
            return currentMount.GetSurfaceAngle();
        if(jumped)
            return 0;
        // Reads the rotation set in the previous frame, so unmounted tilt carries forward from
        // frame to frame.
        return transform.rotation.eulerAngles.z;
    }
    private Quaternion GetRotation () {
        Quaternion q = new Quaternion();

        //Mount rotation
        if(currentMount != null) {
            q = currentMount.GetRotation(movingLeft);
        } else {
            //Basic autorotate for player
            float yRot = movingLeft ? 180 : 0;
            float rot = GetSurfaceAngle();
            // Maps the angle into -180 to 180, e.g. 350 becomes -10.
            rot = rot > 180 ? rot - 360 : rot;
            // Forces the tilt positive when facing right and negative when facing left, so it
            // reads the same way after the 180 degree yaw.
            if((rot > 0 && movingLeft) || (rot < 0 && !movingLeft))
                rot = -rot;
            q = Quaternion.Euler(0, yRot, rot);
        }

        return q;
    }

    /// <summary>
    /// Replaces the remaining time rather than adding to it.
    /// </summary>
    public void MakeInvincible (float duration) { invinTimer = duration; }
    public bool IsInvincible () { return invincible; }

    public void SetMount (Mount mount) {
        if(currentMount != null) {
            // The old mount is unsubscribed before being destroyed so it no longer forwards
            // collisions.
            currentMount.onTouch -= ProcessCollision;
            Destroy(currentMount.gameObject);
        }

        currentMount = mount;
        if(currentMount != null) {
            // The body goes kinematic so LateUpdate's MovePosition keeps the player on the mount.
            rb.isKinematic = true;

            // Clears any jump in progress so mounting resets jump state.
            if(jumped)
                jumped = false;

            currentMount.transform.position = transform.position;
            currentMount.onTouch += ProcessCollision;
            // The mount's skin is the one equipped for its type.
            currentMount.SetSkin(SkinManager.instance.GetMountSkin(PlayerDataManager.instance.GetEquippedSkin(currentMount.type)));
        }
    }
    public void SetWeapon (Weapon weapon) {
        // Passing the current weapon again, as RestoreState can, keeps it instead of destroying
        // it.
        if(currentWeapon != weapon && currentWeapon != null)
            Destroy(currentWeapon.gameObject);

        currentWeapon = weapon;
        if(currentWeapon != null) {
            currentWeapon.transform.parent = transform;
            currentWeapon.transform.position = transform.position;
            currentWeapon.transform.rotation = transform.rotation;
        }
    }

    public bool HasWeapon () {
        if(currentMount != null) {
            // A mount's weapon counts even when the player holds none.
            if(currentMount.HasWeapon())
                return true;
        }
        return currentWeapon != null;
    }

    public void StartFire () {
        if(dying)
            return;
        an.Play("fire");
    }
    public bool Fire () {
        bool fired = false;
        // A mount's weapon takes priority; only the player's own weapon plays the fire sound.
        if(currentMount != null && currentMount.HasWeapon()) {
            fired = currentMount.TryFire();
        } else if(currentWeapon != null) {
            if(currentWeapon.TryFire()) {
                SoundManager.instance.PlaySound(fireSound, transform.position + Vector3.back * 5);
                fired = true;
            }
        }
        return fired;
    }

    public void Move (bool left = false) {
        moving = true;
        movingLeft = left;
    }
    public bool IsMovingLeft () { return movingLeft; }
    public void Jump () { jumping = true; }
    public bool isJumping () {
        if(currentMount != null)
            return currentMount.isJumping();
        return jumped;
    }

    public override void Die () {
        // The mount absorbs the death: it dies, the player gains two more seconds of
        // invincibility, dismounts and keeps every life.
        if(currentMount != null) {
            currentMount.Die();
            invinTimer += 2;
            SetMount(null);
            jumped = false;
        } else {
            // Lives never drop below zero.
            currentLives = Mathf.Max(currentLives - 1, 0);
            deathTimer = 0;

            base.Die();
        }
    }

    public void SaveState (Vector2 position) {
        // Records the current score and the weapon held at this moment.
        SaveState(position, ScoreManager.instance.currentScore, currentWeapon);
    }
    public void SaveState (Vector2 position, int score, Weapon weapon = null) {
        savedState.spawnPosition = position;
        savedState.score = score;
        savedState.weapon = weapon;
    }
    public void RestoreState () {
        // Body, collider and flags are reset before the position, score and weapon are applied,
        // and onRestore runs last so listeners see the restored state.
        transform.rotation = originalRotation;
        rb.isKinematic = originalRBType;
        rb.gravityScale = originalGravityScale;
        rb.velocity = new Vector2(0, 0);
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        bc.enabled = true;

        invincible = false;
        invinTimer = 0;
        dying = false;

        moving = false;
        movingLeft = false;
        jumping = false;
        jumped = false;

        transform.position = savedState.spawnPosition;
        ScoreManager.instance.SetScore(savedState.score);
        SetWeapon(savedState.weapon);

        onRestore();
    }

    protected override void ProcessCollision (Collider2D col) {
        // Level hazards kill even while invincible.
        if(col.CompareTag("LevelLethal"))
            Die();

        // Enemies and their projectiles kill only when the player is not invincible.
        if(col.CompareTag("Enemy") || col.CompareTag("EnemyProjectile")) {
            if(!invincible)
                Die();
        } else if(col.CompareTag("LevelEnd")) {
            GameManager.instance.EndLevel();
        }
    }
}
