/*
 * Tags a trail object with a type string.
 */
using UnityEngine;

public class Trail : MonoBehaviour {
	public string type;
}
