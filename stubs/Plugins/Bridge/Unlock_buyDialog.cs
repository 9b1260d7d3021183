// Stand-in for the publisher's unlock-purchase dialog Unlock_buyDialog: it offers the purchase that unlocks
// the locked levels. Showing it records that it is shown and logs a line; nothing can be bought from it here.
using UnityEngine;

public class Unlock_buyDialog : MonoBehaviour
{
	public static Unlock_buyDialog instance;

	public bool shown;

	private void Awake()
	{
		instance = this;
	}

	public void showUnlockbuyDialog()
	{
		shown = true;
		Debug.Log("Unlock_buyDialog: unlock purchase dialog shown");
	}

	public void hideUnlockbuyDialog()
	{
		shown = false;
	}
}
