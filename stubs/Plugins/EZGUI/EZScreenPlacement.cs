// Stand-in for EZ GUI's EZScreenPlacement: keeps an object at a fixed place on the screen of a camera.
using UnityEngine;

public class EZScreenPlacement : MonoBehaviour
{
	/// <summary>
	/// The camera whose screen the object is placed on; the main camera when none is given.
	/// </summary>
	public Camera renderCamera;

	/// <summary>
	/// x and y in pixels from the screen's lower left corner, z the distance in front of the camera.
	/// </summary>
	public Vector3 screenPos;

	/// <summary>
	/// Moves the object to its place on the camera's screen as the camera is now.
	/// </summary>
	public void PositionOnScreen()
	{
		Camera cam = renderCamera != null ? renderCamera : Camera.main;
		if (cam == null)
			return;
		transform.position = cam.ScreenToWorldPoint(screenPos);
	}
}
