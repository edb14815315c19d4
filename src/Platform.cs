using UnityEngine;

public class Platform : MonoBehaviour
{
    public delegate void OnLandedOn(Collider2D col);
    /// <summary>
    /// Starts with an empty handler so invoking it needs no null check.
    /// </summary>
    public OnLandedOn onLandedOn = (col) => { return; };

    protected Rigidbody2D rb;
    protected Vector2 originalPosition;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    void OnEnable()
    {
        // The home position is taken on every enable, so a pooled platform moved to a new spot
        // before SetActive(true) returns there.
        originalPosition = transform.position;
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        ContactPoint2D[] contacts = new ContactPoint2D[1];
        // Only the first contact is read; its normal pointing down means the other body touched
        // from above.
        col.GetContacts(contacts);

        // normal is below platform
        if(contacts[0].normal.y < 0f)
        {
            onLandedOn(col.collider);
        }
    }

    public virtual void Reset()
    {
        transform.position = originalPosition;
    }
}
