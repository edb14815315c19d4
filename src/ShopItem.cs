using System;
using UnityEngine;

//item shown in the shop, and later changeable in the customize menu
//uses serializeable data
[Serializable]
public struct ShopItem{
	//the name of this item, must be equal to the one in the prefabs and animations...
	[SerializeField]
	string name;
	//ouch, there is no inheritance on structs!
	[SerializeField]
	string category;
	//the name shown when this item is viewed in the shop
	[SerializeField]
	string displayedName;
	//the icon shown in the shop's "icon" field
	public Sprite icon;
	//the animator controller shown in the shop's preview
	public RuntimeAnimatorController preview;
	//the amount of coins this item can be purchased with
	[SerializeField]
	float price;
	//whether or not this item can be equpped, or is part of a bundle of equippable items
	[SerializeField]
	bool equippable;
	//whether or not this item is purchased with cash
	[SerializeField]
	bool cash;

	public string GetName(){
		return name;
	}

	public string GetCategory(){
		return category;
	}

	public string GetDisplayedName(){
		return displayedName;
	}

	/// <summary>
	/// Coin prices are floored, e.g. 99.9 becomes 99; cash prices keep their fraction.
	/// </summary>
	public float GetPrice(){
		//if we're using cash, return it
		if(cash){
			return price;
		}
		//floor the price to show a clean version
		return Mathf.FloorToInt(price);
	}

	public bool isEquippable(){
		return equippable;
	}

	public bool isCash(){
		return cash;
	}
}
