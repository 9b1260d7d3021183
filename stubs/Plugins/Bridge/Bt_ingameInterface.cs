// Stand-in for the publisher's in-game bridge Bt_ingameInterface: it shows or hides its HUD buttons (web
// link, share) and keeps which are shown.
using UnityEngine;

public class Bt_ingameInterface : MonoBehaviour
{
	public static Bt_ingameInterface instance;

	public bool hudBtWebShown = true;
	public bool sharebuttonShown = true;

	private void Awake()
	{
		instance = this;
	}

	public void hideHudBtWeb()
	{
		hudBtWebShown = false;
	}

	public void showHudBtWeb()
	{
		hudBtWebShown = true;
	}

	public void hideSharebutton()
	{
		sharebuttonShown = false;
	}
}
