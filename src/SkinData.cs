using UnityEngine;

/// <summary>
/// A skin's look: its animations, collider offset and trail.
/// </summary>
[System.Serializable]
public struct SkinData {
	//the skin's name, as saved in the player data
	public string name;
	//the animations worn with this skin
	public RuntimeAnimatorController anim;
	//the collider offset matching the art
	public Vector2 collisionOffset;
	//the trail spawned with this skin, empty for none
	public string trailType;
	public Vector2 trailOffset;
}
