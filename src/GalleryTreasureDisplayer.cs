using UnityEngine;

/// <summary>
/// 24 is a fixed total of treasures.
/// </summary>
public class GalleryTreasureDisplayer : MonoBehaviour {
	// Update is called once per frame
	void Update () {
		GetComponent<SpriteText>().Text = FunGame.gallery.GetTreasureCount() + "/24";
	}
}
