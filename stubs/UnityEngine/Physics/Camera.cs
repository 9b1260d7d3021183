// Stand-in for the Unity engine: Camera (projection only; nothing is drawn).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;

		/// <summary>
		/// The first enabled camera on an active object tagged "MainCamera".
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.All)
				{
					if (go == null || !go.activeInHierarchy || go.tag != "MainCamera")
					{
						continue;
					}
					foreach (Component component in go.AllComponents)
					{
						Camera camera = component as Camera;
						if (camera != null && camera.enabled)
						{
							return camera;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Width over height of the screen.
		/// </summary>
		public float aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		/// <summary>
		/// Screen pixels (origin bottom-left) with z = distance along the camera's forward.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreen(WorldToViewportPoint(position));
		}

		/// <summary>
		/// Viewport (0..1 across the screen, origin bottom-left) with z = distance along forward.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = HalfHeightAt(local.z);
			float halfWidth = halfHeight * aspect;
			if (halfHeight == 0f)
			{
				return new Vector3(0.5f, 0.5f, local.z);
			}
			return new Vector3(0.5f + local.x / (2f * halfWidth), 0.5f + local.y / (2f * halfHeight), local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewport(position));
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight = HalfHeightAt(position.z);
			float halfWidth = halfHeight * aspect;
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		/// <summary>
		/// A ray from the near plane through the screen point: from the camera's position outward
		/// for perspective, along forward for orthographic.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewport(position));
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 start = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic)
			{
				return new Ray(start, transform.rotation * Vector3.forward);
			}
			return new Ray(start, start - transform.position);
		}

		/// <summary>
		/// Half the visible height at a distance along forward.
		/// </summary>
		private float HalfHeightAt(float distance)
		{
			if (orthographic)
			{
				return orthographicSize;
			}
			return distance * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		private static Vector3 ViewportToScreen(Vector3 viewport)
		{
			return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
		}

		private static Vector3 ScreenToViewport(Vector3 screen)
		{
			return new Vector3(screen.x / Screen.width, screen.y / Screen.height, screen.z);
		}
	}
}
