using UnityEngine;

/// <summary>
/// Hides the object once no gallery entries are unviewed.
/// </summary>
public class GalleryDisableMeIfGalleryNotDirty : MonoBehaviour {
	void OnEnable()	
	{
	}

	// Update is called once per frame
	void Update () {
		if(FunGame.gallery.GetDirtyCount() == 0){
			gameObject.SetActive(false);
		}
	}
}
