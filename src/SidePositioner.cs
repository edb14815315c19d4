/*
 * Shrinks this object's sprite so it leaves room for the left and right side pieces inside its
 * original width. It then shifts the sprite to keep its outer edges in place and lays the side
 * sprites at its new edges, matching its height.
 */
using UnityEngine;

public class SidePositioner : MonoBehaviour
{
    public SpriteRenderer left;
    public SpriteRenderer right;
    public Vector2 customOffset = new Vector2(-1, -1);

    private SpriteRenderer sr;
    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
    }
    private void OnEnable()
    {
        if (sr == null)
        {
            Destroy(gameObject);
            return;
        }
        // A negative custom component means to use the matching side sprite's width instead, or 0
        // when that side is missing.
        Vector2 off = new Vector2(customOffset.x >= 0 ? customOffset.x : (left != null ? left.size.x : 0), customOffset.y >= 0 ? customOffset.y : (right != null ? right.size.x : 0));
        if (sr.size.x > 0)
            transform.position += new Vector3((off.x - off.y) / 2, 0);

        Vector2 s = sr.size;
        s.x = Mathf.Max(s.x - off.x - off.y, 0);
        sr.size = s;
        // For example, with width 10, left 2 and right 3, the object shifts by -0.5, the width
        // becomes 5 and the sides sit at ±3.5 locally.
        float doff = sr.size.x / 2 + 1;
        if (left != null)
        {
            left.transform.localPosition = new Vector3(-doff, left.transform.localPosition.y, left.transform.localPosition.z);
            left.size = new Vector2(left.size.x, sr.size.y);
        }

        if (right != null)
        {
            right.transform.localPosition = new Vector3(doff, right.transform.localPosition.y, right.transform.localPosition.z);
            right.size = new Vector2(right.size.x, sr.size.y);
        }
    }
}
