using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//allows data to be come serializable
[Serializable]
public struct SkinInfo{
	//this skins's name, present in prefabs and animations
	[SerializeField]
	string name;
	//what category this skin belongs to
	[SerializeField]
	string category;

	public SkinInfo(string name, string category){
		this.name = name;
		this.category = category;
	}
	//get skin name
	public string GetName(){
		return name;
	}
	//get skin category
	public string GetCategory(){
		return category;
	}
}

[Serializable]
public class PlayerData
{
	//the amount of coins that this player has
	[SerializeField]
	int coins;
	//list of highest scores achieved per level
	[SerializeField]
	List<int> scores;
	//list of unlocked skins, along with their categories
	[SerializeField]
	List<SkinInfo> skins;
	//list of equipped skins, along with their categories
	[SerializeField]
	List<SkinInfo> equipped;
	//configurable settings
	static int rewardCooldown = 3 * 60 * 60;
	//the last time a reward was claimed
	int lastRewardTime;

	//constructor
	public PlayerData(){
		//by default a player starts with 0 coins, this is where migrated coins may also be added
		coins = 0;
		//method to initialize skin lists
		InitSkins();
		//create a new score list
		scores = new List<int>();
		//set the lastRewardTime to 0
		lastRewardTime = 0;
	}

	/// <summary>
	/// Zero or negative amounts are ignored, so this can never lower the balance.
	/// </summary>
	public void AddCoins(int amount){
		//catch bad numbers
		if(amount <= 0){
			return;
		}
		coins += amount;
	}

	/// <summary>
	/// The balance is clamped at zero, e.g. 5 coins minus 8 leaves 0.
	/// </summary>
	public void RemoveCoins(int amount){
		//catch bad numbers
		if(amount <= 0){
			return;
		}
		coins = Mathf.Max(coins - amount, 0);
	}

	public int GetCoins(){
		return coins;
	}

	void InitSkins(){
		//initialize lists
		skins = new List<SkinInfo>();
		equipped = new List<SkinInfo>();
		//add default skins
		AddDefaultSkins();
	}

	/// <summary>
	/// Skins are unique by name; a second add with the same name is ignored even if its category
	/// differs.
	/// </summary>
	public void AddSkin(string name, string category){
		//check for repeating values
		for(int i = 0; i < skins.Count; i++){
			if(skins[i].GetName() == name){
				return;
			}
		}
		//create a new skin based on provided parameters
		SkinInfo skin = new SkinInfo(name, category);
		//add it to the list
		skins.Add(skin);
	}

	/// <summary>
	/// Each skin must be added before it is equipped, because EquipSkin looks up the category from
	/// the unlocked list.
	/// </summary>
	void AddDefaultSkins(){
		//first add both default player and skateboard skins
		AddSkin("player1", "player");
		EquipSkin("player1");
		AddSkin("skateboard1", "skateboard");
		EquipSkin("skateboard1");
	}

	public bool HasSkin(string name){
		//iterate through the list
		for(int i = 0; i < skins.Count; i++){
			//if a value is found, return true
			if(skins[i].GetName() == name){
				return true;
			}
		}
		//if no values matched, return false
		return false;
	}

	/// <summary>
	/// An empty string means the skin is not unlocked.
	/// </summary>
	string GetCategory(string name){
		//go through the skin list
		for(int i = 0; i < skins.Count; i++){
			//return category name if name is found
			if(skins[i].GetName() == name){
				return skins[i].GetCategory();
			}
		}
		//return an empty string on default
		return string.Empty;
	}

	/// <summary>
	/// Only unlocked skins can be equipped; at most one skin per category stays equipped because
	/// the old one is removed first.
	/// </summary>
	public bool EquipSkin(string name){
		//get skin category and try to equip it
		string category = GetCategory(name);
		//make sure category is valid
		if(category != string.Empty){
			//first remove all skins with the same category
			equipped.RemoveAll(skin => skin.GetCategory() == category);
			//create a skin info
			SkinInfo info = new SkinInfo(name, category);
			//add the skin based on provided data
			equipped.Add(info);
			return true;
		//small detail, accessing skins by name means no two categories can share the same name, this should be fine if we avoid a lazy naming scheme like "wings1", use formal names instead :)
		}
		return false;
	}

	public bool isWearingSkin(string name){
		//get skin category
		string category = GetCategory(name);
		//make sure category is valid
		if(category != string.Empty){
			return GetEquippedSkin(category) == name;
		}
		return false;
	}

	public string GetEquippedSkin(string category){
		//go through the equipped list
		for(int i = 0; i < equipped.Count; i++){
			//return name of skin if category is found
			if(equipped[i].GetCategory() == category){
				return equipped[i].GetName();
			}
		}
		//return an nonexistent skin name on default
		return string.Empty;
	}

	/// <summary>
	/// Unplayed slots are padded with -1. For example, scoring level 3 on an empty list gives [-1,
	/// -1, -1, score]. A lower score never replaces a higher one.
	/// </summary>
	public void RegisterScore(int level, int score){
		//first make sure that level is not a negative number... exceptions are great
		if(level < 0){
			return;
		}
		//if the level is outside the current size of the score list
		if(level >= scores.Count){
			//increase the size of this list to accomodate this level data
			//then default it to something negative to separate previously beaten levels from
			//unexplored levels
			scores.AddRange(Enumerable.Repeat(-1, (level - scores.Count) + 1));
		}
		//set the level's score to the representative slot in the list, if the new score is better or equal
		scores[level] = Mathf.Max(score, scores[level]);
	}

	/// <summary>
	/// Returns -1 both for out-of-range levels and for padded slots that have no score yet.
	/// </summary>
	public int GetScore(int level){
		//be sure that a negative index is not given to this method
		if(level < 0){
			return -1;
		}
		if(level >= scores.Count){
			return -1;
		}
		return scores[level];
	}

	/// <summary>
	/// Padding (-1) and zero scores add nothing to the total.
	/// </summary>
	public int GetTotalScore(){
		//use an accumulator value
		int score = 0;
		//look through the score list
		for(int i = 0; i < scores.Count; i++){
			//since negative scores are only used for padding, only consider positive numbers
			if(scores[i] > 0){
				score += scores[i];
			}
		}
		//return the accumulator
		return score;
	}

	/// <summary>
	/// Returns the first padded slot, or else the slot after the last score. For example, [50, -1,
	/// 20] gives 1 and [50, 20] gives 2.
	/// </summary>
	public int GetCurrentLevel(){
		//refer to the first level without a score
		if(scores.Count > 0){
			for(int i = 0; i < scores.Count; i++){
				if(scores[i] < 0){
					return i;
				}
			}
			return scores.Count;
		}
		return 0;
	}

	/// <summary>
	/// Before any claim, lastRewardTime is 0, so the reward is available straight away.
	/// </summary>
	public bool GetRewardStatus(){
		//get the current time
		int currentTime = Utilities.GetCurrentUnixTime();
		//if the current time is enough to make the cooldown expire
		if(currentTime >= lastRewardTime + rewardCooldown){
			//cooldown expired!
			return true;
		}
		//still not expired...
		return false;
	}

	/// <summary>
	/// Negative once the cooldown has passed.
	/// </summary>
	public int GetRemainingRewardTime(){
		return (lastRewardTime + rewardCooldown) - Utilities.GetCurrentUnixTime();
	}

	public void UpdateRewardTime(){
		//the last time a reward was claimed gets updated
		lastRewardTime = Utilities.GetCurrentUnixTime();
	}
}
