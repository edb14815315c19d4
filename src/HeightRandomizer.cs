/*
 * On each enable, changes the sprite's height by a random amount within plus or minus range and
 * shifts it by half that amount. It then places the optional top sprite relative to the new
 * height.
 */
using UnityEngine;

public class HeightRandomizer : MonoBehaviour
{
    public SpriteRenderer top;

    private SpriteRenderer sr;
    private float baseY = 0f;
    private float baseHeight = 0f;
    private float offsetY = 0f;

    public float range;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();

        if(sr != null)
            baseHeight = sr.size.y;

        if(top != null)
            offsetY = top.transform.localPosition.y;
    }

    void OnEnable()
    {
        baseY = transform.position.y;

        // For example, baseHeight 3 and an offset of 0.6 give a height of 3.6 and a rise of 0.3.
        float heightOffset = Random.Range(-range, range);
        Vector2 newSize = new Vector2(sr.size.x, baseHeight + heightOffset);
        sr.size = newSize;

        transform.position = new Vector3(transform.position.x, baseY + heightOffset / 2f, transform.position.z);

        if(top != null)
            top.transform.localPosition = new Vector3(top.transform.localPosition.x, sr.size.y / 2f + top.size.y / 2f - offsetY, top.transform.localPosition.z);
    }
}
