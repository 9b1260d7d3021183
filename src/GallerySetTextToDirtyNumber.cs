using UnityEngine;

public class GallerySetTextToDirtyNumber : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Shows the number of unviewed entries.
		GetComponent<SpriteText>().Text = string.Empty + FunGame.gallery.GetDirtyCount();
	}
}
