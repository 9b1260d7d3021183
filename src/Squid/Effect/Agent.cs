using UnityEngine;

namespace Squid
{
	namespace Effect
	{
		/// <summary>
		/// The source of an effect: where it is, and what responders are handed when the effect
		/// starts and ends on them.
		/// </summary>
		public class Agent
		{
			private readonly Transform transform;
			private readonly object payload;

			public Agent(Transform transform, object payload)
			{
				this.transform = transform;
				this.payload = payload;
			}

			public Transform Transform
			{
				get { return transform; }
			}

			public object Payload
			{
				get { return payload; }
			}
		}
	}
}
