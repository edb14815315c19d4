/*
 * Asset made from the editor menu holding the shop items.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ShopManifest", menuName = "Shop Manifest", order = 3)]
public class ShopManifest : ScriptableObject{
	public List<ShopItem> items;
}
