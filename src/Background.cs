/*
 * Base backgrounds whose anchor update and reset do nothing unless overridden.
 */
using UnityEngine;

public class Background : MonoBehaviour {
    public string type;

    public virtual void UpdateBackground (Vector2 anchor) {}
    public virtual void Reset () {}
}
