// Stand-in for the publisher's purchase dialog BuyDialogControl: it keeps whether the dialog is shown.
using UnityEngine;

public class BuyDialogControl : MonoBehaviour
{
	public static BuyDialogControl instance;

	public bool shown;

	private void Awake()
	{
		instance = this;
	}

	public void hideBuy()
	{
		shown = false;
	}
}
