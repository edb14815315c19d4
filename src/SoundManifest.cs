using System.Collections.Generic;
using UnityEngine;

//this class allows all sounds to be grouped together... this could not be managed otherwise 

[CreateAssetMenu(fileName = "SoundManifest", menuName = "Sound Manifest", order = 3)]
public class SoundManifest : ScriptableObject{
	/// <summary>
	/// Groups audio clips in one asset so they can be assigned in the editor.
	/// </summary>
	public List<AudioClip> sounds;
}
