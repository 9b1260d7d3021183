/*
 * Modal dialog that shows a title and body with yes/no buttons, an OK button only, or no buttons,
 * pausing the game by setting Time.timeScale to 0 and restoring it to 1 on Hide. Button handlers
 * run the stored delegate and then hide, while Escape hides without running any delegate. The
 * no-button variant can start a named Timeout coroutine that swaps the dialog for an OK message.
 * Every Show and Hide stops that coroutine first, so an old timeout cannot fire over a newer
 * dialog.
 */
using UnityEngine;
using System.Collections;

public class GenericDialog : MonoBehaviour 
{
	
	public delegate void	OnYesClicked();
	public delegate void 	OnNoClicked();
	
	private OnYesClicked 	yesDel;
	private OnNoClicked 	noDel;
	
	public SpriteText 		titleText;
	public SpriteText 		bodyText;
	public GameObject 		yesButton;
	public GameObject 		noButton;
	
	private float 			useTimeoutVal;
	private bool			isShowing = false;
	
	private string			timeoutMsg = "Request Timed Out";
	   
	/// <summary>
	/// Hide(false) leaves timeScale alone, so a dialog hidden at startup does not change the game's
	/// time.
	/// </summary>
	void Awake()
	{
		if(!isShowing)
			Hide(false);
	}

	public void			ShowYesNo(string title, string body, OnYesClicked yesDelegate, OnNoClicked noDelegate)
	{
		isShowing = true;
		Time.timeScale = 0;
		this.gameObject.SetActive(true);
		StopCoroutine("Timeout");
		
		if(titleText != null)
			titleText.Text = title;
		if(bodyText != null)
			bodyText.Text = body;
		
		// A delegate is replaced only when its button exists; otherwise the delegate from an
		// earlier dialog stays stored.
		if(yesButton != null)
			yesDel = yesDelegate;
		if(noButton != null)
			noDel = noDelegate;	
		
		if(noButton != null)
			noButton.SetActive(true);
		if(yesButton != null)
			yesButton.SetActive(true);
	}

	public void			ShowOk(string title, string body, OnYesClicked yesDelegate, bool delayed = false)
	{
		isShowing = true;
		this.gameObject.SetActive(true);
		StopCoroutine("Timeout");
		if(titleText != null)
			titleText.Text = title;
		if(bodyText != null)
			bodyText.Text = body;
		
		yesDel = yesDelegate;
		
		// With delayed set, both buttons stay hidden and the pause only starts after 0.6 seconds,
		// inside ShowButtonsDelayed.
		if(delayed)
			StartCoroutine(ShowButtonsDelayed(true, false));
		else
		{
			if(noButton != null)
				noButton.SetActive(false);
			if(yesButton != null)
				yesButton.SetActive(true);
			
			Time.timeScale = 0;
		}
	}
	
	IEnumerator		ShowButtonsDelayed(bool yes, bool no)
	{
		if(noButton != null)
			noButton.SetActive(false);
		if(yesButton != null)
			yesButton.SetActive(false);
		
		yield return new WaitForSeconds(0.6f);
		
		if(noButton != null)
			noButton.SetActive(no);
		if(yesButton != null)
			yesButton.SetActive(yes);
		
		Time.timeScale = 0;
	}
	
	public void 		ShowNoButtons(string title, string body, float timeout = 10, string timeoutMessage = "Request Timed Out")
	{
		isShowing = true;
		this.gameObject.SetActive(true);
		StopCoroutine("Timeout");
		if(titleText != null)
			titleText.Text = title;
		if(bodyText != null)
			bodyText.Text = body;
		
		if(noButton != null)
			noButton.SetActive(false);
		if(yesButton != null)
			yesButton.SetActive(false);
	
		if(timeout > 0)
		{
			useTimeoutVal = timeout;
			timeoutMsg = timeoutMessage;
			StartCoroutine("Timeout");
		}
	}
	
	IEnumerator Timeout()
	{
		yield return new WaitForSeconds(useTimeoutVal);
		// Hide(true) restores timeScale before ShowOk reactivates the object with a null callback,
		// so pressing OK just closes it.
		Hide(true);
		ShowOk("Timed Out", timeoutMsg, null);
	}
	
	public void			Hide(bool resetTime = true)
	{
		if(resetTime)
			Time.timeScale = 1;
		StopCoroutine("Timeout");
		
		this.gameObject.SetActive(false);
		isShowing = false;
	}
	
	private void		NoClicked()
	{
		if(noDel != null)
			noDel();
		
		Hide();
	}
	
	private void		YesClicked()
	{
		if(yesDel != null)
			yesDel();
		
		Hide();
	}
	
	void Update()
	{
		if(Input.GetKey(KeyCode.Escape) && isShowing)
		{
			Hide();
		}
	}
}
