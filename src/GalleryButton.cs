/*
 * Gallery grid button. On enable it makes sure the tracker exists, saves it, and enables the
 * button only for items already found. Each frame it shows its first child as a new tag while the
 * item is unviewed. A click opens the card and marks the item viewed.
 */
using UnityEngine;

public class GalleryButton : MonoBehaviour {
	public string GalleryItem;
	private UnityEngine.Object m_cardResource;
	private UnityEngine.Object m_pogResource;
	private GameObject newTag;

	// Use this for initialization
	void Awake () {
		newTag = transform.GetChild(0).gameObject;
	}
	
	void OnEnable () {
		if(FunGame.gallery == null){
			FunGame.gallery = new GalleryTracker();
		}
		FunGame.gallery.WriteToStorage();

		if(FunGame.gallery.HasFoundItem(GalleryItem)){
			GetComponent<UIButton>().SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}else{
			GetComponent<UIButton>().SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}

	void Update() {
		if(FunGame.gallery.ShouldDisplayUnviewed(GalleryItem)){
			newTag.SetActive(true);
		}else{
			newTag.SetActive(false);
		}
	}

	void Click(){
		GalleryHockeyCard.instance.Show (GalleryItem);
		FunGame.gallery.View(GalleryItem);
		FunGame.gallery.WriteToStorage();
	}
}
