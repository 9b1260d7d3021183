using UnityEngine;

public class GalleryCountDisplayer : MonoBehaviour {
	// Update is called once per frame
	void Update () {
		// 43 is a fixed total of non-treasure entries.
		GetComponent<SpriteText>().Text = FunGame.gallery.GetNonTreasureCount() + "/43";
	}
}
