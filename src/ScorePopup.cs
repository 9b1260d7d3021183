/*
 * Shows a points label with an icon, holds them for one second, then fades both out while sliding
 * the popup toward local y 0 over one more second, and only then adds the points to the world
 * score. Start must run before Show, because it caches the resting position and text colour that
 * each Show restores. FinishPopup pays out pending points at once and cancels the animation.
 */
using UnityEngine;
using System.Collections;

public class ScorePopup : MonoBehaviour {
	
	public UIButton icon;
	public SpriteText text;
	
	Transform myTransform;
	Vector3 origPos;
	
	Color origTextColor;
	int pointsToAward;
	
	void Start() {
		origPos = transform.localPosition;
		myTransform = transform;
		origTextColor = text.Color;
		
		icon.renderer.enabled = false;
		text.renderer.enabled = false;
	}
	
	public void Show(int points) {
		// Awards what an earlier show of this popup still holds before taking the new points.
		FinishPopup();
		pointsToAward = points;
		
		myTransform.localPosition = origPos;
		
		icon.SetColor(Color.white);
		text.SetColor(origTextColor);
		text.Text = pointsToAward.ToString();
		
		icon.renderer.enabled = true;
		text.renderer.enabled = true;
		
		// Started by name so that FinishPopup can stop it with StopCoroutine("ShowPopup").
		StartCoroutine("ShowPopup");
	}
	
	IEnumerator ShowPopup() {
		yield return new WaitForSeconds(1.0f);
		float startTime = Time.time;
		
		Color iconColorTarget = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		Color textColorTarget = origTextColor;
		textColorTarget.a = 0.0f;
		
		Vector3 targetPos = origPos; targetPos.y = 0.0f;
		
		while(Time.time < startTime + 1.0f) {
			// The lerp factor is the seconds elapsed since the fade began, so it runs from 0 to
			// just under 1 across the one-second loop.
			icon.SetColor(Color.Lerp(Color.white, iconColorTarget, Time.time - startTime));
			text.SetColor(Color.Lerp(origTextColor, textColorTarget, Time.time - startTime));
			
			
			myTransform.localPosition = Vector3.Lerp(origPos, targetPos, Time.time - startTime);
			yield return new WaitForEndOfFrame();
		}
		icon.renderer.enabled = false;
		text.renderer.enabled = false;
		
		WorldInfo.instance.AddScore(pointsToAward);
		pointsToAward = 0;
	}
	
	public void FinishPopup() {
		// Zero pending points means the coroutine has already paid out, so nothing is added twice.
		if(pointsToAward > 0) {
			StopCoroutine("ShowPopup");
			WorldInfo.instance.AddScore(pointsToAward);
			pointsToAward = 0;
		}
	}
}
