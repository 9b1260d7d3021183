using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Squid;
using FenvaVel;
using FenvaVel.Unity;
using P31;

public class ResultsScreen : MonoBehaviour {
    private enum Parts { LEVELTEXT, LEVEL }
    private AudioSettings audioSettings;
    private Dictionary<Parts, GameObject> m_objects;
    
    private float m_startTime;
    private float m_barScaleX;
    private float m_barX;

    private bool m_foundTreasure = false;
    private bool m_unharmed = false;

    private float m_levelTime;
    private float m_foodfrac = 0.0f;
    private float m_star1frac = 0.0f;
    private float m_star2frac = 0.0f;
    private float m_star3frac = 0.0f;
    private float m_combo;
    private float m_combotarget = 0.0f;

    public GameObject Obj_LEVELTEXT;
    public GameObject Obj_LEVEL;

    public AudioClip LevelSfx;
	public AudioClip TimeSfx;
	public AudioClip UnharmedSfx;
	public AudioClip TreasureSfx;
	public AudioClip FoodPercSfx;
	public AudioClip FoodStarsSfx;
	public AudioClip ComboSfx;
	public AudioClip ComboAchievedSfx;
    public float FoodStarsPitchInc = 0.25f;

    public SpriteText scoreText;
    public SpriteText bestScoreLabel;
    public SpriteText bestScoreText;
    public SpriteText highscoreText;
    public SpriteText scoreStarTwoText;
    public SpriteText scoreStarThreeText;

    public GameObject starTwo;
    public GameObject starThree;

    public ParticleSystem starOneParticles;
    public ParticleSystem starTwoParticles;
    public ParticleSystem starThreeParticles;
	
	private float START_TIME_COUNTUP = 1.5f;
	private float END_TIME_COUNTUP = 2f;
	
	private float START_FOOD_COUNTUP = 4.5f;
	private float END_FOOD_COUNTUP = 5.5f;
	
	private float START_COMBO_COUNTUP = 6.5f;
	private float END_COMBO_COUNTUP = 7.0f;
	
    void Awake() {
        m_startTime = -1.0f;

        audioSettings = GameObjUtil.GetComponent<AudioSettings>("AudioSettings");
        gameObject.AddComponent<AudioSource>();
        
        
        scoreText.Text = string.Empty;
        bestScoreText.Text = string.Empty;
        highscoreText.gameObject.SetActive(false);
    }
	
	void Start()
	{
		Bt_ingameInterface.instance.hideSharebutton();
	}
	
	IEnumerator CheckForTapToSkip()
	{
		while (true)
		{
	        if (Input.touchCount > 0 || Input.GetMouseButton(0))
			{
	            Time.timeScale = 10.0f;
				break;
			}
			
	        yield return new WaitForEndOfFrame();
		}
	}


