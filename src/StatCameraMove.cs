using UnityEngine;

/// <summary>
/// Sits on the results locator ("stat_screen_locator"); the results screen calls MoveCamera to put
/// the main camera at this locator's position and rotation.
/// </summary>
public class StatCameraMove : MonoBehaviour
{
	public void MoveCamera()
	{
		Camera cam = Camera.main;
		if (cam == null)
		{
			return;
		}

		// Stop the camera following the squid, or it would leave the locator next frame.
		LookAtTarget lookAtTarget = cam.GetComponent<LookAtTarget>();
		if (lookAtTarget != null)
		{
			lookAtTarget.Freeze();
		}

		cam.transform.position = transform.position;
		cam.transform.rotation = transform.rotation;
	}
}
