using UnityEngine;

/// <summary>
/// A tappable plankton, tracked by TargetTracker.
/// </summary>
public class Plankton : MonoBehaviour
{
	/// <summary>
	/// True while the finger (or mouse button) is held on this plankton's collider, as seen from
	/// the main camera.
	/// </summary>
	public bool IsClicked()
	{
		if (!Input.GetMouseButton(0) || collider == null || Camera.main == null)
		{
			return false;
		}

		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		return collider.Raycast(ray, out hit, Mathf.Infinity);
	}
}
