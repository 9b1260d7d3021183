/*
 * Displays the score as plain text on its SpriteText, starting at "0"; the static instance is set
 * in Awake for callers of UpdateScore.
 */
using UnityEngine;

public class ScoreUI : MonoBehaviour {
	
	public static ScoreUI instance;
	SpriteText myText;
	
	void Awake() {
		instance = this;
	}

	// Use this for initialization
	void Start () {
		myText = GetComponent<SpriteText>();
		myText.Text = "0";
	}
	
	public void UpdateScore(int newScore) {
		myText.Text = newScore.ToString();
	}
}
