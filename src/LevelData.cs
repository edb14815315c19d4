using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "level_", menuName = "Level")]
public class LevelData : ScriptableObject{
	[Header("Level Info")]
	//how many points levelParts are worth
	public int collectiblePoints;
	//how many points enemies are worth
	public int enemyPoints;
	//the background to load
	public string backgroundType;

	[Header("Geometry Info")]
	//lists of all levelParts
	public List<SpawnPoint> geometryInfo;

	//lists of all checkpoints
	public List<SpawnPoint> checkpointInfo;

	//the part at the end of a level
	public SpawnPoint levelEnd;

	[Header("Spawn Info")]
	//lists of all enemies
	public List<SpawnPoint> enemyInfo;

	//lists of all collectibles
	public List<SpawnPoint> collectibleInfo;

	[Header("Config")]
	//how many stars are given based on this score
	public float starThreshold1 = 0.2f, starThreshold2 = 0.6f;

	/// <summary>
	/// Enemy points count at half weight, e.g. 40 collectible and 30 enemy points give 40 + 15 =
	/// 55.
	/// </summary>
	public int GetTotalPoints(){
		return collectiblePoints + (enemyPoints / 2);
	}

	/// <summary>
	/// Thresholds are fractions of the total: with a total of 55 the defaults need 11 for one star,
	/// 33 for two and 55 for three.
	/// </summary>
	public int GetStarCount(int score){
		int total = GetTotalPoints();
		if(score >= total){
			return 3;
		}else if(score >= total * starThreshold2){
			return 2;
		}else if(score >= total * starThreshold1){
			return 1;
		}else{
			return 0;
		}
	}

	/// <summary>
	/// The score argument is not read; the thresholds depend only on the level data, e.g. a total
	/// of 55 gives {11, 33, 55}.
	/// </summary>
	public int[] GetStarThresholds(int score){
		int total = GetTotalPoints();
		int[] thresholds = new int[]{-1, -1, -1};
		thresholds[0] = Mathf.FloorToInt(total * starThreshold1);
		thresholds[1] = Mathf.FloorToInt(total * starThreshold2);
		thresholds[2] = total;
		return thresholds;
	}
}
