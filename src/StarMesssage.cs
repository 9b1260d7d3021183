/*
 * Sums the stars saved for worlds 1–3, levels 1–10 (keys such as "numStars2-7", missing keys count
 * as 0), and shows how many of alllevelstarcount remain: 75 total with 60 earned shows 15.
 */
using Cynelio;
using UnityEngine;

public class StarMesssage: MonoBehaviour {
	public int starnums;
	public int alllevelstarcount=75;
	// Use this for initialization
	
	void Start () {
		getStarNums();
		GetComponent<SpriteText>().Text="还差"+(alllevelstarcount-starnums)+"颗星完美通关";
	
	}
	
	// Update is called once per frame
	void Update () {
	
	
	}
	
	private void getStarNums()
	{
		for(int i=1;i<=3;i++)
		{
			for(int j=1;j<=10;j++)
			{
				int numStars=PlayerPrefs.GetInt("numStars"+i+"-"+j, 0);
				starnums+=numStars;
				
			}
		}
		Debug.Log(starnums+"have star numbers");
	}
}
