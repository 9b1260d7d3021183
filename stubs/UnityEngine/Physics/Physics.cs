// Stand-in for the Unity engine: Physics queries, the physics step and trigger messages.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		// Trigger pairs that overlapped at the last step, keyed by the two collider ids (lower first).
		private static Dictionary<long, Collider[]> s_pairs = new Dictionary<long, Collider[]>();

		// Layer pairs whose colliders raise no trigger messages (the project's layer collision settings).
		private static HashSet<int> s_ignoredLayers = new HashSet<int>();

		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			s_ignoredLayers.Add(LayerPair(layer1, layer2));
		}

		private static int LayerPair(int layer1, int layer2)
		{
			return System.Math.Min(layer1, layer2) * 32 + System.Math.Max(layer1, layer2);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, distance, layerMask);
		}

		/// <summary>
		/// Nearest hit along the ray within distance among live colliders in layerMask (triggers
		/// included). Colliders that contain the origin are not hit.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero)
			{
				return false;
			}
			bool found = false;
			float best = distance;
			foreach (Collider c in LiveColliders(layerMask))
			{
				float d;
				Vector3 normal;
				if (c.EngineRaycast(origin, dir, best, out d, out normal) && (!found || d < best))
				{
					found = true;
					best = d;
					hitInfo = new RaycastHit(origin + dir * d, normal, d, c);
				}
			}
			return found;
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Linecast(start, end, out hit, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			Vector3 delta = end - start;
			return Raycast(start, delta, out hitInfo, delta.magnitude, layerMask);
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider c in LiveColliders(layerMask))
			{
				if (c.EngineOverlapsSphere(position, radius))
				{
					return true;
				}
			}
			return false;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in LiveColliders(layerMask))
			{
				if (c.EngineOverlapsSphere(position, radius))
				{
					result.Add(c);
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// One physics step, called by the frame loop before FixedUpdate with the scaled frame time:
		/// rigidbodies move by their velocity, then OnTriggerEnter/Stay/Exit go out for trigger pairs.
		/// </summary>
		internal static void EngineStep(float dt)
		{
			// A stopped clock (timeScale 0) runs no physics step, as in the engine.
			if (dt <= 0f)
			{
				return;
			}
			List<Rigidbody> bodies = new List<Rigidbody>();
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject go in GameObject.All)
			{
				if (go == null || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component component in go.AllComponents)
				{
					Rigidbody body = component as Rigidbody;
					if ((object)body != null)
					{
						bodies.Add(body);
					}
					Collider collider = component as Collider;
					if ((object)collider != null && collider.EngineIsLive)
					{
						colliders.Add(collider);
					}
				}
			}
			foreach (Rigidbody body in bodies)
			{
				if (body != null)
				{
					body.EngineStep(dt);
				}
			}
			StepTriggers(colliders);
		}

		/// <summary>
		/// Forgets the trigger pairs (engine reset between runs).
		/// </summary>
		internal static void EngineReset()
		{
			s_pairs.Clear();
			s_ignoredLayers.Clear();
		}

		private static void StepTriggers(List<Collider> colliders)
		{
			int count = colliders.Count;
			Vector3[] mins = new Vector3[count];
			Vector3[] maxs = new Vector3[count];
			Rigidbody[] bodies = new Rigidbody[count];
			for (int i = 0; i < count; i++)
			{
				colliders[i].EngineWorldBounds(out mins[i], out maxs[i]);
				bodies[i] = colliders[i].attachedRigidbody;
			}

			Dictionary<long, Collider[]> current = new Dictionary<long, Collider[]>();
			for (int i = 0; i < count; i++)
			{
				for (int j = i + 1; j < count; j++)
				{
					Collider x = colliders[i];
					Collider y = colliders[j];
					if (!x.isTrigger && !y.isTrigger)
					{
						continue;
					}
					Rigidbody bx = bodies[i];
					Rigidbody by = bodies[j];
					if ((object)bx == null && (object)by == null)
					{
						continue;
					}
					if ((object)bx == (object)by)
					{
						continue;
					}
					if (s_ignoredLayers.Contains(LayerPair(x.gameObject.layer, y.gameObject.layer)))
					{
						continue;
					}
					if (mins[i].x > maxs[j].x || mins[j].x > maxs[i].x ||
						mins[i].y > maxs[j].y || mins[j].y > maxs[i].y ||
						mins[i].z > maxs[j].z || mins[j].z > maxs[i].z)
					{
						continue;
					}
					if (!EngineGeometry.Overlap(x, y))
					{
						continue;
					}
					long key = PairKey(x, y);
					if (!current.ContainsKey(key))
					{
						current.Add(key, new Collider[] { x, y });
					}
				}
			}

			// Work out every message first, so a receiver that destroys or moves things cannot
			// disturb the pair bookkeeping.
			List<KeyValuePair<string, Collider[]>> messages = new List<KeyValuePair<string, Collider[]>>();
			foreach (KeyValuePair<long, Collider[]> pair in current)
			{
				messages.Add(new KeyValuePair<string, Collider[]>(s_pairs.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter", pair.Value));
			}
			foreach (KeyValuePair<long, Collider[]> pair in s_pairs)
			{
				if (!current.ContainsKey(pair.Key))
				{
					messages.Add(new KeyValuePair<string, Collider[]>("OnTriggerExit", pair.Value));
				}
			}
			s_pairs = current;

			foreach (KeyValuePair<string, Collider[]> message in messages)
			{
				Collider x = message.Value[0];
				Collider y = message.Value[1];
				SendTriggerMessage(message.Key, x, y);
				SendTriggerMessage(message.Key, y, x);
			}
		}

		/// <summary>
		/// Sends the message to the receiver collider's object, and to its rigidbody's object when
		/// that is another (parent) object. Destroyed receivers get nothing.
		/// </summary>
		private static void SendTriggerMessage(string message, Collider receiver, Collider other)
		{
			if (receiver == null)
			{
				return;
			}
			GameObject target = receiver.gameObject;
			target.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = receiver.attachedRigidbody;
			if (body != null && receiver != null && body.gameObject != target)
			{
				body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>
		/// Forgets the collider's trigger pairs, with no exit sent.
		/// </summary>
		internal static void EngineForget(Collider collider)
		{
			Dictionary<long, Collider[]> kept = new Dictionary<long, Collider[]>();
			foreach (KeyValuePair<long, Collider[]> pair in s_pairs)
			{
				if ((object)pair.Value[0] != collider && (object)pair.Value[1] != collider)
				{
					kept.Add(pair.Key, pair.Value);
				}
			}
			s_pairs = kept;
		}

		private static long PairKey(Collider x, Collider y)
		{
			long a = (uint)x.GetInstanceID();
			long b = (uint)y.GetInstanceID();
			return a < b ? (a << 32) | b : (b << 32) | a;
		}

		private static IEnumerable<Collider> LiveColliders(int layerMask)
		{
			List<Collider> result = new List<Collider>();
			foreach (GameObject go in GameObject.All)
			{
				if (go == null || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
				{
					continue;
				}
				foreach (Component component in go.AllComponents)
				{
					Collider collider = component as Collider;
					if ((object)collider != null && collider.EngineIsLive)
					{
						result.Add(collider);
					}
				}
			}
			return result;
		}
	}
}
