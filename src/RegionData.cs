using UnityEngine;

[CreateAssetMenu(fileName = "region_", menuName = "Region")]
public class RegionData : ScriptableObject{
	//the name of this region, should be equal to the Scene name
	public string regionName;
	//the name shown where this region is needed
	public string displayedName;
	//the required score to access this region
	public int regionRequirement;
	//the background to use
	public string backgroundType;
	//how many levels are in each region
	public int regionSize = 10;
}