    IEnumerator ShowStats() {
        highscoreText.gameObject.SetActive(false);

        if (KeyUnlockLevel.instance != null && KeyUnlockLevel.instance.IsUnlocked())
        {
            MetaGame.UnlockSpecialLevel(KeyUnlockLevel.instance.keyLevelToUnlock);
        }

        string level = string.Format("{0}-{1}", MetaGame.currentWorld+1, MetaGame.currentLevel);

        int bestScoreVal = PlayerPrefs.GetInt("highscore" + level);

        bool showLevelName = false;

        showLevelName = true;

        SaveNewPlayerPrefs();

        if (showLevelName)
        {
            m_objects[Parts.LEVELTEXT].GetComponent<SpriteText>().LocalizationID = "LevelName_" + level;
            m_objects[Parts.LEVELTEXT].GetComponent<SpriteText>().SetAnchor(SpriteText.Anchor_Pos.Middle_Center);
            m_objects[Parts.LEVELTEXT].GetComponent<SpriteText>().SetCharacterSize(0.8f);
        }

        m_objects[Parts.LEVELTEXT].active = true;

        // Star screen stuff
        scoreStarTwoText.Text = WorldInfo.instance.ScoreForStarTwo.ToString();
        scoreStarThreeText.Text = WorldInfo.instance.ScoreForStarThree.ToString();

        starTwo.active = false;
        starThree.active = false;

        starOneParticles.Play();
        audio.PlayOneShot(FoodStarsSfx, audioSettings.SfxVolume);
        highscoreText.gameObject.SetActive(false);
        yield return new WaitForSeconds(.5f);


        if (!showLevelName)
        {
            if (!m_objects[Parts.LEVEL].active)
            {
                if (LevelSfx != null && audio != null && audioSettings != null)
                {
                    audio.PlayOneShot(LevelSfx, audioSettings.SfxVolume);
                }
            }

            m_objects[Parts.LEVEL].GetComponent<SpriteText>().Text = // if there's a place for level name to display, this should go there.
                string.Format("{0}-{1}", MetaGame.currentWorld + 1, MetaGame.currentLevel);

            m_objects[Parts.LEVEL].active = true;
        }

        bestScoreText.Text = bestScoreVal.ToString();
        bestScoreText.gameObject.active = true;

        int scoreCounter = 0;

        scoreText.Text = scoreCounter.ToString();
        scoreText.gameObject.active = true;

        yield return new WaitForSeconds(.5f);

        int score = WorldInfo.instance.currScore;
        int scoreStarTwo = WorldInfo.instance.ScoreForStarTwo;
        int scoreStarThree = WorldInfo.instance.ScoreForStarThree;

        float startTime = Time.time;

        while (Time.time < startTime + 2.0f)
        {
                scoreCounter = (int)Mathf.Lerp(0, score, (Time.time - startTime) / 2.0f);

                scoreText.Text = scoreCounter.ToString();
                
                if (scoreCounter > bestScoreVal)
                {
                    bestScoreText.Text = scoreCounter.ToString();
                }

                // Check stars
            
                if (scoreCounter > scoreStarTwo && !starTwo.active)
                {
                    audio.pitch += 0.25f;
                    audio.PlayOneShot(FoodStarsSfx, audioSettings.SfxVolume);

                    starTwo.active = true;

                    starTwoParticles.Play();
                }

                if (scoreCounter > scoreStarThree && !starThree.active)
                {
                    audio.pitch += 0.25f;
                    audio.PlayOneShot(FoodStarsSfx, audioSettings.SfxVolume);                    

                    starThree.active = true;

                    starThreeParticles.Play();
                }


                yield return new WaitForEndOfFrame();

        }

        scoreCounter = score;
        scoreText.Text = scoreCounter.ToString();

        if (scoreCounter > scoreStarTwo && !starTwo.active)
        {
            audio.pitch += 0.25f;
            audio.PlayOneShot(FoodStarsSfx, audioSettings.SfxVolume);

            starTwo.active = true;

            starTwoParticles.Play();
        }

        if (scoreCounter > scoreStarThree && !starThree.active)
        {
            audio.pitch += 0.25f;
            audio.PlayOneShot(FoodStarsSfx, audioSettings.SfxVolume);

            starThree.active = true;

            starThreeParticles.Play();
        }

        if (scoreCounter > bestScoreVal)
        {
            bestScoreText.Text = scoreCounter.ToString();

            highscoreText.gameObject.SetActive(true);

            if (LocalizationManager.Instance.CurrentLanguage == LocalizationManager.AlphieSystemLanguage.English)
            {
                bestScoreLabel.transform.localPosition = new Vector3(3.0f, bestScoreLabel.transform.localPosition.y, bestScoreLabel.transform.localPosition.z);
                highscoreText.transform.localPosition = new Vector3(2.37f, -5.27f, 15.76f);
            }
        }
        else
        {
            highscoreText.gameObject.SetActive(false);
        }
    }

    // if the player has a new high score or new number of stars, save it to the prefs.
    void SaveNewPlayerPrefs()
    {
        int score = WorldInfo.instance.currScore;
        string levelName = string.Format("{0}-{1}", MetaGame.currentWorld + 1, MetaGame.currentLevel);

        if (score > PlayerPrefs.GetInt("highscore" + levelName))
        {
            PlayerPrefs.SetInt("highscore" + levelName, score);
        }

        int numStars = 1;
        if (score > WorldInfo.instance.ScoreForStarTwo)
        {
            numStars = 2;
        }
        if (score > WorldInfo.instance.ScoreForStarThree)
        {
            numStars = 3;
        }

        if (numStars > PlayerPrefs.GetInt("numStars" + levelName))
        {
            PlayerPrefs.SetInt("numStars" + levelName, numStars);
        }
    }

    void SaveFlurryEvent()
    {
        int score = WorldInfo.instance.currScore;
        string levelName = string.Format("{0}-{1}", MetaGame.currentWorld + 1, MetaGame.currentLevel);
        // flurry event for
        // -how many stars per level
        int numStars = 1;
        if (score > WorldInfo.instance.ScoreForStarTwo)
        {
            numStars = 2;
        }
        if (score > WorldInfo.instance.ScoreForStarThree)
        {
            numStars = 3;
        }

        string eventName = "LevelFinished_" + levelName;
        var dict = new Dictionary<string, string>
        {
            {"Stars", numStars.ToString()},
            {"CompletedWithinMinutes", GetFlurryTimeValue()}
        };
		
#if UNITY_ANDROID || UNITY_IPHONE
        StatsTracking.logEvent(eventName, dict);
#endif
    }

    void SendGoogleConversionTracking()
    {
    }

