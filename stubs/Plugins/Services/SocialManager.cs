// Stand-in for the sign-in and sharing kit's SocialManager (Facebook and Twitter). No account is signed in
// here: a share request is recorded and logged, and nothing is posted.
using UnityEngine;

public class SocialManager : MonoBehaviour
{
	public static SocialManager instance;

	/// <summary>
	/// The game object's script that asked for the share.
	/// </summary>
	public MonoBehaviour game;

	/// <summary>
	/// The last share asked for ("Facebook" or "Twitter"), or null.
	/// </summary>
	public string lastRequest;

	private void Awake()
	{
		instance = this;
	}

	public void DoFacebookLoginAndPost(bool post)
	{
		lastRequest = "Facebook";
		Debug.Log("SocialManager: Facebook login" + (post ? " and post" : string.Empty) + " asked; no account is signed in");
	}

	public void TweetShare(string message)
	{
		lastRequest = "Twitter";
		Debug.Log("SocialManager: tweet asked" + (message != null ? " (" + message + ")" : string.Empty) + "; no account is signed in");
	}
}
