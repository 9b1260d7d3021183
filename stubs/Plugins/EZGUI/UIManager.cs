// Stand-in for EZ GUI's UIManager: routes a finger to the buttons. A finger lifted close to where it came
// down is a tap; it goes to the nearest enabled button whose collider is under the finger, as seen from
// the main camera.
using System.Collections.Generic;
using UnityEngine;

public static class UIManager
{
	/// <summary>How far, in pixels, a finger may move and still tap.</summary>
	public const float DragThreshold = 10f;

	private static readonly List<UIButton> s_buttons = new List<UIButton>();
	private static int s_frame = -1;
	private static Vector2 s_downPosition;

	public static void Register(UIButton button)
	{
		if (!s_buttons.Contains(button))
			s_buttons.Add(button);
	}

	/// <summary>
	/// Runs once a frame, from the first button's Update.
	/// </summary>
	public static void Dispatch()
	{
		if (s_frame == Time.frameCount)
			return;
		s_frame = Time.frameCount;
		s_buttons.RemoveAll(b => b == null);
		if (Input.touchCount == 0 || Camera.main == null)
			return;
		Touch touch = Input.GetTouch(0);
		if (touch.phase == TouchPhase.Began)
			s_downPosition = touch.position;
		if (touch.phase != TouchPhase.Ended || (touch.position - s_downPosition).magnitude > DragThreshold)
			return;

		Ray ray = Camera.main.ScreenPointToRay(touch.position);
		UIButton nearest = null;
		float nearestDistance = float.MaxValue;
		foreach (UIButton button in s_buttons)
		{
			Collider c = button.collider;
			RaycastHit hit;
			if (button.enabled && button.gameObject.activeInHierarchy && c != null && c.Raycast(ray, out hit, float.MaxValue) && hit.distance < nearestDistance)
			{
				nearest = button;
				nearestDistance = hit.distance;
			}
		}
		if (nearest != null)
		{
			POINTER_INFO ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
			nearest.OnInput(ref ptr);
		}
	}
}
