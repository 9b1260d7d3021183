/*
 * A singleton fullscreen fade overlay. Awake registers the instance, makes the material
 * transparent and deactivates the object. ShowLoadScreen activates it and fades the material's
 * alpha from 0 to 1 over FADE_TIME, and HideLoadScreen fades it back to 0 and deactivates it; each
 * first stops the other's coroutine. All timing uses real time, so the fades still run while the
 * timescale is near zero.
 */
using UnityEngine;
using System.Collections;

public class LoadScreen : MonoBehaviour {
	
	public static LoadScreen instance = null;
	public Material loadScreenMat;
	public SpriteText loadScreenText;
	public static int LoadScreenCount;//记录load了多少次
	/// <summary>
	/// Callers such as LoadNextArea wait this long, plus a margin, for a fade to finish.
	/// </summary>
	public const float FADE_TIME = 0.25f;
	
	private void Awake() {
		instance = this;
		loadScreenMat.color = new Color(0f,0f,0f,0f);
		loadScreenText.Text = string.Empty;
		gameObject.SetActive(false);
	}
	
	public void ShowLoadScreen(string message, bool includeText) {
		//Log LoadScreenCount
		if(LocalizationManager.Instance!=null){
			// When localization is available, the caller's message is replaced by the localized
			// loading string and the counter goes up; otherwise the message is used as given.
			LoadScreenCount++;
			message = LocalizationManager.Instance.GetString("COMMON_Loading_Loading");
		}
	    print(message);
		Debug.Log(LoadScreenCount + "loadScreenCount-----------------");
		gameObject.SetActive(true);
		// Stops a running hide fade, as HideLoadScreen stops a show.
		StopAllCoroutines();
		StartCoroutine(ShowRoutine(message,includeText));
	}
	
	private IEnumerator ShowRoutine(string message, bool includeText) {
		
		if(includeText) {
			loadScreenText.enabled = true;
			loadScreenText.Text = message;
		}
		else {
			loadScreenText.enabled = false;
			loadScreenText.Text = string.Empty;
		}
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup<startTime+FADE_TIME) {
			// Alpha rises linearly, so after 0.125 s it is 0.5.
			Color temp = new Color(0f, 0f, 0f, (Time.realtimeSinceStartup - startTime)/FADE_TIME);
			loadScreenMat.color = temp;
			
			yield return new WaitForEndOfFrame();
		}
		
		// Set to solid black because the loop can end just short of an alpha of 1.
		loadScreenMat.color = Color.black;
		
		//Give the load screen a little time to show
		
		
		startTime = Time.realtimeSinceStartup;
		// This one-second hold ends early whenever HideLoadScreen stops the routine.
		while(Time.realtimeSinceStartup<startTime+1f) {
			
			yield return new WaitForEndOfFrame();
		}
		
	}
	
	public void HideLoadScreen() {
		StopAllCoroutines();
		StartCoroutine(HideRoutine());
	}
	
	private IEnumerator HideRoutine() {
		loadScreenText.Text = string.Empty;
		
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup<startTime+FADE_TIME) {
			Color temp = new Color(0f, 0f, 0f, 1f-(Time.realtimeSinceStartup - startTime)/FADE_TIME);
			loadScreenMat.color = temp;
			
			yield return new WaitForEndOfFrame();
		}
		
		loadScreenMat.color = new Color(0f, 0f, 0f, 0f);
		
		
		// Deactivating hides the overlay until the next ShowLoadScreen.
		gameObject.SetActive(false);
	}
}
