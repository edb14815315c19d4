/*
 * Asset made from the editor menu holding skin data.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SkinManifest", menuName = "Skin Manifest", order = 3)]
public class SkinManifest : ScriptableObject{
	public List<SkinData> skins;
}
