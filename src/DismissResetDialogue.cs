using UnityEngine;

public class DismissResetDialogue : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Hiding triggers DialogueTracker.OnDisable, so no yes callback runs and the flag resets.
	/// </summary>
	public void DoCancel(){
		GameObject go = GameObject.Find ("ConfirmDialogue");
		go.SetActive(false);
	}

}