    string GetFlurryTimeValue()
    {
        int minuteCategory = (int)System.Math.Ceiling(m_levelTime / 60.0f);

        if (minuteCategory <= 2)
        {
            return "2";
        }
        else if (minuteCategory <= 5)
        {
            return "5";
        }
        else if (minuteCategory <= 10)
        {
            return "10";
        }
        else if (minuteCategory <= 20)
        {
            return "20";
        }
        else if (minuteCategory <= 30)
        {
            return "30";
        }
        else
        {
            return "30+";
        }
    }    

    public void StartPresentation() 
	{
        ScorePopupManager.instance.FinishAllPopups();

        m_objects = new Dictionary<Parts, GameObject>();
        m_objects.Add(Parts.LEVELTEXT, Obj_LEVELTEXT);
        m_objects.Add(Parts.LEVEL, Obj_LEVEL);

        foreach (Parts p in System.Enum.GetValues(typeof(Parts))) {
            if(m_objects[p] != null){
                m_objects[p].SetActive(false);
            }else{
                FenvaVel.Debug.Warning("Part "+p+" is null!");
            }
        }
        
        StartCoroutine(ShowStats());

        // Create a gameobject humbie to copy the stats screen look alike.
        SquidStats squidStats = GameObjUtil.GetComponent<SquidStats>(FunGame.player);
        bool isWin = true;
        StartCoroutine(CreateStatsHumbie(squidStats, isWin));

        // Put squid in results animation
        SquidMove move = FunGame.player.GetComponent<SquidMove>();
        
        move.ResultsMode();
        
        // Play music!
        MusicMan music = GameObjUtil.GetComponent<MusicMan>("Music");
        if (music)
        {
            // Make sure to play win or fail stats music code
            music.PlayMusic(isWin ? "StatsSuccess" : "StatsFailure", true, 15);
        }

        // Move camera to results camera
        GameObject statCam = GameObject.Find("stat_screen_locator");
        if (statCam)
        {
            statCam.GetComponent<StatCameraMove>().MoveCamera();
        }
        

        // Set the variables for the animations
        //      Time
        GameStats gameStats = GameObjUtil.GetComponent<GameStats>("Gameplay");
        if (gameStats)
        {
            m_levelTime = gameStats.GetLevelTime();
        }
        

        //      Food
        //      Combo
        WorldInfo worldInfo = GameObjUtil.GetComponent<WorldInfo>("WorldInfo");
        if (worldInfo)
        {
            m_star1frac = worldInfo.FishFractionForStar1;
            m_star2frac = worldInfo.FishFractionForStar2;
            m_star3frac = worldInfo.FishFractionForStar3;

            m_combotarget = worldInfo.TargetFishCombo;

            if (FunGame.player)
            {
                m_foodfrac = FunGame.player.GetComponent<SquidEat>().FoodLevel / FunGame.worldInfo.TotalFood;
                m_combo = FunGame.player.GetComponent<SquidEat>().BestCombo;

                m_foundTreasure = FunGame.player.GetComponent<SquidStats>().TreasureFound;
                m_unharmed = FunGame.player.GetComponent<SquidStats>().Unharmed;
            }
        }

        // Flush flurry and send flurry and other stas tracking events
        SaveFlurryEvent();

        SendGoogleConversionTracking();
    }

    private IEnumerator CreateStatsHumbie(SquidStats squid, bool success)
    {
        yield return new WaitForEndOfFrame();

        yield return null; // wait a couple frames for dependent mods in squidstats initializestats to finish
        yield return null;

        if (squid != null && squid.StatsScreen != null)
        {
            string humbieSpotName = "HumbieSpot";

            // find index to cut off the digit at the end to support duplicate humbie stats screens
            int lastChar = squid.StatsScreen.name.Length;
            while (char.IsDigit(squid.StatsScreen.name, lastChar - 1))
            {
                lastChar--;
            }

            // if there were digits, append them to humbie spot lookup
            if (lastChar < squid.StatsScreen.name.Length)
            {
                int humbieToUse = int.Parse(squid.StatsScreen.name.Substring(lastChar));
                humbieSpotName += humbieToUse;


            }
            
            GameObject humbieSpotGameObj = GameObject.Find(humbieSpotName);
            Transform humbieSpotTransform = humbieSpotGameObj != null ? humbieSpotGameObj.transform : squid.transform; 


            GameObject statsHumbie =
                (GameObject) (Instantiate(squid.StatsScreen, humbieSpotTransform.position, humbieSpotTransform.rotation));
            statsHumbie.transform.localScale = humbieSpotTransform.localScale;

            // give a few frames for any other mods to covert squid to win/fail or custom.
            int countDown = 1;
            while (--countDown >= 0)
            {
                yield return null;
            }


            string animationName = success ? "statsHappy" : "statsSad";

            AnimHelper animHelper = GameObjUtil.GetComponent<AnimHelper>(statsHumbie);
            if (animHelper != null)
            {
                animHelper.SetAnim(animationName, AnimUtil.WrapMode.Loop);
            }
        }
    }
}
