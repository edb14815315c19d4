/*
 * Asset mapping an item id to its Android and iOS store ids.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "StoreIDManifest", menuName = "Store ID Manifest", order = 3)]
public class StoreIDManifest : ScriptableObject{
	public List<StoreID> storeIds;

	public string[] GetIDs(string id){
		string[] ids = new string[]{string.Empty, string.Empty};
		// The result is {android, ios}, a later duplicate id overrides earlier ones, and no match
		// leaves both empty.
		for(int i = 0; i < storeIds.Count; i++){
			if(storeIds[i].id == id){
				ids[0] = storeIds[i].android;
				ids[1] = storeIds[i].ios;
			}
		}
		return ids;
	}
}
