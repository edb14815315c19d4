/*
 * Serializable data for spawn entries: a type string, a position and optional numeric settings
 * stored as key/value pairs and read back by key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct Info{
	public string key;
	public float value;

	public Info(string key, float value){
		this.key = key;
		this.value = value;
	}
}

[Serializable]
public struct SpawnPoint{
	[SerializeField]
	string type;
	[SerializeField]
	Vector3 point;
	[SerializeField]
	List<Info> info;

	public SpawnPoint(string type, Vector3 point, List<Info> info){
		this.type = type;
		this.point = point;
		this.info = info;
	}

	public SpawnPoint(string type, Vector3 point){
		this.type = type;
		this.point = point;
		this.info = new List<Info>();
	}

	public Vector3 GetSpawnPoint(){
		return point;
	}

	public string GetSpawnType(){
		return type;
	}

	public float GetInfo(string key){
		float value = 0;
		// Every entry is scanned without stopping early, so with duplicate keys the last match
		// wins, and an absent key returns 0.
		for(int i = 0; i < info.Count; i++){
			if(info[i].key == key){
				value = info[i].value;
			}
		}
		return value;
	}
}
