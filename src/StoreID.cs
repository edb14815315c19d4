/// <summary>
/// An item's product ids on each store.
/// </summary>
[System.Serializable]
public struct StoreID {
	//the item's name in the shop
	public string id;
	public string android;
	public string ios;
}
