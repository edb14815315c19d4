using UnityEngine;

/// <summary>
/// A mount that always faces right; moving left stops it instead of turning it around.
/// </summary>
public class Skateboard : Mount {
    private bool movingLeft;

    [Header("Skateboard")]
    public float backSpeedMult = .2f;

    void FixedUpdate () {
        //Velocity limits
        float limit = movingLeft ? maxSpeed * backSpeedMult : maxSpeed;
        float x = Mathf.Min(Mathf.Abs(rb.velocity.x), limit);
        // The stored x velocity is always non-negative, so the board can never travel left.
        rb.velocity = new Vector2(x, rb.velocity.y);
    }

    protected override void CreatureUpdate () {
        base.CreatureUpdate();

        transform.rotation = GetRotation(movingLeft);
        Move();
        // movingLeft is cleared every frame after Move, so the player must call GetRotation again
        // each frame to keep braking.
        movingLeft = false;
    }

    public override Quaternion GetRotation (bool left) {
        // The player's direction comes in through this call, which is why it has to run before
        // Move.
        movingLeft = left;
        return Quaternion.Euler(0, 0, GetSurfaceAngle());
    }

    public override void Move () {
        //Slow down if moving left
        if(movingLeft)
            rb.velocity = new Vector2(0, rb.velocity.y);
        else if(Mathf.Abs(rb.velocity.x) < maxSpeed)
            rb.velocity += (Vector2)transform.right * baseSpeed * Time.deltaTime;
    }
}
