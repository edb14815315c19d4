/*
 * Asset made from the editor menu that holds a list of GameObjects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ObjectManifest", menuName = "Object Manifest", order = 3)]
public class ObjectManifest : ScriptableObject{
	public List<GameObject> objects;
}
