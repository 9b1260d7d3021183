using UnityEngine;

public class BringUpResetDialogue : MonoBehaviour {

	public GameObject Dialog;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Goes through SetActive so the tracker's up flag is set; plain activation would be undone by
	/// DialogueTracker.
	/// </summary>
	void Click(){
		Dialog.GetComponent<DialogueTracker>().SetActive();
	}
}
