using System.Collections;
using UnityEngine;
using FenvaVel.Unity;

/// <summary>
/// The in-level HUD of the "Game UI" prefab that TurnOnGameUI instantiates: the health, ink and size
/// meters, the gallery and treasure find popups and the results. Its parts are found by name anywhere
/// under the root of the object "GameFlow"; a part the HUD lacks is skipped, and with no HUD in the
/// scene every call but Win does nothing.
/// </summary>
public static class GameGUI
{
	/// <summary>
	/// Seconds a find popup stays up.
	/// </summary>
	private const float POPUP_TIME = 3.0f;
	/// <summary>
	/// Seconds the ink failure and ink full notices stay up.
	/// </summary>
	private const float INK_NOTICE_TIME = 1.0f;

	private static GameObject s_root;
	private static GameFlow s_gameFlow;

	// Meter fills show their value as the x scale, 0 empty to 1 full.
	private static Transform s_healthFill;
	private static Transform s_inkFill;
	private static Transform s_sizeFill;
	private static SpriteText s_sizeLevel;

	private static GameObject s_inkFailure;
	private static GameObject s_inkFull;
	private static GameObject s_galleryPopup;
	private static GameObject s_treasurePopup;

	public static void OnStart()
	{
		Find();
	}

	/// <summary>
	/// Puts the HUD in its start-of-level state: notices and popups hidden, and not on the win screen.
	/// </summary>
	public static void Reset()
	{
		FunGame.isWinScreen = false;

		if (!Find())
		{
			return;
		}

		SetActive(s_inkFailure, false);
		SetActive(s_inkFull, false);
		SetActive(s_galleryPopup, false);
		SetActive(s_treasurePopup, false);
	}

	/// <summary>
	/// Forgets the HUD's parts; the next call looks them up again.
	/// </summary>
	public static void DeInit()
	{
		s_root = null;
		s_gameFlow = null;
		s_healthFill = null;
		s_inkFill = null;
		s_sizeFill = null;
		s_sizeLevel = null;
		s_inkFailure = null;
		s_inkFull = null;
		s_galleryPopup = null;
		s_treasurePopup = null;
	}

	/// <summary>
	/// Health as a fraction of the starting HP, 0 to 1.
	/// </summary>
	public static void SetHealth(float health)
	{
		if (Find())
		{
			SetFill(s_healthFill, health);
		}
	}

	/// <summary>
	/// The ink reservoir, 0 to 1.
	/// </summary>
	public static void SetInk(float ink)
	{
		if (Find())
		{
			SetFill(s_inkFill, ink);
		}
	}

	public static void InkFailure()
	{
		if (Find())
		{
			Notice(s_inkFailure);
		}
	}

	public static void InkFull()
	{
		if (Find())
		{
			Notice(s_inkFull);
		}
	}

	/// <summary>
	/// How far the squid is toward its next size, 0 to 1.
	/// </summary>
	public static void SetSize(float size)
	{
		if (Find())
		{
			SetFill(s_sizeFill, size);
		}
	}

	/// <summary>
	/// The squid's size, 1 to 3.
	/// </summary>
	public static void SizeUp(float size)
	{
		if (Find() && s_sizeLevel != null)
		{
			s_sizeLevel.Text = ((int)size).ToString();
		}
	}

	/// <summary>
	/// A creature new to the gallery was found.
	/// </summary>
	public static void Gallery(string id)
	{
		Debug.Log("GameGUI: gallery item found: " + id);
		if (Find())
		{
			Popup(s_galleryPopup);
		}
	}

	/// <summary>
	/// A treasure new to the gallery was found.
	/// </summary>
	public static void Treasure(string id)
	{
		Debug.Log("GameGUI: treasure found: " + id);
		if (Find())
		{
			Popup(s_treasurePopup);
		}
	}

	/// <summary>
	/// The level's GameFlow, or null where there is no HUD (the front end).
	/// </summary>
	public static GameFlow GetGameFlow()
	{
		return Find() ? s_gameFlow : null;
	}

	/// <summary>
	/// The level is won: shows the results screen and starts its presentation.
	/// </summary>
	public static void Win()
	{
		FunGame.isWinScreen = true;

		if (!Find())
		{
			return;
		}

		// The results screen may start hidden, so it is looked for among inactive objects too.
		ResultsScreen[] results = s_root.GetComponentsInChildren<ResultsScreen>(true);
		if (results.Length > 0)
		{
			results[0].gameObject.SetActive(true);
			results[0].StartPresentation();
		}
	}

	/// <summary>
	/// Looks the HUD up if it isn't known yet, or is gone with its scene. True when there is one.
	/// </summary>
	private static bool Find()
	{
		if (s_root != null)
		{
			return true;
		}

		GameObject gameFlowObj = GameObject.Find("GameFlow");
		if (gameFlowObj == null)
		{
			return false;
		}

		s_gameFlow = gameFlowObj.GetComponent<GameFlow>();
		s_root = gameFlowObj.transform.root.gameObject;

		s_healthFill = FindPart("Health Fill");
		s_inkFill = FindPart("Ink Fill");
		s_sizeFill = FindPart("Size Fill");
		Transform sizeLevel = FindPart("Size Level");
		s_sizeLevel = sizeLevel != null ? sizeLevel.GetComponent<SpriteText>() : null;

		s_inkFailure = FindPartObject("Ink Failure");
		s_inkFull = FindPartObject("Ink Full");
		s_galleryPopup = FindPartObject("Gallery Popup");
		s_treasurePopup = FindPartObject("Treasure Popup");
		return true;
	}

	private static Transform FindPart(string partName)
	{
		Transform[] found = GameObjUtil.FindChildrenInTree(s_root, partName);
		return found.Length > 0 ? found[0] : null;
	}

	private static GameObject FindPartObject(string partName)
	{
		Transform part = FindPart(partName);
		return part != null ? part.gameObject : null;
	}

	private static void SetFill(Transform fill, float value)
	{
		if (fill != null)
		{
			Vector3 scale = fill.localScale;
			scale.x = Mathf.Clamp01(value);
			fill.localScale = scale;
		}
	}

	private static void SetActive(GameObject part, bool active)
	{
		if (part != null)
		{
			part.SetActive(active);
		}
	}

	/// <summary>
	/// Shows the notice for INK_NOTICE_TIME; GameFlow runs the timer.
	/// </summary>
	private static void Notice(GameObject notice)
	{
		if (notice != null && s_gameFlow != null)
		{
			notice.SetActive(true);
			s_gameFlow.StartCoroutine(HideAfter(notice, INK_NOTICE_TIME));
		}
	}

	private static IEnumerator HideAfter(GameObject part, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		if (part != null)
		{
			part.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the popup for POPUP_TIME and sets its count growing.
	/// </summary>
	private static void Popup(GameObject popup)
	{
		if (popup == null)
		{
			return;
		}

		popup.SetActive(true);

		GalleryHUDTimer timer = popup.GetComponent<GalleryHUDTimer>();
		if (timer != null)
		{
			timer.SetTime(POPUP_TIME);
		}

		GalleryCountGrower grower = popup.GetComponentInChildren<GalleryCountGrower>();
		if (grower != null)
		{
			grower.Grow();
		}
	}
}
