using UnityEngine;

public class DismissResetDialogAndDoYes : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Runs the registered yes callback first, then hides the dialog, which clears its up flag.
	/// </summary>
	void Click(){
		GameObject go = GameObject.Find ("ConfirmDialogue");
		go.GetComponent<DialogueTracker>().Yes();
		go.SetActive(false);
	}

}
