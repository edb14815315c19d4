using UnityEngine;

/// <summary>
/// Keeps the game camera on the player and scrolls the background with it.
/// </summary>
public class CameraFollow : MonoBehaviour {
    [Header("Follow")]
    public Vector2 offset;

    // After the player has moved this frame
    void LateUpdate () {
        if(Player.instance != null) {
            // The camera keeps its own depth
            Vector2 target = (Vector2)Player.instance.transform.position + offset;
            transform.position = new Vector3(target.x, target.y, transform.position.z);

            BackgroundManager.instance.UpdateBackground(transform.position);
        }
    }
}
