/*
 * On each enable, swaps in a random sprite from variations, resizes the renderer to fit it, and
 * raises it by half the height change.
 */
using UnityEngine;

public class SpriteRandomizer : MonoBehaviour
{
    public Sprite[] variations;

    private SpriteRenderer sr;
    private float baseY = 0f;
    private float baseHeight = 0f;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();

        if(sr != null)
            baseHeight = sr.size.y;
    }

    void OnEnable()
    {
        baseY = transform.position.y;
        
        int rand = Random.Range(0, variations.Length);
        sr.sprite = variations[rand];
        // The size is the pixel rect divided by 100, so a 200 by 300 pixel sprite becomes 2 by 3
        // units.
        sr.size = new Vector2(sr.sprite.rect.width / 100f, sr.sprite.rect.height / 100f);

        transform.position = new Vector3(transform.position.x, baseY + (sr.size.y - baseHeight) / 2f, transform.position.z);
    }
}
