// Stand-in for the publisher's ad and buy bridge Bt_Interface. No ad or publisher service is reached here:
// the web and more-games links are off, no rewarded video is ever watched (isvideoOK stays false), and the
// death video is off.
using UnityEngine;

public class Bt_Interface : MonoBehaviour
{
	public static Bt_Interface instance;

	/// <summary>
	/// The publisher's web link: "0" is off.
	/// </summary>
	public static string wangzhan = "0";

	/// <summary>
	/// The more-games button: 0 is off.
	/// </summary>
	public static int Moregames = 0;

	/// <summary>
	/// True once a rewarded video was watched; no video plays here.
	/// </summary>
	public bool isvideoOK = false;

	/// <summary>
	/// The video on death: 0 is off.
	/// </summary>
	public int siwangshipin = 0;

	/// <summary>
	/// Whether the title screen's buy button is shown.
	/// </summary>
	public bool titlebuyShown = true;

	private void Awake()
	{
		instance = this;
	}

	public void hideTitlebuy()
	{
		titlebuyShown = false;
		Debug.Log("Bt_Interface: title buy button hidden");
	}
}
