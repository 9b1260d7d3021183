/*
 * Holds per-level settings such as star and size thresholds, score values and map fractions, along
 * with the running score. Awake sets the static instance. Start publishes it to FunGame.worldInfo,
 * fills TotalFood from FunGame when it is 0 and writes skill unlock flags to PlayerPrefs. AddScore
 * adds to the score and pushes it to ScoreUI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldInfo : MonoBehaviour
{
	public string LevelNameID;
    public int TargetFishCombo = 100;
	
	public int ScoreForStarTwo = 40000;
	public int ScoreForStarThree = 100000;
	
	public int WorldNumber;
	public int LevelNumber;
	
	public float FishFractionForSize2;
	public float FishFractionForSize3;
	
	public float FishFractionForStar1;
	public float FishFractionForStar2;
	public float FishFractionForStar3;
	
	public float MapSquidSpawnFracX = 0f;
	public float MapSquidSpawnFracY = 0f;
	
	public float MapMapFracX =0f;
	public float MapMapFracY = 0f;
	
	public float TotalFood = 0f;
	
	public static WorldInfo instance;
	public static float FOOD_REGEN_TIME = 60f;
	
	public static int BASE_FOOD_SCORE = 100;
	public static int TREASURE_FISH_SCORE = 10000;
	public static int TREASURE_CHEST_SCORE = 10000;
	public static int DEFEAT_PREDATOR_SCORE = 5000;
	
	//above here is new stuff
	
	public bool forceUnlockDash = true;
	public bool forceUnlockInk = true;
	public bool forceUnlockHypno = true;
	
	private int _currScore = 0;
	public int currScore
	{
		get { return _currScore; }
	}
	
	public bool isSpecialLevel=false;
	void Awake()
	{
		instance = this;	
	}

	void Start()
	{
		FunGame.worldInfo = this;
		// A value set on the component is kept; 0 means use the count FunGame has gathered by the
		// time this Start runs.
		if( TotalFood == 0 )
		{
			TotalFood = FunGame.TotalFoodSpawned;
			Debug.Log( "TOTAL FOOD SHOULD BE " + TotalFood );
		}
		UnlockSkills();
	}
	
	public void AddScore( int amount )
	{
		_currScore += amount;
		// Needs ScoreUI.instance to be set before any score is added.
		ScoreUI.instance.UpdateScore( _currScore );
	}
	
	public void GalleryRetry( string id )
	{
		StartCoroutine( WaitAndRetryGallery( id ) );	
	}
	
	private IEnumerator WaitAndRetryGallery( string id )
	{
		// Waits a quarter second before opening the gallery entry.
		yield return new WaitForSeconds( 0.25f );
		GameGUI.Gallery( id );	
	}
	
	private void UnlockSkills()
	{
		// Each enabled flag writes 1; a disabled flag leaves any earlier stored unlock in place.
		if( forceUnlockDash )
			PlayerPrefs.SetInt( DashiSquid.CAN_DASH_KEY, 1 );
		if( forceUnlockInk )
			PlayerPrefs.SetInt( Inker.CAN_INK_KEY, 1 );
		if( forceUnlockHypno )
			PlayerPrefs.SetInt( DashiSquid.CAN_HYPNO_KEY, 1 );
	}

}
