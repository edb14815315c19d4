/*
 * Serializable pairing of a GameObject with a type string.
 */
using System;
using UnityEngine;

[Serializable]
public struct ObjectInfo{
	public GameObject obj;
	public string type;

	public ObjectInfo(GameObject obj, string type){
		this.obj = obj;
		this.type = type;
	}
}
