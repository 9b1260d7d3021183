using UnityEngine;

public class ResetProgress : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// After resetting, hides ConfirmDialogue. Find only sees active objects, so the dialog must
	/// still be up here.
	/// </summary>
	void DoResetProgress(){
		MetaGame.ResetProgress();

		// Hide dialog too
		GameObject go = GameObject.Find ("ConfirmDialogue");
		go.SetActive(false);
	}

}
