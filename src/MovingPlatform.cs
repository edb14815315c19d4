using UnityEngine;

public class MovingPlatform : Platform
{
    [Header("Movement")]
    public Vector2 speed;
    public float range;
    public float activeDelay;

    private float timer = 0f;
    private bool movingBack = false;

    public bool looping = true;

    void Update()
    {
        // update timer, exceeded delay?
        timer = Mathf.Min(timer + Time.deltaTime, activeDelay);
        // Movement waits until activeDelay seconds have passed since enable; the timer is clamped
        // so it stops growing.
        if(timer < activeDelay)
            return;

        // if we exceed the range of the platform, reverse direction (exceeded x,y)
        if(Vector2.Distance(transform.position, originalPosition) > range)
        {
            if(looping)
            {
                // Once out of range, reverse only when already past the home point in the
                // direction of speed, so the next frame heads back.
                movingBack = (speed.x * (transform.position.x - originalPosition.x) > 0f) || (speed.y * (transform.position.y - originalPosition.y) > 0f);
            }
            else
            {
                // Non-looping platforms snap home and restart the same trip.
                Reset();
            }
        }

        // MovePosition keeps the move physical so riders are carried along.
        rb.MovePosition((Vector2)transform.position + (movingBack ? -speed : speed) * Time.deltaTime);
    }

    public override void Reset()
    {
        base.Reset();

        movingBack = false;
    }
}
