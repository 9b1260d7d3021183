/*
 * Scales the object uniformly by smallScreenScaleFactor when SetScaleForSmallScreen is invoked;
 * Awake is empty, so no scaling happens on load.
 */
using UnityEngine;

public class ResizeForSmallDevices : MonoBehaviour
{
    public float smallScreenScaleFactor = 1.3f;
	
	void Awake()
	{
	}
	
	void SetScaleForSmallScreen()
	{
		Debug.Log("UPDATING HUD SCALE FOR SMALL SCREEN");
		transform.localScale = new Vector3(
			smallScreenScaleFactor, 
			smallScreenScaleFactor,
			smallScreenScaleFactor);
	}
}
