/*
 * While enabled, listens to the base platform's landing callback, remembers what landed and plays
 * the pop animation; Launch then boosts that collider's Rigidbody2D upward. Unsubscribing in
 * OnDisable keeps re-enables from stacking handlers.
 */
using UnityEngine;

public class SpringPlatform : Platform
{
    private SpriteRenderer sr;
    private Animator an;

    private float baseY;

    private Collider2D launchee;

    [Header("Launching")]
    public float launchForce = 40f;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        an = GetComponent<Animator>();
    }

    void OnEnable()
    {
        baseY = transform.position.y;

        onLandedOn += StartLaunch;
    }

    void OnDisable()
    {
        onLandedOn -= StartLaunch;
    }

    void StartLaunch(Collider2D col)
    {
        launchee = col;
        an.Play("pop");
    }

    void Launch()
    {
        if(launchee != null)
        {
            Rigidbody2D launcheeRB = launchee.GetComponent<Rigidbody2D>();

            if(launcheeRB != null)
            {
                // Downward velocity is zeroed before the boost: falling at -12 with force 40 gives
                // 40, while rising at 5 gives 45.
                launcheeRB.velocity = new Vector2(launcheeRB.velocity.x, Mathf.Max(launcheeRB.velocity.y, 0f) + launchForce);
            }
        }
    }

    void Reposition()
    {
        transform.position = new Vector3(transform.position.x, baseY + sr.size.y / 2f, transform.position.z);
    }
}
