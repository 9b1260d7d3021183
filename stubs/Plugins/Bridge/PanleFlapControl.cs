// Stand-in for the publisher's flap panel PanleFlapControl, shown beside the unlock-purchase dialog. Showing it
// records that it is shown and logs a line.
using UnityEngine;

public class PanleFlapControl : MonoBehaviour
{
	public static PanleFlapControl instance;

	public bool shown;

	private void Awake()
	{
		instance = this;
	}

	public void showFlap()
	{
		shown = true;
		Debug.Log("PanleFlapControl: flap panel shown");
	}
}
