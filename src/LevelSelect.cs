/*
 * Drives one level-select shell button. On enable it reads the saved high score and star count for
 * its world and level from PlayerPrefs, asks MetaGame whether the level is unlocked, and sets the
 * shell, stars, face and lock visuals to match. A throbbing scale coroutine runs only for unlocked
 * levels with zero stars, and it is stopped each time the object is re-enabled. Click stores the
 * chosen world and level in MetaGame, then either loads the level through the scene's LevelLoader
 * or opens the unlock-purchase dialog and the flap panel.
 */
using UnityEngine;
using System.Collections;
using Squid.Loading;

public class LevelSelect : MonoBehaviour {
	
	// The shell needs to be moved to the root for 3D button events to work
	public UIButton shellButton;
	public Renderer alphieFace;
	public Renderer star1;
	public Renderer star2;
	public Renderer star3;
	public Renderer lockedShell;
	public SpriteText levelName;
	public SpriteText highScore;
	public GameObject[] disableWhenLocked;
	public GameObject[] disableWhenUnlocked;
	public int world;
	public int level;
	public bool isSpecialLevel;
	
	private Transform myTransform;
	public bool buy=true;
	// Use this for initialization
	private void Awake() {
		myTransform = transform;
		// The label starts as plain text such as "2-5", and LocalizationID "LevelName_2-5" lets
		// the localization system replace it.
		levelName.Text = world+"-"+level;
		levelName.LocalizationID = "LevelName_"+world+"-"+level;
		
		
	}
	
	private void OnEnable() {
		// Stops any leftover throb and resets the scale, so a level that now has stars does not
		// keep pulsing at up to 1.1x.
		StopCoroutine("Throb");
		myTransform.localScale = Vector3.one;
		UpdateMe();
	}
	
	private void UpdateMe() {
		StartCoroutine(ResizeLabels());
		
		if(alphieFace!=null) {
			alphieFace.enabled=false;
		}
		star1.enabled=false;
		star2.enabled=false;
		star3.enabled=false;
		highScore.Text = string.Empty;
		
		if(PlayerPrefs.GetInt("highscore"+world+"-"+level,0)>0) {
			highScore.Text = PlayerPrefs.GetInt("highscore"+world+"-"+level,0).ToString();
			
		}
		
		bool levelUnlocked = true;
		// Special levels are checked by level number alone; normal levels turn the 1-based world
		// into a 0-based index before MetaGame computes an absolute level.
		if(isSpecialLevel) {
			levelUnlocked = MetaGame.IsSpecialLevelUnlocked(level);
		}
		else {
			levelUnlocked = MetaGame.IsLevelUnlocked(MetaGame.AbsoluteLevel(world-1,level));
		}
		
		if(!levelUnlocked) {
			if (isSpecialLevel) {
				shellButton.renderer.enabled = false;
				lockedShell.enabled = true;
				foreach (GameObject go in disableWhenLocked) {
					go.SetActive(false);	
				}
				foreach (GameObject go in disableWhenUnlocked) {
					go.SetActive(true);	
				}
			}
			else {
				shellButton.SetColor(new Color(0.25f, 0.25f, 0.25f, 1f));
			}
			
			shellButton.enabled = false;
		}
		else {
			if(isSpecialLevel) {
				shellButton.renderer.enabled = true;
				lockedShell.enabled = false;
				foreach (GameObject go in disableWhenLocked) {
					go.SetActive(true);	
				}
				foreach (GameObject go in disableWhenUnlocked) {
					go.SetActive(false);	
				}
			}
			
			shellButton.SetColor(Color.white);
			shellButton.enabled = true;
			
			int numStars = PlayerPrefs.GetInt("numStars"+world+"-"+level,0);
			// Stars stack: a count of 2 enables star1 and star2, and any count of 3 or more shows
			// all three.
			if(numStars==0) {
				
				StartCoroutine("Throb");	
			}
			else if(numStars>=1) {
				
				
				if(alphieFace!=null) {
					alphieFace.enabled = true;
				}
				star1.enabled = true;
				
				if(numStars>=2) {
					star2.enabled = true;
					if(numStars>=3) {
						star3.enabled = true;	
					}
				}
			}
		}
	}
	
	private IEnumerator ResizeLabels() {
		yield return new WaitForEndOfFrame();
		levelName.SetCharacterSize(0.4f);
		float width = levelName.GetWidth(levelName.Text);
		// Shrinks the label in proportion so its width stays at most 1.9: a width of 3.8 at size
		// 0.4 gives size 0.4*(1.9/3.8) = 0.2.
		if(width>1.9f) {
			levelName.SetCharacterSize(0.4f*(1.9f/width));
		}	
		
	}
	
	IEnumerator Throb() {
		float startTime = Time.time;
		while(true) {
			// PingPong over a length of 1 goes 0 to 1 and back, so the scale swings between 1.0
			// and 1.1 on a 2-second cycle until the coroutine is stopped.
			myTransform.localScale = (Mathf.PingPong(Time.time-startTime,1f)*0.1f+1f)*Vector3.one;
			yield return new WaitForEndOfFrame();
		}
		
	}
	
	private void Click() {
		
		if(isSpecialLevel) {
			// A special level always loads as world 1 level 10, which the check below lets through
			// without a purchase.
			world = 1;
			level = 10;
		}
		
		MetaGame.currentWorld = world-1;
		MetaGame.currentLevel = level;
		//判断关卡是否解锁
		Debug.Log(levelName+"----input-buy----"+world+"----------"+level);
		
		// Play is allowed for world 1 levels up to 8, when the threebuy pref is 1, when the video
		// flag is set, or for level 10; the video flag is cleared after it is used once.
		if((world==1&&level<=8)||PlayerPrefs.GetInt("threebuy",0)==1||Bt_Interface.instance.isvideoOK||level==10)
		{
			GameObject.Find("Game").GetComponent<LevelLoader>().Load(new LoadScene.CurrentLevel());
			Bt_Interface.instance.isvideoOK=false;
		
		}
		else
		{
		    Unlock_buyDialog.instance.showUnlockbuyDialog();
		     //adjust flap panel
            PanleFlapControl.instance.showFlap();
		}
	}
}
