/*
 * Shows a single gallery card. Awake publishes the component as the static instance that gallery
 * buttons call. Show swaps the card image under the locator and points the title, Latin title and
 * body texts at localization IDs built from the item id. Enabling the card displays "squid" first,
 * Start plays the popup sound once, and clicking destroys the card and frees unused assets.
 */
using UnityEngine;
using System;

public class GalleryHockeyCard : MonoBehaviour {
	public AudioSource SoundOnPopup;
	private UnityEngine.Object m_cardResource;
	private UnityEngine.Object m_pogResource;

	public Transform locator;

	public static GalleryHockeyCard instance;

	private GameObject currentImage;

	void Awake ()
	{
		instance = this;
	}

	void OnEnable () {
		this.Show("squid");
	}

	void Start ()
	{
		if (SoundOnPopup != null) {
			// When SoundOnPopup is an object in the scene it is played in place; otherwise a copy
			// is instantiated and KillAudioAfterPlay is attached to that copy.
			AudioSource[] audioSources = Array.ConvertAll(FindSceneObjectsOfType(typeof(AudioSource)), delegate (UnityEngine.Object obj) {
				return (AudioSource)obj;
			});

			if (Array.IndexOf (audioSources, SoundOnPopup) >= 0) {
				SoundOnPopup.PlayOneShot (SoundOnPopup.clip);
			} else {
				((AudioSource)GameObject.Instantiate(SoundOnPopup)).gameObject.AddComponent<KillAudioAfterPlay>();
			}
		}
	}
	
	void Click() {
		if(m_cardResource != null){
			m_cardResource = null;
		}

		if(m_pogResource != null){
			m_pogResource = null;
		}
		
		UnityEngine.Object.Destroy(gameObject);
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	public void Show(string id)
	{
		// The previous image is destroyed first, so only one card image sits under the locator.
		if(currentImage != null)
		{
			Destroy(currentImage);
			currentImage = null;
		}

		// Instantiate needs this prefab to exist; for id "squid" the path is "FG Pogs/FG
		// Card_squid".
		UnityEngine.Object prefab = Resources.Load("FG Pogs/FG Card_" + id);
		currentImage = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		currentImage.transform.parent = locator;
		currentImage.transform.localPosition = Vector3.zero;

		var titleObj = transform.Find("FGC_Title");
		var bodyObj = transform.Find("FGC_Text Body");

		SpriteText title = titleObj.GetComponent<SpriteText>();
		SpriteText body = bodyObj.GetComponent<SpriteText>();

		title.LocalizationID = "Gallery_Title_"+id;
		transform.Find("FGC_LatinTitle").GetComponent<SpriteText>().LocalizationID = "Gallery_Latin_"+id;
		body.LocalizationID = "Gallery_Text_"+id;

		// Items whose Latin title text starts with "Treasure" get a fixed non-white title color;
		// every other item gets white.
		if(transform.Find("FGC_LatinTitle").GetComponent<SpriteText>().Text.StartsWith("Treasure")){
			title.SetColor(new Color(1.0f, 0.69803923f, 0.015686275f, 1.0f));
		}else{
			title.SetColor(Color.white);
		}

		// EZResizeLanguageText.Start is rerun by hand so both texts are refitted after their IDs
		// change.
		title.GetComponent<EZResizeLanguageText>().Start();
		body.GetComponent<EZResizeLanguageText>().Start();
	}

	public void Init (string id, UnityEngine.Object cardResource, UnityEngine.Object pogResource) {
		m_cardResource = cardResource;
		m_pogResource = pogResource;

		var titleObj = transform.Find("FGC_Title");
		var bodyObj = transform.Find("FGC_Text Body");

		SpriteText title = titleObj.GetComponent<SpriteText>();
		SpriteText body = bodyObj.GetComponent<SpriteText>();
		
		title.LocalizationID = "Gallery_Title_"+id;
		transform.Find("FGC_LatinTitle").GetComponent<SpriteText>().LocalizationID = "Gallery_Latin_"+id;
		body.LocalizationID = "Gallery_Text_"+id;
	}
}
